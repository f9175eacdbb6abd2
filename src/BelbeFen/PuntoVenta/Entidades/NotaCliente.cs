/*
 * Holds a customer note tied to an invoice and a customer, with issuer id, date, local and
 * Hacienda status, electronic receipt type, number and key, reference type and code, payment mode,
 * notes and total. Cliente and Caja start null, and the line list starts empty so lines can be
 * added directly.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class NotaCliente
    {
        public int? IdNotaCliente { get; set; }
        public int? IdFactura { get; set; }
        public int? IdCliente { get; set; }
        public int? IdEmisorCE { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public string Estado { get; set; }
        public string EstadoHacienda { get; set; }
        public bool? PedienteEnviarHacienda { get; set; }
        public string TipoComprobanteElectronico { get; set; }
        public string NumeroComprobanteElectronico { get; set; }
        public string Clave { get; set; }
        public string InformacionReferenciaTipoDocumento { get; set; }
        public string InformacionReferenciaCodigo { get; set; }
        public string ModoPago { get; set; }
        public string Observaciones { get; set; }
        public decimal? Total { get; set; }
        public Cliente Cliente { get; set; }
        public Caja Caja { get; set; }
        public List<NotaClienteItem> ListaNotaClienteItem { get; set; } = new List<NotaClienteItem>();
    }
}
