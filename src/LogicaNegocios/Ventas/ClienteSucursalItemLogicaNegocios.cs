/*
 * Manages client-branch-item records through ClienteSucursalItemAccesoDatos. The single-record
 * Registrar reads each record's Accion code and inserts, modifies or deletes it, assigning a new
 * key on insert. The list Registrar runs that same path for every element inside one
 * TransactionScope, so the batch is committed together.
 */
using AccesoDatos.Ventas;
using Entidades.Ventas;
using System.Collections.Generic;
using System.Transactions;

namespace LogicaNegocios.Ventas
{
    public class ClienteSucursalItemLogicaNegocios
    {
        public int Insertar(ClienteSucursalItem clienteSucursalItem)
        {
            return new ClienteSucursalItemAccesoDatos().Insertar(clienteSucursalItem);
        }

        public int Modificar(ClienteSucursalItem clienteSucursalItem)
        {
            return new ClienteSucursalItemAccesoDatos().Modificar(clienteSucursalItem);
        }

        public int Eliminar(int? idClienteSucursalItem)
        {
            return new ClienteSucursalItemAccesoDatos().Eliminar(idClienteSucursalItem);
        }

        public List<ClienteSucursalItem> Obtener(int? idCliente, int? idClienteSucursal, int? idItem)
        {
            return new ClienteSucursalItemAccesoDatos().Obtener(idCliente, idClienteSucursal, idItem);
        }

        public void Registrar(ClienteSucursalItem clienteSucursalItem)
        {
            ClienteSucursalItemAccesoDatos clienteSucursalItemAccesoDatos = new ClienteSucursalItemAccesoDatos();
            // Only "01", "02" and "03" do anything; any other Accion returns without touching
            // data, and the row results from the data layer are not passed back.
            if (clienteSucursalItem.Accion == "01")
            {
                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                // The key comes from ObtenerValorMaximo over the IdClienteSucursalItem column and
                // overwrites whatever id the caller set.
                clienteSucursalItem.IdClienteSucursalItem = utilidadesLogicaNegocios.ObtenerValorMaximo("ClienteSucursalItem", "IdClienteSucursalItem", "1 = 1");
                clienteSucursalItemAccesoDatos.Insertar(clienteSucursalItem);
            }
            else if (clienteSucursalItem.Accion == "02")
            {
                clienteSucursalItemAccesoDatos.Modificar(clienteSucursalItem);
            }
            else if (clienteSucursalItem.Accion == "03")
            {
                // A delete request with no id is ignored instead of reaching the data layer.
                if (clienteSucursalItem.IdClienteSucursalItem != null)
                {
                    clienteSucursalItemAccesoDatos.Eliminar(clienteSucursalItem.IdClienteSucursalItem);
                }
            }
            return;
        }

        public void Registrar(List<ClienteSucursalItem> listaClienteSucursalItem)
        {
            // Complete is reached only if every item succeeds; an exception skips it, and
            // disposing the scope then rolls back the work enlisted in the transaction. A null
            // list throws at the foreach.
            using (TransactionScope ts = new TransactionScope())
            {
                foreach (ClienteSucursalItem item in listaClienteSucursalItem)
                {
                    this.Registrar(item);
                }

                ts.Complete();
            };
        }
    }
}
