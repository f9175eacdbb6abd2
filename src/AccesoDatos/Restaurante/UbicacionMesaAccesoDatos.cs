/*
 * Binds the generic table access to the UbicacionMesa entity and table, adding nothing.
 */
using Entidades.Restaurante;

namespace AccesoDatos.Restaurante
{
    public class UbicacionMesaAccesoDatos : AccesoDatosBase<UbicacionMesa>
    {
    }
}
