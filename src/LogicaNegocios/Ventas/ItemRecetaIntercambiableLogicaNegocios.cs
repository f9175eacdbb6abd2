/*
 * Stores the interchangeable items of a recipe through ItemRecetaIntercambiableAccesoDatos and
 * adds item names when reading them. Consultar loads the rows, then looks up each interchangeable
 * item with ItemLogicaNegocio to fill NombreItem. Registrar inserts a whole list with fresh keys
 * inside one TransactionScope. ElimarPorItemReceta clears rows for each recipe line without
 * opening a transaction of its own.
 */
using AccesoDatos.Ventas;
using Entidades.Ventas;
using System.Collections.Generic;
using System.Transactions;

namespace LogicaNegocios.Ventas
{
    public class ItemRecetaIntercambiableLogicaNegocios
    {
        public int Insertar(ItemRecetaIntercambiable itemRecetaIntercambiable)
        {
            return new ItemRecetaIntercambiableAccesoDatos().Insertar(itemRecetaIntercambiable);
        }

        public int Modificar(ItemRecetaIntercambiable itemRecetaIntercambiable)
        {
            return new ItemRecetaIntercambiableAccesoDatos().Modificar(itemRecetaIntercambiable);
        }

        public int Eliminar(Entidades.Ventas.ItemRecetaIntercambiable itemRecetaIntercambiable)
        {
            ItemRecetaIntercambiableAccesoDatos itemRecetaIntercambiableAccesoDatos = new ItemRecetaIntercambiableAccesoDatos();
            return itemRecetaIntercambiableAccesoDatos.Eliminar(itemRecetaIntercambiable);
        }

        public int EliminarPorItemReceta(int idItem)
        {
            return new ItemRecetaIntercambiableAccesoDatos().EliminarPorItemReceta(idItem);
        }

        public List<ItemRecetaIntercambiable> Consultar(ItemRecetaIntercambiable itemRecetaIntercambiable)
        {
            ItemRecetaIntercambiableAccesoDatos itemRecetaIntercambiableAccesoDatos = new ItemRecetaIntercambiableAccesoDatos();
            BelbeFen.PuntoVenta.LogicaNegocio.ItemLogicaNegocio itemLogicaNegocio = new BelbeFen.PuntoVenta.LogicaNegocio.ItemLogicaNegocio();

            // One item lookup runs per returned row, so 20 rows cost 20 extra calls; a row whose
            // item is not found keeps the NombreItem the data layer gave it.
            List<ItemRecetaIntercambiable> lista = itemRecetaIntercambiableAccesoDatos.Consultar(itemRecetaIntercambiable);
            foreach (ItemRecetaIntercambiable itemreceta in lista)
            {
                BelbeFen.PuntoVenta.Entidades.Item filtro = new BelbeFen.PuntoVenta.Entidades.Item { IdItem = itemreceta.IdItemIntercambiable };
                filtro = itemLogicaNegocio.Obtener(filtro);
                if (filtro != null) { itemreceta.NombreItem = filtro.Nombre; }
             }
            return lista;
        }

        public void Registrar(List<ItemRecetaIntercambiable> listaItemRecetaIntercambiable)
        {
            ItemRecetaIntercambiableAccesoDatos itemRecetaIntercambiableAccesoDatos = new ItemRecetaIntercambiableAccesoDatos();
            UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
            using (TransactionScope transactionScope = new TransactionScope())
            {
                foreach (ItemRecetaIntercambiable item in listaItemRecetaIntercambiable)
                {
                    // Every element is inserted, with no Accion check. Its id is replaced by a new
                    // value from ObtenerValorMaximo, read after the previous element's insert.
                    item.IdItemRecetaIntercambiable = utilidadesLogicaNegocios.ObtenerValorMaximo("ItemRecetaIntercambiable", "IdItemRecetaIntercambiable", "1 = 1");
                    itemRecetaIntercambiableAccesoDatos.Insertar(item);
                }
                // This is skipped when any insert throws, so the scope rolls back the enlisted
                // inserts for the whole list.
                transactionScope.Complete();
            }
        }

        public void ElimarPorItemReceta(List<Entidades.Restaurante.ItemReceta> listaItemReceta)
        {
            ItemRecetaIntercambiableAccesoDatos itemRecetaIntercambiableAccesoDatos = new ItemRecetaIntercambiableAccesoDatos();

            foreach (Entidades.Restaurante.ItemReceta item in listaItemReceta)
            {
                // Recipe lines without an IdItemReceta are skipped. Each delete runs on its own,
                // so a failure part-way leaves the earlier deletes in place unless the caller
                // holds a transaction.
                if (item.IdItemReceta != null)
                {
                    itemRecetaIntercambiableAccesoDatos.EliminarPorItemReceta(item.IdItemReceta.Value);
                }
            }            
        }
    }
}
