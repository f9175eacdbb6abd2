/*
 * Wraps UsuarioLocalAccesoDatos for local user (UsuarioLocal) records. Each method makes a new
 * data-access object, forwards its argument and returns the result untouched, so any rules about
 * keys, duplicates or missing rows live in the data layer.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class UsuarioLocalLogicaNegocio
    {
        #region Métodos de llamado a la Capa de Acceso a Datos

        /// <summary>
        /// Only forwards the question. Unlike RegistrarUsuario for Usuario, nothing here pairs a
        /// write with a permission update.
        /// </summary>
        public bool Existe(UsuarioLocal usuarioLocal)
        {
            UsuarioLocalAccesoDatos usuarioLocalAccesoDatos = new UsuarioLocalAccesoDatos();
            return usuarioLocalAccesoDatos.Existe(usuarioLocal);
        }

        /// <summary>
        /// Returns the data layer's int unchanged; no key is generated here.
        /// </summary>
        public int Insertar(UsuarioLocal usuarioLocal)
        {
            UsuarioLocalAccesoDatos usuarioLocalAccesoDatos = new UsuarioLocalAccesoDatos();
            return usuarioLocalAccesoDatos.Insertar(usuarioLocal);
        }

        public int Modificar(UsuarioLocal usuarioLocal)
        {
            UsuarioLocalAccesoDatos usuarioLocalAccesoDatos = new UsuarioLocalAccesoDatos();
            return usuarioLocalAccesoDatos.Modificar(usuarioLocal);
        }

        public int Eliminar(UsuarioLocal usuarioLocal)
        {
            UsuarioLocalAccesoDatos usuarioLocalAccesoDatos = new UsuarioLocalAccesoDatos();
            return usuarioLocalAccesoDatos.Eliminar(usuarioLocal);
        }

        public UsuarioLocal Obtener(UsuarioLocal usuarioLocal)
        {
            UsuarioLocalAccesoDatos usuarioLocalAccesoDatos = new UsuarioLocalAccesoDatos();
            return usuarioLocalAccesoDatos.Obtener(usuarioLocal);
        }

        public List<UsuarioLocal> ObtenerTodos()
        {
            UsuarioLocalAccesoDatos usuarioLocalAccesoDatos = new UsuarioLocalAccesoDatos();
            return usuarioLocalAccesoDatos.ObtenerTodos();
        }

        /// <summary>
        /// The entity passed in is the whole query input, and UsuarioLocalAccesoDatos decides which
        /// of its fields are used.
        /// </summary>
        public List<UsuarioLocal> Consultar(UsuarioLocal usuarioLocal)
        {
            UsuarioLocalAccesoDatos usuarioLocalAccesoDatos = new UsuarioLocalAccesoDatos();
            return usuarioLocalAccesoDatos.Consultar(usuarioLocal);
        }

        #endregion
    }
}
