/*
 * Binds the generic table access to the FacturaItemReceta entity and table, adding nothing.
 */
using Entidades.Ventas;

namespace AccesoDatos.Ventas
{
    public class FacturaItemRecetaAccesoDatos : AccesoDatosBase<FacturaItemReceta>
    {
    }
}
