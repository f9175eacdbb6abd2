/*
 * Business-layer access to CobroCuentaPorCobrar records. Each public method creates a new
 * CobroCuentaPorCobrarAccesoDatos and returns the result of its same-named method unchanged, so no
 * state is shared between calls and nothing is checked or transformed here.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Has no fields, so one instance can be reused or a new one created per operation with the
    /// same effect.
    /// </summary>
    public class CobroCuentaPorCobrarLogicaNegocio
    {
        public bool Existe(CobroCuentaPorCobrar cobroCuentaPorCobrar)
        {
            return new CobroCuentaPorCobrarAccesoDatos().Existe(cobroCuentaPorCobrar);
        }

        public int Insertar(CobroCuentaPorCobrar cobroCuentaPorCobrar)
        {
            // Existe is not called before inserting, so any duplicate check must be made by the
            // caller first.
            return new CobroCuentaPorCobrarAccesoDatos().Insertar(cobroCuentaPorCobrar);
        }

        public int Modificar(CobroCuentaPorCobrar cobroCuentaPorCobrar)
        {
            return new CobroCuentaPorCobrarAccesoDatos().Modificar(cobroCuentaPorCobrar);
        }

        public int Eliminar(CobroCuentaPorCobrar cobroCuentaPorCobrar)
        {
            return new CobroCuentaPorCobrarAccesoDatos().Eliminar(cobroCuentaPorCobrar);
        }

        public CobroCuentaPorCobrar Obtener(CobroCuentaPorCobrar cobroCuentaPorCobrar)
        {
            return new CobroCuentaPorCobrarAccesoDatos().Obtener(cobroCuentaPorCobrar);
        }

        public List<CobroCuentaPorCobrar> ObtenerTodos()
        {
            return new CobroCuentaPorCobrarAccesoDatos().ObtenerTodos();
        }

        public List<CobroCuentaPorCobrar> Consultar(CobroCuentaPorCobrar cobroCuentaPorCobrar)
        {
            return new CobroCuentaPorCobrarAccesoDatos().Consultar(cobroCuentaPorCobrar);
        }
    }
}
