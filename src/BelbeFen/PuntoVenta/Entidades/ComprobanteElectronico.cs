/*
 * Carries one electronic receipt record: its type, issuer ids, date, status, key and consecutive
 * number, the XML and the answer XML, supplier data, currency and totals. Every field is nullable,
 * so a null means the value was never set rather than zero.
 */
using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class ComprobanteElectronico
    {
        public int? IdComprobanteElectronico { get; set; }
        public string TipoComprobante { get; set; }
        public string IdEmitio { get; set; }
        public int? IdEmisorCE { get; set; }
        public DateTime? Fecha { get; set; }
        public string Estado { get; set; }
        public string Clave { get; set; }
        public string NumeroConsecutivo { get; set; }
        public string XML { get; set; }
        public string XMLRespuesta { get; set; }
        public bool? SubidoDropbox { get; set; }
        public string IdentificacionProveedor { get; set; }
        public string NombreProveedor { get; set; }
        public string CodigoMoneda { get; set; }
        public DateTime? ConfirmaFechaEmisionDoc { get; set; }
        public string TipoConfirmacionComprobanteElectronico { get; set; }
        public decimal? TotalExcenta { get; set; }
        public decimal? TotalGravada { get; set; }
        public decimal? TotalDescuento { get; set; }
        public decimal? TotalImpuesto { get; set; }
        public decimal? TotalComprobante { get; set; }
        /// <summary>
        /// TotalImpuesto1, 2, 4 and 13 are kept as separate totals next to TotalImpuesto, and
        /// nothing in this class makes them add up to it.
        /// </summary>
        public decimal? TotalImpuesto1 { get; set; }
        public decimal? TotalImpuesto2 { get; set; }
        public decimal? TotalImpuesto4 { get; set; }
        public decimal? TotalImpuesto13 { get; set; }
    }
}
