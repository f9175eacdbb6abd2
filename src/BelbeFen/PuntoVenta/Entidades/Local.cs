/*
 * Holds a local with its name and address, whether it issues electronic invoices, and mail
 * settings: account, credentials, host, port and SSL flag.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class Local
    {
        public int? IdLocal { get; set; }
        public string Nombre { get; set; }
        public string Direccion { get; set; }
        public bool? EmiteFacturaElectronica { get; set; }
        public string CuentaCorreo { get; set; }
        public string Credenciales { get; set; }
        public string Host { get; set; }
        public int? Puerto { get; set; }
        public bool? EnableSsl { get; set; }
    }
}
