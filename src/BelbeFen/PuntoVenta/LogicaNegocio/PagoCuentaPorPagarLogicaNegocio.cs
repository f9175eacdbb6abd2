/*
 * Inserts one payment-to-payable link through a new data-access object and returns its integer
 * result.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class PagoCuentaPorPagarLogicaNegocio
    {
        public int Insertar(PagoCuentaPorPagar pagoCuentaPorPagar)
        {
            return new PagoCuentaPorPagarAccesoDatos().Insertar(pagoCuentaPorPagar);
        }
    }
}
