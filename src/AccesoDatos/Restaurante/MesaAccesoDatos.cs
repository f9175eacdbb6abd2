/*
 * Binds the generic table access to the Mesa entity and table, adding nothing.
 */
using Entidades.Restaurante;

namespace AccesoDatos.Restaurante
{
    public class MesaAccesoDatos : AccesoDatosBase<Mesa>
    {
    }
}
