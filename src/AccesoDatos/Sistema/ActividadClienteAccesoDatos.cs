/*
 * Wraps generic access to ActividadCliente with a query where a null argument is ignored, and a
 * delete by client and code.
 */
using System.Collections.Generic;
using Entidades.Sistema;

namespace AccesoDatos.Sistema
{
    public class ActividadClienteAccesoDatos : AccesoDatosBase<ActividadCliente>
    {
        public List<ActividadCliente> Consultar(int? idCliente, string codigo)
        {
            return Consultar(new ActividadCliente { IdCliente = idCliente, Codigo = codigo });
        }

        public int Eliminar(int idCliente, string codigo)
        {
            return Eliminar(new ActividadCliente { IdCliente = idCliente, Codigo = codigo });
        }
    }
}
