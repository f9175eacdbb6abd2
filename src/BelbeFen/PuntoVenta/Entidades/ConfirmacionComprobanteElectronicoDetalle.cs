/*
 * One detail line of a confirmation, tied to its parent by IdConfirmacionComprobanteElectronico,
 * with line number, code, comment, quantity, tax rate, subtotal and line total.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class ConfirmacionComprobanteElectronicoDetalle
    {
        public int? IdConfirmacionComprobanteElectronico { get; set; }
        public int? IdConfirmacionComprobanteElectronicoDetalle { get; set; }
        public int? NumeroLinea { get; set; }
        public string Codigo { get; set; }
        public string Comentario { get; set; }
        public decimal? Cantidad { get; set; }
        public decimal? ImpuestoPorcentaje { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? MontoTotalLinea { get; set; }
    }
}
