/*
 * One payment-method amount used within a supplier payment, linked by payment id.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class PagoMedioPago
    {
        public int? IdPagoMedioPago { get; set; }
        public int? IdPago { get; set; }
        public string IdMedioPago { get; set; }
        public decimal? Monto { get; set; }
    }
}
