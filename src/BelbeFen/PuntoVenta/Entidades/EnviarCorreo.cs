/*
 * Holds one e-mail address together with its record id.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class EnviarCorreo
    {
        public int? IdEnviarCorreo { get; set; }
        public string CorreoElectronico { get; set; }
    }
}
