/*
 * Holds one invoice line: item ids and descriptions, kitchen and menu data, Cabys, tax and
 * discount codes, unit, quantity, prices, discount, tax and totals, exoneration data, and nested
 * child and extra lines of the same type. SubTotalSinDescuento gives the undiscounted amount from
 * price and quantity alone.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class FacturaItem
    {
        public int? IdFactura { get; set; }
        public int? NumeroLinea { get; set; }
        public int? IdItem { get; set; }
        public string Comentario { get; set; }
        public string DescripcionItem { get; set; }
        public string Obaservaciones { get; set; }
        public string TipoCocina { get; set; }
        public string CategoriaMenu { get; set; }
        public string Cabys { get; set; }
        public string TipoArticulo { get; set; }
        public string CodigoImpuesto { get; set; }
        public string TarifaImpuesto { get; set; }
        public string UnidadMedida { get; set; }
        public string CodigoDescuento { get; set; }
        public decimal? Cantidad { get; set; }
        public decimal? PrecioSinImpuesto { get; set; }
        public decimal? PrecioConImpuesto { get; set; }
        public decimal? DescuentoPorcentaje { get; set; }
        public decimal? DescuentoMonto { get; set; }
        public decimal? ImpuestoPorcentaje { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? TotalImpuestos { get; set; }
        public decimal? Total { get; set; }
        public string TipoExoneracion { get; set; }
        public string ExoneracionNumero { get; set; }
        public string ExoneracionInstitucion { get; set; }
        public DateTime? ExoneracionFechaEmision { get; set; }
        public decimal? ExoneracionPorcentaje { get; set; }
        public decimal? ExoneracionMonto { get; set; }
        public decimal? ExoneracionArticulo { get; set; }
        public decimal? ExoneracionInciso { get; set; }
        public Item Item { get; set; }
        public global::Entidades.Restaurante.ItemReceta ItemReceta { get; set; }
        /// <summary>
        /// Child and extra lines are FacturaItem too, so a line can nest others; both lists start
        /// empty.
        /// </summary>
        public List<FacturaItem> ListadoFacturaItemHijos { get; set; } = new List<FacturaItem>();
        public List<FacturaItem> ListadoFacturaItemExtras { get; set; } = new List<FacturaItem>();

        /// <summary>
        /// Multiplies the price without tax by the quantity, with null taken as 0. For example, a
        /// quantity of 2.5 at 1500 gives 3750, and a missing quantity gives 0. Discount, tax and
        /// exoneration are not applied here.
        /// </summary>
        public decimal SubTotalSinDescuento()
        {
            return (PrecioSinImpuesto ?? 0) * (Cantidad ?? 0);
        }
    }
}
