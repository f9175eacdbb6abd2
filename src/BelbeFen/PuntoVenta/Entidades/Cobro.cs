/*
 * A collection from a customer at a register, with Monto received, Vuelto and SaldoTotal. Both
 * child lists start empty rather than null, so a new Cobro can be iterated or added to at once. A
 * setter can still assign null.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class Cobro
    {
        public int? IdCobro { get; set; }
        public int? IdCliente { get; set; }
        public int? IdCaja { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public decimal? Monto { get; set; }
        public decimal? Vuelto { get; set; }
        public decimal? SaldoTotal { get; set; }
        public string Estado { get; set; }
        public Cliente Cliente { get; set; }
        public Caja Caja { get; set; }
        public List<CobroCuentaPorCobrar> listaCobroCuentaPorCobrar { get; set; } = new List<CobroCuentaPorCobrar>();
        public List<CobroMedioPago> listaCobroMedioPago { get; set; } = new List<CobroMedioPago>();
    }
}
