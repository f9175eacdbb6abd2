namespace Entidades
{
    public class ActividadEconomica
    {
        public string estado { get; set; }
        public string tipo { get; set; }
        public string codigo { get; set; }
        public string descripcion { get; set; }
    }
}
