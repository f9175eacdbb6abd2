namespace Entidades.Ventas
{
    /// <summary>
    /// Every member is nullable and starts null.
    /// </summary>
    public class OrdenItem
    {
        public int? IdOrden { get; set; }
        public int? IdFactura { get; set; }
        public int? NumeroLinea { get; set; }
    }
}
