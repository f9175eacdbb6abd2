/*
 * Holds an order tied to an invoice by nullable ids, with status and priority text and a list of
 * invoice items.
 */
using System.Collections.Generic;

namespace Entidades.Ventas
{
    public class Orden
    {
        public int? IdOrden { get; set; }
        public int? IdFactura { get; set; }
        public string Estado { get; set; }
        public string PrioridadDescripcion { get; set; }
        public List<BelbeFen.PuntoVenta.Entidades.FacturaItem> ListadoFacturaItem { get; set; }
    }
}
