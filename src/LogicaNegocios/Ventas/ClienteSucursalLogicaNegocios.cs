/*
 * Manages client branch records through ClienteSucursalAccesoDatos, with a new data-access object
 * per call. Registrar dispatches one record by its Accion code: "01" gets a fresh key and is
 * inserted, "02" is modified, and "03" is deleted only when it carries an id. This class opens no
 * transaction of its own, and any other code leaves the data untouched.
 */
using AccesoDatos.Ventas;
using Entidades.Ventas;
using System.Collections.Generic;
using System.Transactions;

namespace LogicaNegocios.Ventas
{
    public class ClienteSucursalLogicaNegocios
    {
        public int Insertar(ClienteSucursal clienteSucursal)
        {
            return new ClienteSucursalAccesoDatos().Insertar(clienteSucursal);
        }

        public int Modificar(ClienteSucursal clienteSucursal)
        {
            return new ClienteSucursalAccesoDatos().Modificar(clienteSucursal);
        }

        public int Eliminar(int? idClienteSucursal)
        {
            return new ClienteSucursalAccesoDatos().Eliminar(idClienteSucursal);
        }

        /// <summary>
        /// The nullable filters are passed through exactly as given; how a null filter is applied
        /// is left to the data layer.
        /// </summary>
        public List<ClienteSucursal> Obtener(int? idCliente, bool? estado, int? idClienteSucursal)
        {
            return new ClienteSucursalAccesoDatos().Obtener(idCliente, estado, idClienteSucursal);
        }

        public void Registrar(ClienteSucursal clienteSucursal)
        {
            ClienteSucursalAccesoDatos clienteSucursalAccesoDatos = new ClienteSucursalAccesoDatos();
            if (clienteSucursal.Accion == "01")
            {
                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                // The caller's IdClienteSucursal is replaced by the value from ObtenerValorMaximo
                // over that column before the insert.
                clienteSucursal.IdClienteSucursal = utilidadesLogicaNegocios.ObtenerValorMaximo("ClienteSucursal", "IdClienteSucursal", "1 = 1");
                clienteSucursalAccesoDatos.Insertar(clienteSucursal);
            }
            else if (clienteSucursal.Accion == "02")
            {
                clienteSucursalAccesoDatos.Modificar(clienteSucursal);
            }
            else if (clienteSucursal.Accion == "03")
            {
                if (clienteSucursal.IdClienteSucursal != null)
                {
                    clienteSucursalAccesoDatos.Eliminar(clienteSucursal.IdClienteSucursal);
                }
            }
            return;
        }
    }
}
