/*
 * Binds the generic table access to the Cliente entity and table, adding nothing.
 */
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class ClienteAccesoDatos : AccesoDatosBase<Cliente>
    {
    }
}
