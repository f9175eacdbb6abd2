namespace Entidades.Sistema
{
    public class ActividadCliente
    {
        /// <summary>
        /// Null until set; read it through HasValue.
        /// </summary>
        public int? IdCliente { get; set; }
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Accion { get; set; }
    }
}
