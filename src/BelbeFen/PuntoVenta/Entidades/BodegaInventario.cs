/*
 * Stock quantity of one item in one warehouse; every field is nullable.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class BodegaInventario
    {
        public int? IdBodega { get; set; }
        public int? IdItem { get; set; }
        public decimal? Existencias { get; set; }
    }
}
