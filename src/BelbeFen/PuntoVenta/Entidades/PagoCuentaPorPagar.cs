/*
 * Links one payment to one payable, with the amount applied to that payable.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class PagoCuentaPorPagar
    {
        public int? IdPagoCuentaPorPagar { get; set; }
        public int? IdPago { get; set; }
        public int? IdCuentaPorPagar { get; set; }
        public decimal? MontoPagado { get; set; }
    }
}
