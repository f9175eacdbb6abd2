namespace Entidades.Sistema
{
    /// <summary>
    /// Every member is a string and starts null, Estado and Accion included.
    /// </summary>
    public class Actividad
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Estado { get; set; }
        public string Accion { get; set; }
    }
}
