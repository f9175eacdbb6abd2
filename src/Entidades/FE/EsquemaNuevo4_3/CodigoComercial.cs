namespace Entidades.FE.EsquemaNuevo4_3
{
    /// <summary>
    /// Holds just the code string, which stays null until assigned.
    /// </summary>
    public class CodigoComercial
    {
        public string Codigo { get; set; }
    }
}
