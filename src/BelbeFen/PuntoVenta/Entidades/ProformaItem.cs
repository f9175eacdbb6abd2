/*
 * Holds one proforma line: item, status and cancellation reason, comments, quantity, prices,
 * discount, tax and totals, service and take-away flags, print state and printer name, plus its
 * recipe lines. CobrarServicio and EsParaLlevar are non-nullable and default to false, while
 * PendienteImprimir is nullable and starts null. The recipe list starts empty, and Item starts
 * null.
 */
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class ProformaItem
    {
        public int? IdProforma { get; set; }
        public int? IdProformaItem { get; set; }
        public int? NumeroLinea { get; set; }
        public int? IdItem { get; set; }
        public string Estado { get; set; }
        public string RazonAnulacion { get; set; }
        public string Comentario { get; set; }
        public string Observaciones { get; set; }
        public decimal? Cantidad { get; set; }
        public decimal? PrecioSinImpuesto { get; set; }
        public decimal? PrecioConImpuesto { get; set; }
        public decimal? DescuentoPorcentaje { get; set; }
        public decimal? DescuentoMonto { get; set; }
        public decimal? ImpuestoPorcentaje { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? TotalImpuestos { get; set; }
        public decimal? Total { get; set; }
        public bool CobrarServicio { get; set; }
        public bool EsParaLlevar { get; set; }
        public bool? PendienteImprimir { get; set; }
        public string NombreImpresora { get; set; }
        public string accion { get; set; }
        public Item Item { get; set; }
        public List<global::Entidades.Ventas.ProformaItemReceta> ListadoProformaItemReceta { get; set; } = new List<global::Entidades.Ventas.ProformaItemReceta>();
    }
}
