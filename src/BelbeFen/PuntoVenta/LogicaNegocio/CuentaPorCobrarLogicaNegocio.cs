/*
 * Fetches one receivable, or a detailed list of them, by passing the given filter to a new
 * data-access object, with no logic of its own.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class CuentaPorCobrarLogicaNegocio
    {
        public CuentaPorCobrar Obtener(CuentaPorCobrar cuentaPorCobrar)
        {
            return new CuentaPorCobrarAccesoDatos().Obtener(cuentaPorCobrar);
        }

        public List<CuentaPorCobrar> ConsultarConDetalle(CuentaPorCobrar cuentaPorCobrar)
        {
            return new CuentaPorCobrarAccesoDatos().ConsultarConDetalle(cuentaPorCobrar);
        }
    }
}
