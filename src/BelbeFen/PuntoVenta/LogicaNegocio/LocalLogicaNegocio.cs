/*
 * Gives the rest of the program a business-layer entry point for Local records. Each call is
 * forwarded unchanged to a new LocalAccesoDatos, and its result is returned as it comes.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class LocalLogicaNegocio
    {
        public bool Existe(Local local)
        {
            LocalAccesoDatos dato = new LocalAccesoDatos();
            return dato.Existe(local);
        }

        public int Insertar(Local local)
        {
            LocalAccesoDatos dato = new LocalAccesoDatos();
            return dato.Insertar(local);
        }

        public int Modificar(Local local)
        {
            LocalAccesoDatos dato = new LocalAccesoDatos();
            return dato.Modificar(local);
        }

        public int Eliminar(Local local)
        {
            LocalAccesoDatos dato = new LocalAccesoDatos();
            return dato.Eliminar(local);
        }

        /// <summary>
        /// Returns whatever the data layer finds for the key in local. Callers such as the ticket
        /// printer in MovimientoDineroLogicaNegocio handle a null result themselves.
        /// </summary>
        public Local Obtener(Local local)
        {
            LocalAccesoDatos dato = new LocalAccesoDatos();
            return dato.Obtener(local);
        }

        public List<Local> ObtenerTodos()
        {
            LocalAccesoDatos dato = new LocalAccesoDatos();
            return dato.ObtenerTodos();
        }

        public List<Local> Consultar(Local local)
        {
            LocalAccesoDatos dato = new LocalAccesoDatos();
            return dato.Consultar(local);
        }

    }
}
