namespace Entidades.Ventas
{
    public class FacturaItemReceta
    {
        public int? IdFacturaItemReceta { get; set; }
        public int? IdFactura { get; set; }
        public int? NumeroLineaPadre { get; set; }
        public int? IdItemPadre { get; set; }
        public int? IdItemHijo { get; set; }
        /// <summary>
        /// Nullable decimal, so null Cantidad is different from zero; check HasValue.
        /// </summary>
        public decimal? Cantidad { get; set; }
    }
}
