/*
 * One line of a customer note, linked to the note and the invoice, with item, warehouse, Cabys,
 * comment, quantity, prices, discount, gross and net tax rate, tax, exoneration amount, net tax
 * and total. The net fields sit beside the gross ones, and nothing here derives one from the
 * other.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class NotaClienteItem
    {
        public int? IdNotaCliente { get; set; }
        public int? NumeroLinea { get; set; }
        public int? IdFactura { get; set; }
        public int? IdItem { get; set; }
        public int? IdBodega { get; set; }
        public string Cabys { get; set; }
        public string Comentario { get; set; }
        public decimal? Cantidad { get; set; }
        public decimal? PrecioSinImpuesto { get; set; }
        public decimal? PrecioConImpuesto { get; set; }
        public decimal? DescuentoPorcentaje { get; set; }
        public decimal? DescuentoMonto { get; set; }
        public decimal? ImpuestoPorcentaje { get; set; }
        public decimal? ImpuestoPorcentajeNeto { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? TotalImpuestos { get; set; }
        public decimal? ExoneracionMonto { get; set; }
        public decimal? ImpuestoNeto { get; set; }
        public decimal? Total { get; set; }
    }
}
