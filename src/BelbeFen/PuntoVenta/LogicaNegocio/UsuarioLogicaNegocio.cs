/*
 * Forwards user (Usuario) operations to UsuarioAccesoDatos. In RegistrarUsuario it also ties each
 * user insert or update to a rewrite of that user's profile permissions through
 * UsuarioPerfilLogicaNegocio. Both writes run inside one TransactionScope, which is completed only
 * after every step has returned without throwing.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;
using System.Transactions;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class UsuarioLogicaNegocio
    {
        #region Métodos de llamado a la Capa de Acceso a Datos

        public bool Existe(Usuario usuario)
        {
            UsuarioAccesoDatos usuarioAccesoDatos = new UsuarioAccesoDatos();
            return usuarioAccesoDatos.Existe(usuario);
        }

        public int Insertar(Usuario usuario)
        {
            UsuarioAccesoDatos usuarioAccesoDatos = new UsuarioAccesoDatos();
            return usuarioAccesoDatos.Insertar(usuario);
        }

        public int Modificar(Usuario usuario)
        {
            UsuarioAccesoDatos usuarioAccesoDatos = new UsuarioAccesoDatos();
            return usuarioAccesoDatos.Modificar(usuario);
        }

        public int Eliminar(Usuario usuario)
        {
            UsuarioAccesoDatos usuarioAccesoDatos = new UsuarioAccesoDatos();
            return usuarioAccesoDatos.Eliminar(usuario);
        }

        public Usuario Obtener(Usuario usuario)
        {
            UsuarioAccesoDatos usuarioAccesoDatos = new UsuarioAccesoDatos();
            return usuarioAccesoDatos.Obtener(usuario);
        }

        public List<Usuario> ObtenerTodos()
        {
            UsuarioAccesoDatos usuarioAccesoDatos = new UsuarioAccesoDatos();
            return usuarioAccesoDatos.ObtenerTodos();
        }

        public List<Usuario> Consultar(Usuario usuario)
        {
            UsuarioAccesoDatos usuarioAccesoDatos = new UsuarioAccesoDatos();
            return usuarioAccesoDatos.Consultar(usuario);
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Action codes: "01" inserts and then applies permissions, and "02" modifies and then
        /// applies permissions. "03" deletes the user only and leaves UsuarioPerfil rows untouched
        /// by this method. Any other code completes an empty scope.
        /// </summary>
        public void RegistrarUsuario(Usuario usuario, string accion)
        {
            UsuarioAccesoDatos usuarioAccesoDatos = new UsuarioAccesoDatos();
            UsuarioPerfilLogicaNegocio usuarioPerfilLogicaNegocio = new UsuarioPerfilLogicaNegocio();

            // If any call inside throws, Complete is skipped, and disposing the scope rolls back
            // the work of resources enlisted in it, such as the permission reset in
            // AgregarPermisos.
            using (TransactionScope scope = new TransactionScope())
            {
                if (accion == "01")
                {
                    usuarioAccesoDatos.Insertar(usuario);
                    // Runs after the user row is written and inside the same scope, so a failure
                    // while saving permissions also undoes the insert.
                    usuarioPerfilLogicaNegocio.AgregarPermisos(usuario);
                }
                else if (accion == "02")
                {
                    usuarioAccesoDatos.Modificar(usuario);
                    usuarioPerfilLogicaNegocio.AgregarPermisos(usuario);
                }
                else if (accion == "03")
                    usuarioAccesoDatos.Eliminar(usuario);

                scope.Complete();
            }
        }

        #endregion
    }
}
