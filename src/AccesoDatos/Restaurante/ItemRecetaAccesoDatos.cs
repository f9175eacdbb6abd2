/*
 * Binds generic access to the ItemReceta table and adds a bulk delete of every row for one item.
 */
using Entidades.Restaurante;

namespace AccesoDatos.Restaurante
{
    public class ItemRecetaAccesoDatos : AccesoDatosBase<ItemReceta>
    {
        public int EliminarPorItem(int idItem)
        {
            // Removes all of an item's rows in one statement and returns how many went.
            return Sql.Ejecutar("delete from itemreceta where iditem = @p0", idItem);
        }
    }
}
