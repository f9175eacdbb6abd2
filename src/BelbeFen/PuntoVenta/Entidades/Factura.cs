/*
 * Holds a sale invoice: numbering and order number, customer and branch, local and Hacienda
 * status, electronic receipt number, key and type, activity codes, payment mode, currency and
 * exchange rate, change, tax and total amounts, and fields pointing to a referenced document. The
 * item and payment lists start empty, while notaCliente and Orden start null.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class Factura
    {
        public int? IdFactura { get; set; }
        public int? Numero { get; set; }
        public int? NumeroOrden { get; set; }
        public int? IdCliente { get; set; }
        public int? IdClienteSucursal { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public string ANombreDe { get; set; }
        public string Estado { get; set; }
        public string EstadoHacienda { get; set; }
        public bool? PedienteEnviarHacienda { get; set; }
        public string NumeroComprobanteElectronico { get; set; }
        public string Clave { get; set; }
        public string TipoComprobanteElectronico { get; set; }
        public string CodigoActividad { get; set; }
        public string ActividadCliente { get; set; }
        public string ModoPago { get; set; }
        public string Moneda { get; set; }
        public decimal? TipoCambioCompra { get; set; }
        public decimal? Vuelto { get; set; }
        public decimal? TotalImpuestosNeto { get; set; }
        public decimal? Total { get; set; }
        /// <summary>
        /// IdFacturaReferencia and the Referencia fields describe another document this invoice
        /// refers to, and they stay null until set.
        /// </summary>
        public int? IdFacturaReferencia { get; set; }
        public string ReferenciaTipoDocumento { get; set; }
        public string ReferenciaNumeroDocumento { get; set; }
        public DateTime? ReferenciaFecha { get; set; }
        public string ReferenciaCodigoReferencia { get; set; }
        public string ReferenciaRazon { get; set; }
        /// <summary>
        /// Starts empty, so an invoice with no items still has a list to loop over.
        /// </summary>
        public List<FacturaItem> ListadoFacturaItem { get; set; } = new List<FacturaItem>();
        public List<FacturaMedioPago> ListadoFacturaMedioPago { get; set; } = new List<FacturaMedioPago>();
        public NotaCliente notaCliente { get; set; }
        public global::Entidades.Ventas.Orden Orden { get; set; }
    }
}
