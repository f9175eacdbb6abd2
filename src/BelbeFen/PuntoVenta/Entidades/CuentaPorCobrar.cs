/*
 * A receivable tied to one invoice, with its outstanding balance and status.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class CuentaPorCobrar
    {
        public int? IdCuentaPorCobrar { get; set; }
        public int? IdFactura { get; set; }
        public decimal? Saldo { get; set; }
        public string Estado { get; set; }
    }
}
