/*
 * Links a user login to a profile with a nullable permission flag.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class UsuarioPerfil
    {
        public string Login { get; set; }
        public int? IdPerfil { get; set; }
        public bool? Permiso { get; set; }
    }
}
