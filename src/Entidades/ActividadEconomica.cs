namespace Entidades
{
    /// <summary>
    /// Only the code string is kept; it is null until assigned.
    /// </summary>
    public class ActividadEconomica
    {
        public string codigo { get; set; }
    }
}
