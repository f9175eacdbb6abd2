/*
 * Links a user login to one local by id.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class UsuarioLocal
    {
        public string Login { get; set; }
        public int? IdLocal { get; set; }
    }
}
