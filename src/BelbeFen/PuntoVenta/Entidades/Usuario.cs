/*
 * A user identified by login and name, whose profile list stays null until assigned.
 */
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class Usuario
    {
        public string Login { get; set; }
        public string Nombre { get; set; }
        public List<UsuarioPerfil> ListaUsuarioPerfil { get; set; }
    }
}
