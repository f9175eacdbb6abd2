/*
 * Extends generic Caja access with a query that attaches each cash register's user.
 */
using System.Collections.Generic;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class CajaAccesoDatos : AccesoDatosBase<Caja>
    {
        /// <summary>Las cajas que cumplen el filtro, cada una con su Usuario.</summary>
        public List<Caja> ConsultarConDetalle(Caja caja)
        {
            var lista = Consultar(caja);
            var usuarios = new UsuarioAccesoDatos();
            // A register without Login gets a null Usuario. Otherwise Usuario is looked up by key
            // and is null when no row matches.
            lista.ForEach(x => x.Usuario = x.Login == null ? null : usuarios.Obtener(new Usuario { Login = x.Login }));
            return lista;
        }
    }
}
