/*
 * Binds generic access to ItemRecetaIntercambiable and adds a bulk delete by recipe line.
 */
using Entidades.Ventas;

namespace AccesoDatos.Ventas
{
    public class ItemRecetaIntercambiableAccesoDatos : AccesoDatosBase<ItemRecetaIntercambiable>
    {
        public int EliminarPorItemReceta(int idItemReceta)
        {
            // Deletes every alternative of one recipe line and returns the count.
            return Sql.Ejecutar("delete from itemrecetaintercambiable where iditemreceta = @p0", idItemReceta);
        }
    }
}
