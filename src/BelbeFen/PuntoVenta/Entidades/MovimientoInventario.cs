/*
 * Header of an inventory movement with its type, supplier, register and date; its item list is not
 * initialized and stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class MovimientoInventario
    {
        public int? IdMovimientoInventario { get; set; }
        public string TipoMovimiento { get; set; }
        public int? IdProveedor { get; set; }
        public int? IdCaja { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public List<MovimientoInventarioItem> listaMovimientoInventarioItems { get; set; }
    }
}
