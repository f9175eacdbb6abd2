namespace Entidades.Restaurante
{
    public class UbicacionMesa
    {
        /// <summary>
        /// Starts null; check HasValue before reading Value.
        /// </summary>
        public int? IdUbicacionMesa { get; set; }
        public string Descripcion { get; set; }
    }
}
