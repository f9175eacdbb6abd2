namespace Entidades.Restaurante
{
    /// <summary>
    /// Every member is nullable or a string, so a new instance starts all null.
    /// </summary>
    public class Mesa
    {
        public int? IdMesa { get; set; }
        public int? Numero { get; set; }
        public string TipoMesa { get; set; }
    }
}
