/*
 * Wraps generic access to the actividad table with helpers keyed by Codigo: a filtered query, a
 * state change and a delete.
 */
using System.Collections.Generic;
using Entidades.Sistema;

namespace AccesoDatos.Sistema
{
    public class ActividadAccesoDatos : AccesoDatosBase<Actividad>
    {
        public List<Actividad> Consultar(string codigo)
        {
            return Consultar(new Actividad { Codigo = codigo });
        }

        public int ModificarEstado(Actividad actividad)
        {
            // Estado is always overwritten. A null Descripcion keeps the stored one through
            // coalesce, while a non-null value replaces it.
            return Sql.Ejecutar("update actividad set estado = @p0, descripcion = coalesce(@p1, descripcion) where codigo = @p2", actividad.Estado, actividad.Descripcion, actividad.Codigo);
        }

        public int Eliminar(string codigo)
        {
            return Eliminar(new Actividad { Codigo = codigo });
        }
    }
}
