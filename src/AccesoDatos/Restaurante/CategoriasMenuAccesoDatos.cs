/*
 * Binds the generic table access to the CategoriasMenu entity and table, adding nothing of its
 * own.
 */
using Entidades.Restaurante;

namespace AccesoDatos.Restaurante
{
    public class CategoriasMenuAccesoDatos : AccesoDatosBase<CategoriasMenu>
    {
    }
}
