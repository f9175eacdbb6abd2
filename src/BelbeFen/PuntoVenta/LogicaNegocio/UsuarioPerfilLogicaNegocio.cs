/*
 * Handles user-profile (UsuarioPerfil) rows. The wrapper methods forward to
 * UsuarioPerfilAccesoDatos, and AgregarPermisos uses them to replace a user's permissions. It
 * first asks ActualizarCampo to apply Permiso = 0 to UsuarioPerfil rows whose Login matches the
 * user's. It then saves each profile in the user's list, updating rows that already exist and
 * inserting the rest.
 */
using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class UsuarioPerfilLogicaNegocio
    {
        #region Métodos de llamado a la Capa de Acceso a Datos

        public bool Existe(UsuarioPerfil usuarioPerfil)
        {
            UsuarioPerfilAccesoDatos usuarioPerfilAccesoDatos = new UsuarioPerfilAccesoDatos();
            return usuarioPerfilAccesoDatos.Existe(usuarioPerfil);
        }

        public int Insertar(UsuarioPerfil usuarioPerfil)
        {
            UsuarioPerfilAccesoDatos usuarioPerfilAccesoDatos = new UsuarioPerfilAccesoDatos();
            return usuarioPerfilAccesoDatos.Insertar(usuarioPerfil);
        }

        public int Modificar(UsuarioPerfil usuarioPerfil)
        {
            UsuarioPerfilAccesoDatos usuarioPerfilAccesoDatos = new UsuarioPerfilAccesoDatos();
            return usuarioPerfilAccesoDatos.Modificar(usuarioPerfil);
        }

        public int Eliminar(UsuarioPerfil usuarioPerfil)
        {
            UsuarioPerfilAccesoDatos usuarioPerfilAccesoDatos = new UsuarioPerfilAccesoDatos();
            return usuarioPerfilAccesoDatos.Eliminar(usuarioPerfil);
        }

        public UsuarioPerfil Obtener(UsuarioPerfil usuarioPerfil)
        {
            UsuarioPerfilAccesoDatos usuarioPerfilAccesoDatos = new UsuarioPerfilAccesoDatos();
            return usuarioPerfilAccesoDatos.Obtener(usuarioPerfil);
        }

        public List<UsuarioPerfil> ObtenerTodos()
        {
            UsuarioPerfilAccesoDatos usuarioPerfilAccesoDatos = new UsuarioPerfilAccesoDatos();
            return usuarioPerfilAccesoDatos.ObtenerTodos();
        }

        public List<UsuarioPerfil> Consultar(UsuarioPerfil usuarioPerfil)
        {
            UsuarioPerfilAccesoDatos usuarioPerfilAccesoDatos = new UsuarioPerfilAccesoDatos();
            return usuarioPerfilAccesoDatos.Consultar(usuarioPerfil);
        }

        #endregion

        #region Métodos

        public void AgregarPermisos(Usuario usuario)
        {
            UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
            // Builds the condition text by hand. A null Login becomes an empty string, and each
            // single quote is doubled so it stays inside the literal: for example, ab'c yields
            // Login = 'ab''c'. The reset comes before the saves so that profiles left out of the
            // list end with Permiso = 0 instead of keeping old values.
            utilidadesLogicaNegocios.ActualizarCampo("UsuarioPerfil", "Permiso = 0", " Login = '" + (usuario.Login ?? string.Empty).Replace("'", "''") + "'");

            // ListaUsuarioPerfil must not be null, or the foreach throws. An empty list leaves
            // every profile of the login at Permiso = 0.
            foreach (UsuarioPerfil usuarioPerfil in usuario.ListaUsuarioPerfil)
            {
                // A null result from Obtener is the test for a missing row, and it selects
                // Insertar over Modificar.
                if (Obtener(usuarioPerfil) != null)
                    Modificar(usuarioPerfil);
                else
                    Insertar(usuarioPerfil);
            }
        }

        #endregion
    }
}
