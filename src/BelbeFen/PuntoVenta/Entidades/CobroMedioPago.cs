/*
 * One payment entry of a Cobro, keyed by the string IdMedioPago. NumeroCheque, Ultimos4Digitos and
 * Comprobante hold references that depend on the payment method.
 */
using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class CobroMedioPago
    {
        public int? IdCobroMedioPago { get; set; }
        public int? IdCobro { get; set; }
        public DateTime? FechaPago { get; set; }
        public string IdMedioPago { get; set; }
        public string NumeroCheque { get; set; }
        public string Ultimos4Digitos { get; set; }
        public string Comprobante { get; set; }
        public decimal? Monto { get; set; }
    }
}
