/*
 * Holds one payment-method amount used for a purchase, linked by purchase id.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class CompraMedioPago
    {
        public int? IdCompraMedioPago { get; set; }
        public int? IdCompra { get; set; }
        public string IdMedioPago { get; set; }
        public decimal? Monto { get; set; }
    }
}
