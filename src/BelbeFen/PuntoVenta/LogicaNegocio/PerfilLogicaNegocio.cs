/*
 * Serves profile records by handing each call to a newly created PerfilAccesoDatos and returning
 * its result without change. Nothing is cached or validated here and no state survives between
 * calls, so the query methods Obtener, ObtenerTodos and Consultar reflect whatever the data layer
 * returns at that moment.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class PerfilLogicaNegocio
    {

        public bool Existe(Perfil perfil)
        {
            return new PerfilAccesoDatos().Existe(perfil);
        }

        public int Insertar(Perfil perfil)
        {
            return new PerfilAccesoDatos().Insertar(perfil);
        }

        public int Modificar(Perfil perfil)
        {
            return new PerfilAccesoDatos().Modificar(perfil);
        }

        public int Eliminar(Perfil perfil)
        {
            return new PerfilAccesoDatos().Eliminar(perfil);
        }

        public Perfil Obtener(Perfil perfil)
        {
            return new PerfilAccesoDatos().Obtener(perfil);
        }

        public List<Perfil> ObtenerTodos()
        {
            return new PerfilAccesoDatos().ObtenerTodos();
        }

        public List<Perfil> Consultar(Perfil perfil)
        {
            return new PerfilAccesoDatos().Consultar(perfil);
        }
    }
}
