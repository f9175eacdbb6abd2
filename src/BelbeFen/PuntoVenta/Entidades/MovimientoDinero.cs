/*
 * Records one money movement for a register, with an optional invoice id, date, movement type,
 * amount and reason.
 */
using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class MovimientoDinero
    {
        public int? IdMovientoDinero { get; set; }
        public int? IdCaja { get; set; }
        public int? IdFactura { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public string TipoMovimientoDinero { get; set; }
        public decimal? Monto { get; set; }
        public string Motivo { get; set; }
    }
}
