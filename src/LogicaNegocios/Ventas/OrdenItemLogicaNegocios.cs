/*
 * Forwards order item inserts to OrdenItemAccesoDatos and, for an order id, returns the
 * FacturaItem list that the data layer builds.
 */
using AccesoDatos.Ventas;
using Entidades.Ventas;
using System.Collections.Generic;
using System.Transactions;

namespace LogicaNegocios.Ventas
{
    public class OrdenItemLogicaNegocios
    {
        public int Insertar(OrdenItem ordenItem)
        {
            return new OrdenItemAccesoDatos().Insertar(ordenItem);
        }

        public List<BelbeFen.PuntoVenta.Entidades.FacturaItem> ListaFacturaItem(int idOrden)
        {
            return new OrdenItemAccesoDatos().ListaFacturaItem(idOrden);
        }
    }
}
