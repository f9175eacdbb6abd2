/*
 * One line of an inventory movement with item, warehouse and quantity, plus the Item object it
 * refers to.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class MovimientoInventarioItem
    {
        public int? IdMovimientoInventarioItem { get; set; }
        public int? IdMovimientoInventario { get; set; }
        public int? IdItem { get; set; }
        public int? IdBodega { get; set; }
        public decimal? Cantidad { get; set; }
        public Item Item { get; set; }
    }
}
