/*
 * Forwards inventory-movement line operations to MovimientoInventarioItemAccesoDatos, creating a
 * new data-access object in each method and returning its result unchanged.
 * RegistrarMovimientoInventarioItem is the one method with its own logic. Inside a
 * TransactionScope it assigns the line an id, inserts it, and then passes the line's warehouse,
 * item and quantity to BodegaInventarioLogicaNegocio.RegistrarBodegaInventario.
 * MovimientoInventarioLogicaNegocio calls it for each line from inside its own scope, so these
 * writes join that outer transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;
using System.Transactions;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class MovimientoInventarioItemLogicaNegocio
    {
        #region Métodos CRUD

        /// <summary>
        /// No state is kept between calls, so an instance can be created and discarded freely.
        /// </summary>
        public bool Existe(MovimientoInventarioItem movimientoInventarioItem) 
        {
            return new MovimientoInventarioItemAccesoDatos().Existe(movimientoInventarioItem);
        }

        public int Insertar(MovimientoInventarioItem movimientoInventarioItem)
        {
            return new MovimientoInventarioItemAccesoDatos().Insertar(movimientoInventarioItem);
        }

        public int Modificar(MovimientoInventarioItem movimientoInventarioItem)
        {
            return new MovimientoInventarioItemAccesoDatos().Modificar(movimientoInventarioItem);
        }

        public int Eliminar(MovimientoInventarioItem movimientoInventarioItem)
        {
            return new MovimientoInventarioItemAccesoDatos().Eliminar(movimientoInventarioItem);
        }

        public MovimientoInventarioItem Obtener(MovimientoInventarioItem movimientoInventarioItem) 
        {
            return new MovimientoInventarioItemAccesoDatos().Obtener(movimientoInventarioItem);
        }

        public List<MovimientoInventarioItem> ObtenerTodos()
        {
            return new MovimientoInventarioItemAccesoDatos().ObtenerTodos();
        }

        public List<MovimientoInventarioItem> Consultar(MovimientoInventarioItem movimientoInventarioItem)
        {
            return new MovimientoInventarioItemAccesoDatos().Consultar(movimientoInventarioItem);
        }

        public List<MovimientoInventarioItem> ConsultarConDetalle(MovimientoInventarioItem movimientoInventarioItem)
        {
            return new MovimientoInventarioItemAccesoDatos().ConsultarConDetalle(movimientoInventarioItem);
        }

        #endregion Métodos CRUD

        #region Métodos Especiales

        /// <summary>
        /// Only accion "01" does any work; any other value completes an empty scope and leaves the
        /// line untouched. The caller must set IdBodega, IdItem and Cantidad. Cantidad is passed as
        /// it is, so a negative quantity reaches the warehouse call negative.
        /// </summary>
        public void RegistrarMovimientoInventarioItem(MovimientoInventarioItem movimientoInventarioItem, string accion)
        {
            MovimientoInventarioItemAccesoDatos movimientoInventarioItemAccesoDatos = new MovimientoInventarioItemAccesoDatos();
            BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();

            // With default options this scope joins a transaction already open in the caller, so
            // an exception here also rolls back the caller's work.
            using (TransactionScope ts = new TransactionScope())
            {
                if (accion == "01")
                {
                    UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();

                    // The id comes from ObtenerValorMaximo over the whole table (condition "1 =
                    // 1") and overwrites any id the caller set.
                    movimientoInventarioItem.IdMovimientoInventarioItem = utilidadesLogicaNegocios.ObtenerValorMaximo("movimientoInventarioItem", "IdMovimientoInventarioItem", "1 = 1");

                    movimientoInventarioItemAccesoDatos.Insertar(movimientoInventarioItem);

                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36});
                    // When parameter 36 holds "1", the warehouse update runs under Suppress,
                    // outside the ambient transaction, so it stays even if the line insert later
                    // rolls back. Otherwise the update and the insert commit or roll back
                    // together.
                    if (parametro != null && parametro.Valor == "1")
                    {
                        using (TransactionScope sinTransaccion = new TransactionScope(TransactionScopeOption.Suppress))
                        {
                            bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario() { IdBodega = movimientoInventarioItem.IdBodega, IdItem = movimientoInventarioItem.IdItem }, (decimal)movimientoInventarioItem.Cantidad, false);
                            sinTransaccion.Complete();
                        }
                    }
                    else {
                        // Here the third argument is false, while AjustarInventario passes true
                        // for its own warehouse update.
                        bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario() { IdBodega = movimientoInventarioItem.IdBodega, IdItem = movimientoInventarioItem.IdItem }, (decimal)movimientoInventarioItem.Cantidad, false);
                    }
                    
                }

                // If this call is not reached, disposing the scope rolls back the insert and any
                // warehouse update that was not suppressed.
                ts.Complete();
            }
        }

        public DataSet ReporteMovimientoInventarioItem(DateTime fechaInicio, DateTime fechaFinal, int idItem, bool mostrarItemConReceta)
        {
            return new MovimientoInventarioItemAccesoDatos().ReporteMovimientoInventarioItem(fechaInicio, fechaFinal, idItem, mostrarItemConReceta);
        }

        public decimal ObtenerCantidadInventarioSegunFecha(DateTime fecha, int idItem) {
            return new MovimientoInventarioItemAccesoDatos().ObtenerCantidadInventarioSegunFecha(fecha, idItem);                    
        }

        /// <summary>
        /// Metodo para el reporte general de movimientos
        /// </summary>        
        public DataSet ReporteMovimientoInventarioGeneral(DateTime fechaInicio, DateTime fechaFinal, bool mostrarItemsConReceta, bool tomarEnCuentaMoviemientoInventario, bool? soloMostrarItemActivos)
        {
            return new MovimientoInventarioItemAccesoDatos().ReporteMovimientoInventarioGeneral(fechaInicio, fechaFinal, mostrarItemsConReceta, tomarEnCuentaMoviemientoInventario, soloMostrarItemActivos);
        }

        /// <summary>
        /// Metodo para el reporte de movimientos pero buscandolos por caja, con esto se reporta la venta de los items que tienen receta
        /// </summary>        
        public DataSet ReporteMovimientoInventarioPorCaja(int idCaja, bool mostrarItemsConReceta, bool tomarEnCuentaMoviemientoInventario, bool? soloMostrarItemActivos)
        {
            return new MovimientoInventarioItemAccesoDatos().ReporteMovimientoInventarioPorCaja(idCaja, mostrarItemsConReceta, tomarEnCuentaMoviemientoInventario, soloMostrarItemActivos);            
        }

        #endregion Métodos Especiales


    }
}
