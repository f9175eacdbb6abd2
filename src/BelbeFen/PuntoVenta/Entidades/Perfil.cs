/*
 * A user profile with its numeric id and name.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class Perfil
    {
        public int? IdPerfil { get; set; }
        public string Nombre { get; set; }
    }
}
