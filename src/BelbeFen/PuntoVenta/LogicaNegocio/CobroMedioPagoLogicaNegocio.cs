/*
 * Inserts a CobroMedioPago through a new data-access object and returns its integer result
 * unchanged.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class CobroMedioPagoLogicaNegocio
    {
        public int Insertar(CobroMedioPago cobroMedioPago)
        {
            return new CobroMedioPagoAccesoDatos().Insertar(cobroMedioPago);
        }
    }
}
