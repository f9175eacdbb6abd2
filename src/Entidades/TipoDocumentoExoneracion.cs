namespace Entidades
{
    /// <summary>
    /// Only the code string; it is null until assigned.
    /// </summary>
    public class TipoDocumentoExoneracion
    {
        public string codigo { get; set; }
    }
}
