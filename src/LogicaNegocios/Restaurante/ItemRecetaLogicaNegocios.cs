/*
 * Reads and rewrites an item's recipe lines together with each line's interchangeable
 * alternatives. Consultar fills in display names and alternatives after the data-access query.
 * Registrar replaces the recipe wholesale inside one TransactionScope: it removes the old
 * alternatives and recipe lines, then inserts every line with a freshly assigned IdItemReceta.
 * Each alternative is inserted under its parent line's new key. Keys come from ObtenerValorMaximo,
 * so the lookups run inside the same transaction as the inserts.
 */
using System.Collections.Generic;
using Entidades.Restaurante;
using AccesoDatos.Restaurante;
using LogicaNegocios.Ventas;
using Entidades.Ventas;
using System.Transactions;
using BelbeFen.PuntoVenta.Entidades;
using System.Linq;
namespace LogicaNegocios.Restaurante {
    public class ItemRecetaLogicaNegocios {
        public int Insertar(ItemReceta itemReceta) {
            return new ItemRecetaAccesoDatos().Insertar(itemReceta);
        }
        public int Modificar(ItemReceta itemReceta) {
            return new ItemRecetaAccesoDatos().Modificar(itemReceta);
        }
        public int Eliminar(ItemReceta itemReceta) {
            return new ItemRecetaAccesoDatos().Eliminar(itemReceta);
        }
        public int EliminarPorItem(int idItem) {
            return new ItemRecetaAccesoDatos().EliminarPorItem(idItem);
        }
        public List<ItemReceta> Consultar(ItemReceta itemReceta) {
            List<ItemReceta> list = new ItemRecetaAccesoDatos().Consultar(itemReceta);
            ItemRecetaIntercambiableLogicaNegocios itemRecetaIntercambiableLogicaNegocios = new ItemRecetaIntercambiableLogicaNegocios();
            BelbeFen.PuntoVenta.LogicaNegocio.ItemLogicaNegocio itemLogicaNegocio = new BelbeFen.PuntoVenta.LogicaNegocio.ItemLogicaNegocio();
            // Makes one item lookup per row and, for rows with a key, one alternatives query. Each
            // row's NombreItem is copied from the item found by IdItemHijo and is left as it was
            // when no item is returned.
            foreach (ItemReceta current in list) {
                Item entity = new Item {
                    IdItem = current.IdItemHijo
                };
                entity = itemLogicaNegocio.Obtener(entity);
                if (entity != null) {
                    current.NombreItem = entity.Nombre;
                }
                if (current.IdItemReceta.HasValue) {
                    current.ListaItemRecetaIntercambiable = itemRecetaIntercambiableLogicaNegocios.Consultar(new ItemRecetaIntercambiable {
                        IdItemReceta = current.IdItemReceta
                    });
                }
            }
            return list;
        }
        public void Registrar(List<ItemReceta> listaItemReceta) {
            ItemRecetaAccesoDatos itemRecetaAccesoDatos = new ItemRecetaAccesoDatos();
            UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
            ItemRecetaIntercambiableLogicaNegocios itemRecetaIntercambiableLogicaNegocios = new ItemRecetaIntercambiableLogicaNegocios();
            // Complete is reached only if every delete and insert succeeds. An exception skips it,
            // so disposing the scope rolls back all the work.
            using (TransactionScope transactionScope = new TransactionScope()) {
                // Alternatives are removed before the recipe lines they point to through
                // IdItemReceta.
                itemRecetaIntercambiableLogicaNegocios.ElimarPorItemReceta(listaItemReceta);
                // Deletes by the first entry's IdItem only, so every entry is expected to belong
                // to that item. An empty list makes First throw, and a null IdItem makes Value
                // throw.
                itemRecetaAccesoDatos.EliminarPorItem(listaItemReceta.First<ItemReceta>().IdItem.Value);
                foreach (ItemReceta current in listaItemReceta) {
                    current.IdItemReceta = new int?(utilidadesLogicaNegocios.ObtenerValorMaximo("ItemReceta", "IdItemReceta", "1 = 1"));
                    itemRecetaAccesoDatos.Insertar(current);
                    // ListaItemRecetaIntercambiable must be non-null on every entry, or this loop
                    // throws and the transaction rolls back.
                    foreach (ItemRecetaIntercambiable current2 in current.ListaItemRecetaIntercambiable) {
                        current2.IdItemRecetaIntercambiable = new int?(utilidadesLogicaNegocios.ObtenerValorMaximo("ItemRecetaIntercambiable", "IdItemRecetaIntercambiable", "1 = 1"));
                        // Links the alternative to the key just assigned to its parent line.
                        current2.IdItemReceta = current.IdItemReceta;
                        itemRecetaIntercambiableLogicaNegocios.Insertar(current2);
                    }
                }
                transactionScope.Complete();
            }
        }
    }
}
