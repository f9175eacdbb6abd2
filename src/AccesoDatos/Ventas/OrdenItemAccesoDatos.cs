/*
 * Binds generic access to OrdenItem and adds a query that turns an order's lines into the invoice
 * lines they point to.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using Entidades.Ventas;

namespace AccesoDatos.Ventas
{
    public class OrdenItemAccesoDatos : AccesoDatosBase<OrdenItem>
    {
        /// <summary>Las líneas de la factura que forman la orden.</summary>
        public List<FacturaItem> ListaFacturaItem(int idOrden)
        {
            // An order line identifies an invoice line by invoice id plus line number, so the join
            // needs both. The result follows invoice line order.
            return Sql.Lista<FacturaItem>("select f.* from facturaitem f join ordenitem o on o.idfactura = f.idfactura and o.numerolinea = f.numerolinea"
                + " where o.idorden = @p0 order by f.numerolinea", idOrden);
        }
    }
}
