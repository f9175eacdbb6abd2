/*
 * Binds the generic table access to the Bitacora entity and table, adding nothing.
 */
using Entidades.Sistema;

namespace AccesoDatos.Sistema
{
    public class BitacoraAccesoDatos : AccesoDatosBase<Bitacora>
    {
    }
}
