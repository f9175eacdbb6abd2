using System.Collections.Generic;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class CuentaPorCobrarAccesoDatos : AccesoDatosBase<CuentaPorCobrar>
    {
        /// <summary>Las cuentas que cumplen el filtro, las no anuladas primero.</summary>
        public List<CuentaPorCobrar> ConsultarConDetalle(CuentaPorCobrar cuentaPorCobrar)
        {
            return Consultar(cuentaPorCobrar).OrderBy(x => x.Estado == "03").ToList();
        }
    }
}
