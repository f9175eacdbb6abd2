/*
 * Fetches one payable by passing the given filter to a new data-access object.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class CuentaPorPagarLogicaNegocio
    {
        public CuentaPorPagar Obtener(CuentaPorPagar cuentaPorPagar)
        {
            return new CuentaPorPagarAccesoDatos().Obtener(cuentaPorPagar);
        }
    }
}
