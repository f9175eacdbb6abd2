/*
 * Exposes province (Provincia) existence checks, inserts, updates, deletes and queries. Each call
 * goes unchanged to a new ProvinciaAccesoDatos, so the class holds no state and adds no validation
 * of its own.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using System.Transactions;
using BelbeFen.PuntoVenta.AccesoDatos;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ProvinciaLogicaNegocio
    {
        #region Métodos de llamado a la Capa de Acceso a Datos

        public bool Existe(Provincia provincia)
        {
            ProvinciaAccesoDatos provinciaAccesoDatos = new ProvinciaAccesoDatos();
            return provinciaAccesoDatos.Existe(provincia);
        }

        public int Insertar(Provincia provincia)
        {
            ProvinciaAccesoDatos provinciaAccesoDatos = new ProvinciaAccesoDatos();
            return provinciaAccesoDatos.Insertar(provincia);
        }

        public int Modificar(Provincia provincia)
        {
            ProvinciaAccesoDatos provinciaAccesoDatos = new ProvinciaAccesoDatos();
            return provinciaAccesoDatos.Modificar(provincia);
        }

        /// <summary>
        /// Returns the data layer's int result as is. No Existe check is made first, so callers
        /// that want one must call Existe themselves.
        /// </summary>
        public int Eliminar(Provincia provincia)
        {
            ProvinciaAccesoDatos provinciaAccesoDatos = new ProvinciaAccesoDatos();
            return provinciaAccesoDatos.Eliminar(provincia);
        }

        /// <summary>
        /// Takes a Provincia rather than a bare key. The data layer decides which of its fields
        /// identify the row, and its result is handed back unchanged.
        /// </summary>
        public Provincia Obtener(Provincia provincia)
        {
            ProvinciaAccesoDatos provinciaAccesoDatos = new ProvinciaAccesoDatos();
            return provinciaAccesoDatos.Obtener(provincia);
        }

        public List<Provincia> ObtenerTodos()
        {
            ProvinciaAccesoDatos provinciaAccesoDatos = new ProvinciaAccesoDatos();
            return provinciaAccesoDatos.ObtenerTodos();
        }

        public List<Provincia> Consultar(Provincia provincia)
        {
            ProvinciaAccesoDatos provinciaAccesoDatos = new ProvinciaAccesoDatos();
            return provinciaAccesoDatos.Consultar(provincia);
        }

        #endregion
    }
}
