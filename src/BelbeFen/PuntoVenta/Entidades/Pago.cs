/*
 * A payment to a supplier with date and amount; its list of covered payables stays null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class Pago
    {
        public int? IdPago { get; set; }
        public int? IdProveedor { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public decimal? Monto { get; set; }
        public List<PagoCuentaPorPagar> listaPagoCuentaPorPagar { get; set; }
    }
}
