/*
 * Fetches one Cliente by passing the given filter to a new data-access object.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ClienteLogicaNegocio
    {
        public Cliente Obtener(Cliente cliente)
        {
            return new ClienteAccesoDatos().Obtener(cliente);
        }
    }
}
