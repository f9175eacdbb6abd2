namespace Entidades
{
    /// <summary>
    /// Ids are nullable ints and start null; TipoDescuento and Accion are plain strings.
    /// </summary>
    public class DetalleDescuentoCliente
    {
        public int? IdDetalleDescuentoCliente { get; set; }
        public int? IdCliente { get; set; }
        public string TipoDescuento { get; set; }
        public string Accion { get; set; }
    }
}
