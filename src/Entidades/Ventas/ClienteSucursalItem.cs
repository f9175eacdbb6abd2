namespace Entidades.Ventas
{
    /// <summary>
    /// All three ids are nullable and start null; Accion is a plain string.
    /// </summary>
    public class ClienteSucursalItem
    {
        public int? IdClienteSucursalItem { get; set; }
        public int? IdClienteSucursal { get; set; }
        public int? IdItem { get; set; }
        public string Accion { get; set; }
    }
}
