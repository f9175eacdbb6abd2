/*
 * Wraps generic access to ClienteSucursal with a delete by id and a query where each null argument
 * is ignored.
 */
using System.Collections.Generic;
using Entidades.Ventas;

namespace AccesoDatos.Ventas
{
    public class ClienteSucursalAccesoDatos : AccesoDatosBase<ClienteSucursal>
    {
        public int Eliminar(int? idClienteSucursal)
        {
            return Eliminar(new ClienteSucursal { IdClienteSucursal = idClienteSucursal });
        }

        public List<ClienteSucursal> Obtener(int? idCliente, bool? estado, int? idClienteSucursal)
        {
            // Estado = null lists both active and inactive branches; false lists only inactive
            // ones.
            return Consultar(new ClienteSucursal { IdCliente = idCliente, Estado = estado, IdClienteSucursal = idClienteSucursal });
        }
    }
}
