namespace Entidades.Ventas
{
    /// <summary>
    /// Ids start null, and NombreItem is stored on its own rather than computed from them.
    /// </summary>
    public class ItemRecetaIntercambiable
    {
        public int? IdItemRecetaIntercambiable { get; set; }
        public int? IdItemReceta { get; set; }
        public int? IdItemIntercambiable { get; set; }
        public string NombreItem { get; set; }
    }
}
