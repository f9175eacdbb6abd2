/*
 * Forwards parameter records to ParametroAccesoDatos, creating a new instance inside each method
 * and returning its answer unchanged. The class holds no fields, so calls share nothing and may
 * come in any order. Lookup methods take a whole Parametro rather than a key and pass it on as
 * given.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ParametroLogicaNegocio
    {

        public bool Existe(Parametro parametro)
        {
            return new ParametroAccesoDatos().Existe(parametro);
        }

        public int Insertar(Parametro parametro)
        {
            return new ParametroAccesoDatos().Insertar(parametro);
        }

        public int Modificar(Parametro parametro)
        {
            return new ParametroAccesoDatos().Modificar(parametro);
        }

        public int Eliminar(Parametro parametro)
        {
            return new ParametroAccesoDatos().Eliminar(parametro);
        }

        public Parametro Obtener(Parametro parametro)
        {
            return new ParametroAccesoDatos().Obtener(parametro);
        }

        public List<Parametro> ObtenerTodos()
        {
            return new ParametroAccesoDatos().ObtenerTodos();
        }

        public List<Parametro> Consultar(Parametro parametro)
        {
            return new ParametroAccesoDatos().Consultar(parametro);
        }
    }
}
