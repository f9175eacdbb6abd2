/*
 * Holds a client branch with nullable ids and status, a name, an email and an Accion text field.
 */
namespace Entidades.Ventas
{
    public class ClienteSucursal
    {
        public int? IdClienteSucursal { get; set; }
        public int? IdCliente { get; set; }
        public bool? Estado { get; set; }
        public string Nombre { get; set; }
        public string CorreoElectronico { get; set; }
        public string Accion { get; set; }
    }
}
