/*
 * One purchase line tied to an Item, carrying cost, discount, tax, exemption, margin and old and
 * new price fields. Item starts as a new empty Item, so it is not null on a fresh object.
 * SubTotalSinDescuento multiplies CostoSinImpuesto by Cantidad and treats null as 0: a cost of
 * 1250.50 and a quantity of 4 give 5002.00, and a null quantity gives 0. It does not read or set
 * the stored SubTotal.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class CompraItem
    {
        public int? IdCompra { get; set; }
        public int? NumeroLinea { get; set; }
        public int? IdItem { get; set; }
        public string Comentario { get; set; }
        public string CodigoBarras { get; set; }
        public string CodigoBarrasCE { get; set; }
        public string DescripcionCE { get; set; }
        public string Cabys { get; set; }
        public string TipoArticulo { get; set; }
        public string CodigoImpuesto { get; set; }
        public string TarifaImpuesto { get; set; }
        public decimal? Cantidad { get; set; }
        public decimal? CostoSinImpuesto { get; set; }
        public decimal? NuevoCostoSinImp { get; set; }
        public decimal? CostoPromedioConImp { get; set; }
        public decimal? DescuentoPorcentaje { get; set; }
        public decimal? DescuentoMonto { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? ImpuestoPorcentaje { get; set; }
        public decimal? ImpuestoMonto { get; set; }
        public decimal? ExoneracionPorcentaje { get; set; }
        public decimal? Total { get; set; }
        public decimal? Utilidad { get; set; }
        public decimal? PrecioItemActualConImp { get; set; }
        public decimal? PrecioItemNuevoConImp { get; set; }
        public bool ActualizarDatos { get; set; }
        public string Accion { get; set; }
        public Item Item { get; set; } = new Item();

        public decimal SubTotalSinDescuento()
        {
            return (CostoSinImpuesto ?? 0) * (Cantidad ?? 0);
        }
    }
}
