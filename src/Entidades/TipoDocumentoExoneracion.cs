namespace Entidades
{
    public class TipoDocumentoExoneracion
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
    }
}
