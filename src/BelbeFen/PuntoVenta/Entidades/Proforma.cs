/*
 * Holds a proforma with its number, table, date, name, status, notes, and subtotal, discount, tax,
 * service and total amounts. Three item lists start empty: current items, items marked for removal
 * and items to print. VieneDeProforma is a plain bool, so it defaults to false.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class Proforma
    {
        public int? IdProforma { get; set; }
        public int? Numero { get; set; }
        public int? IdMesa { get; set; }
        public DateTime? FechaRegsitro { get; set; }
        public string ANombre { get; set; }
        public string Estado { get; set; }
        public string Observaciones { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? DescuentoPorcentaje { get; set; }
        public decimal? DescuentoMonto { get; set; }
        public decimal? TotalImpuestos { get; set; }
        public decimal? MontoServicio { get; set; }
        public decimal? Total { get; set; }
        public bool VieneDeProforma { get; set; }
        public List<ProformaItem> ListadoProformaItem { get; set; } = new List<ProformaItem>();
        public List<ProformaItem> listadoProformaItemAEliminar { get; set; } = new List<ProformaItem>();
        public List<ProformaItem> listaItemsAImprimir { get; set; } = new List<ProformaItem>();
    }
}
