/*
 * Carries a confirmation for a received electronic receipt: its key, number, type, issue and
 * registration dates, supplier and receiver identification, action and confirmation type, activity
 * and tax condition, review flags, currency, exchange rate and totals, plus its detail lines.
 * Scalar fields are nullable, so unset values stay null instead of zero or false.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class ConfirmacionComprobanteElectronico
    {
        public int? IdConfirmacionComprobanteElectronico { get; set; }
        public string Clave { get; set; }
        public string NumeroConsecutivo { get; set; }
        public string TipoComprobante { get; set; }
        public DateTime? FechaEmision { get; set; }
        public DateTime? FechaDeRegistro { get; set; }
        public string IdentificacionProveedor { get; set; }
        public string NombreProveedor { get; set; }
        public string ReceptorTipoIdentificacion { get; set; }
        public string ReceptorIdentificacion { get; set; }
        public string ReceptorIdentificacionExtranjero { get; set; }
        public string TipoAccion { get; set; }
        public string TipoConfirmacionComprobanteElectronico { get; set; }
        public string CodigoActividad { get; set; }
        public string CondicionImpuesto { get; set; }
        public string SubTipo { get; set; }
        public bool? EsDeOtroReceptor { get; set; }
        public bool? PendienteDeRevisar { get; set; }
        public string urlReceptor { get; set; }
        public int? IdComprobanteElectronico { get; set; }
        public string CodigoMoneda { get; set; }
        /// <summary>
        /// Stored next to the totals, but nothing in this class converts any total by this rate.
        /// </summary>
        public decimal? TipoCambio { get; set; }
        public decimal? TotalGravado { get; set; }
        public decimal? TotalExento { get; set; }
        public decimal? TotalDescuentos { get; set; }
        public decimal? TotalImpuesto { get; set; }
        public decimal? TotalImpuesto1 { get; set; }
        public decimal? TotalImpuesto2 { get; set; }
        public decimal? TotalImpuesto4 { get; set; }
        public decimal? TotalImpuesto13 { get; set; }
        public decimal? TotalComprobante { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add detail lines or loop over them without a
        /// null check, unless something later assigns null.
        /// </summary>
        public List<ConfirmacionComprobanteElectronicoDetalle> ListaConfirmacionComprobanteElectronicoDetalle { get; set; } = new List<ConfirmacionComprobanteElectronicoDetalle>();
    }
}
