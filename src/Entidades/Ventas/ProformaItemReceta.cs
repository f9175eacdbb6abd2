namespace Entidades.Ventas
{
    /// <summary>
    /// All ids, NumeroLineaPadre included, are nullable and start null.
    /// </summary>
    public class ProformaItemReceta
    {
        public int? IdProformaItemReceta { get; set; }
        public int? IdItemPadre { get; set; }
        public int? IdProformaItem { get; set; }
        public int? IdProformaPadre { get; set; }
        public int? NumeroLineaPadre { get; set; }
    }
}
