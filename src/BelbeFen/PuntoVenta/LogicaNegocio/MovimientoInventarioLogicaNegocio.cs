/*
 * Handles inventory movement headers. The CRUD methods pass straight through to a new
 * MovimientoInventarioAccesoDatos, while RegistrarMovimientoInventario and AjustarInventario
 * coordinate several writes under one TransactionScope. Registering a movement inserts the header
 * and copies its new id onto each line. It negates line quantities for type "02", hands each line
 * to MovimientoInventarioItemLogicaNegocio and, when a supplier is given, writes that supplier
 * onto every listed item. Each time parameter 36 is read, it decides whether the next warehouse or
 * supplier write runs outside the ambient transaction.
 */
using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;
using System.Transactions;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class MovimientoInventarioLogicaNegocio
    {
        #region Métodos CRUD

        public bool Existe(MovimientoInventario movimientoInventario) 
        {
            return new MovimientoInventarioAccesoDatos().Existe(movimientoInventario);
        }

        public int Insertar(MovimientoInventario movimientoInventario)
        {
            return new MovimientoInventarioAccesoDatos().Insertar(movimientoInventario);
        }

        public int Modificar(MovimientoInventario movimientoInventario)
        {
            return new MovimientoInventarioAccesoDatos().Modificar(movimientoInventario);
        }

        public int Eliminar(MovimientoInventario movimientoInventario)
        {
            return new MovimientoInventarioAccesoDatos().Eliminar(movimientoInventario);
        }

        public MovimientoInventario Obtener(MovimientoInventario movimientoInventario) 
        {
            return new MovimientoInventarioAccesoDatos().Obtener(movimientoInventario);
        }

        public List<MovimientoInventario> ObtenerTodos()
        {
            return new MovimientoInventarioAccesoDatos().ObtenerTodos();
        }

        public List<MovimientoInventario> Consultar(MovimientoInventario movimientoInventario)
        {
            return new MovimientoInventarioAccesoDatos().Consultar(movimientoInventario);
        }

        #endregion Métodos CRUD
        #region Métodos Especiales

        /// <summary>
        /// Only accion "01" writes anything. listaMovimientoInventarioItems must not be null, and
        /// its items are changed in place (header id and, for type "02", quantity), so the caller's
        /// objects keep those changes afterwards.
        /// </summary>
        public void RegistrarMovimientoInventario(MovimientoInventario movimientoInventario, string accion)
        {
            MovimientoInventarioAccesoDatos movimientoInventarioAccesoDatos = new MovimientoInventarioAccesoDatos();
            MovimientoInventarioItemLogicaNegocio movimientoInventarioItemLogicaNegocio = new MovimientoInventarioItemLogicaNegocio();

            using (TransactionScope ts = new TransactionScope())
            {
                if (accion == "01")
                {
                    UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();

                    movimientoInventario.IdMovimientoInventario = utilidadesLogicaNegocios.ObtenerValorMaximo("MovimientoInventario", "IdMovimientoInventario", "1 = 1");

                    movimientoInventarioAccesoDatos.Insertar(movimientoInventario);

                    // Lines need the header id, so the header is inserted first and its newly
                    // assigned id is copied down to every line.
                    movimientoInventario.listaMovimientoInventarioItems.ForEach(x => x.IdMovimientoInventario = movimientoInventario.IdMovimientoInventario);

                    if (movimientoInventario.TipoMovimiento == "02")
		            {//SALIDAS
			            // Example: a line with Cantidad 5 becomes -5 and reaches the warehouse
			            // registration as -5. Running this again on the same objects would negate
			            // the quantities again.
			            movimientoInventario.listaMovimientoInventarioItems.ForEach(x => x.Cantidad = x.Cantidad * -1);
		            }

                    // Each call opens a default scope that joins this one, so a failing line
                    // undoes the header and the earlier lines, except warehouse updates suppressed
                    // by parameter 36.
                    foreach(MovimientoInventarioItem mit in movimientoInventario.listaMovimientoInventarioItems)
                    {
                        movimientoInventarioItemLogicaNegocio.RegistrarMovimientoInventarioItem(mit, "01");
                    }

                    if (movimientoInventario.IdProveedor != null)
                    {
                        // Builds a comma-separated id list for the condition: items 4, 7 and 9
                        // give "4,7,9", which is used as "IdItem in(4,7,9)".
                        string valorIdItem = "";

                        foreach (MovimientoInventarioItem item in movimientoInventario.listaMovimientoInventarioItems)
                        {
                            valorIdItem += item.IdItem.ToString();

                            if (item != movimientoInventario.listaMovimientoInventarioItems.Last())
                            {
                                valorIdItem += ",";
                            }
                        }

                        ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                        Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                        // With parameter 36 set to "1", the supplier update runs outside the
                        // transaction and stays even if this scope later rolls back.
                        if (parametro != null && parametro.Valor == "1")
                        {
                            using (TransactionScope sinTransaccion = new TransactionScope(TransactionScopeOption.Suppress))
                            {
                                utilidadesLogicaNegocios.ActualizarCampo("Item", "IdProveedor= " + movimientoInventario.IdProveedor.ToString(), "IdItem in(" + valorIdItem + ")");

                                sinTransaccion.Complete();
                            }
                        }
                        else
                        {
                            utilidadesLogicaNegocios.ActualizarCampo("Item", "IdProveedor= " + movimientoInventario.IdProveedor.ToString(), "IdItem in(" + valorIdItem + ")");
                        }
                        
                    }


                }

                ts.Complete();
            }
        }

        /// <summary>
        /// The scope opened by RegistrarMovimientoInventario joins this one, so the movement and
        /// the warehouse write below commit together unless parameter 36 suppresses the write. The
        /// warehouse is fixed at 1, and item.Existencias is passed with true as the third argument.
        /// </summary>
        public void AjustarInventario(MovimientoInventario movimientoInventario, Item item, string accion)
        {
            BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();

            using (TransactionScope ts = new TransactionScope())
            {

                RegistrarMovimientoInventario(movimientoInventario, accion);

                BodegaInventario bodInv = new BodegaInventario();
                bodInv.IdItem = item.IdItem;
                bodInv.IdBodega = 1;
                ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                if (parametro != null && parametro.Valor == "1")
                {
                    using (TransactionScope sinTransaccion = new TransactionScope(TransactionScopeOption.Suppress))
                    {
                        bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(bodInv, (decimal)item.Existencias, true);

                        sinTransaccion.Complete();
                    }
                }
                else {
                    bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(bodInv, (decimal)item.Existencias, true);
                }


                ts.Complete();
            }

        }

        #endregion Métodos Especiales



    }
}
