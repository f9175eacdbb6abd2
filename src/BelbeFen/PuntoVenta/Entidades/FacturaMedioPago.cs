/*
 * One payment method and the amount it covers on an invoice.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class FacturaMedioPago
    {
        public int? IdFactura { get; set; }
        public string IdMedioPago { get; set; }
        public decimal? Monto { get; set; }
    }
}
