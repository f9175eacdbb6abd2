/*
 * A supplier with name, identification type and number, e-mail, and address as province, canton
 * and district ids plus OtrasSennas text.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class Proveedor
    {
        public int? IdProveedor { get; set; }
        public string Nombre { get; set; }
        public string TipoIdentificacion { get; set; }
        public string Identificacion { get; set; }
        public string CorreoElectronico { get; set; }
        public int? IdProvincia { get; set; }
        public int? IdCanton { get; set; }
        public int? IdDistrito { get; set; }
        public string OtrasSennas { get; set; }
    }
}
