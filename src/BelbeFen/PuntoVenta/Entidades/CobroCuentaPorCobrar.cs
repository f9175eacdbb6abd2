/*
 * Links one collection to one receivable and records the receivable's SaldoInicial, MontoCobrado
 * and SaldoFinal for that collection.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class CobroCuentaPorCobrar
    {
        public int? IdCobroCuentaPorCobrar { get; set; }
        public int? IdCobro { get; set; }
        public int? IdCuentaPorCobrar { get; set; }
        public decimal? SaldoInicial { get; set; }
        public decimal? MontoCobrado { get; set; }
        public decimal? SaldoFinal { get; set; }
    }
}
