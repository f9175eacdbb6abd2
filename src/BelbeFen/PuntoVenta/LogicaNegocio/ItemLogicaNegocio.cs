/*
 * Business rules for items, sitting between callers and ItemAccesoDatos. Most methods create a new
 * ItemAccesoDatos and pass the call straight through, so no state is shared between calls.
 * RegistrarItem coordinates writing the item, its recipe and client-branch lists, and its stock.
 * The price methods only do arithmetic on cost, profit percentage and tax percentage, and they
 * change and return the Item they are given. CalcularUtilidad(Item) reverses
 * CalcularPrecioConImpuesto.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Collections.Generic;
using System.Data;
using LogicaNegocios.Restaurante;
using LogicaNegocios.Ventas;
using Entidades.Restaurante;
using Entidades.Ventas;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ItemLogicaNegocio
    {
        public bool Existe(Item item)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.Existe(item);
        }

        public int Insertar(Item item)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.Insertar(item);
        }

        public int Modificar(Item item)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.Modificar(item);
        }

        public int ActualizarCABYS(Item item)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.ActualizarCABYS(item);
        }

        public int Eliminar(Item item)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.Eliminar(item);
        }

        public Item Obtener(Item item)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.Obtener(item);
        }

        public List<Item> ObtenerTodos()
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.ObtenerTodos();
        }

        public List<Item> Consultar(Item item)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.Consultar(item);
        }

        /// <summary>
        /// Reads parameter 57 on every call. Only the exact value "1" turns on lowercase searching;
        /// a missing parameter or any other value leaves it off.
        /// </summary>
        public List<Item> ConsultarConDetalle(Item item, string top, bool usarLikeEnCodigo, bool buscarEnTodaElNombre)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
            Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 57 });
            bool buscarEnMinusculas = false;
            if (parametro != null && parametro.Valor == "1")
            {
                buscarEnMinusculas = true;
            }
            return dato.ConsultarConDetalle(item, top, usarLikeEnCodigo, buscarEnTodaElNombre, buscarEnMinusculas );
        }

        /// <summary>
        /// accion "01" inserts, "02" modifies and "03" deletes. Any other code writes nothing to
        /// the item but still reaches the stock step below.
        /// </summary>
        public void RegistrarItem(Item item, string accion, bool actulizarExistencias, decimal cantidad)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            if (accion == "01" || accion == "02") //Registrar
            {
                if (accion == "01") //Insertar
                {
                    // The id comes from ObtenerValorMaximo before the insert, and the return value
                    // of Insertar is ignored. So item.IdItem already holds the new id when the
                    // child lists below are stamped with it.
                    item.IdItem = dato.ObtenerValorMaximo();
                    dato.Insertar(item);
                }
                else //Modificar
                {
                    dato.Modificar(item);
                }

                if (item.ListaItemRecetas != null && item.ListaItemRecetas.Count > 0)
                {
                    ItemRecetaLogicaNegocios items = new ItemRecetaLogicaNegocios();
                    // Each child row is given the parent's IdItem before registering. For an
                    // insert this is the only place the children learn the newly assigned id.
                    item.ListaItemRecetas.ForEach(x => { x.IdItem = item.IdItem; });
                    items.Registrar(item.ListaItemRecetas);
                }

                if (item.ListaClienteSucursalItem != null && item.ListaClienteSucursalItem.Count > 0)
                {
                    ClienteSucursalItemLogicaNegocios items = new ClienteSucursalItemLogicaNegocios();
                    item.ListaClienteSucursalItem.ForEach(x => { x.IdItem = item.IdItem; });
                    items.Registrar(item.ListaClienteSucursalItem);
                }

                
            }
            else if(accion == "03") //Eliminar
            {
                dato.Eliminar(item);
            }

            // Stock is always written to warehouse 1 with the given quantity. Deletes are skipped,
            // but unrecognised accion codes are not.
            if (actulizarExistencias && accion != "03")
            {
                BodegaInventarioLogicaNegocio logica = new BodegaInventarioLogicaNegocio();
                BodegaInventario bodegaInventario = new BodegaInventario();
                bodegaInventario.IdItem = item.IdItem;
                bodegaInventario.IdBodega = 1; 
                logica.RegistrarBodegaInventario(bodegaInventario, cantidad, true);
            }
        }

        /// <summary>
        /// Price without tax is cost plus profit, for example cost 1000 with profit 25 gives 1000 +
        /// 250 = 1250. A null profit counts as 0 and copies Costo as it is, even when Costo is
        /// null.
        /// </summary>
        public Item CalcularPrecioSinImpuesto(Item item)
        {
            decimal utilidad = item.Utilidad == null ? 0 : (decimal)item.Utilidad;
            if(utilidad == 0)
            {
                item.PrecioSinImpuesto = item.Costo;
            }
            else
            {
                item.PrecioSinImpuesto = item.Costo + (item.Costo * (utilidad/100));
            }
            return item;
        }


        /// <summary>
        /// Profit is added on top of the current PrecioSinImpuesto, which falls back to Costo only
        /// when null. Example: Costo 1000, profit 25, tax 13, PrecioSinImpuesto null gives 1250,
        /// then 1250 + 162.5 = 1412.5. If PrecioSinImpuesto already holds a marked-up price, the
        /// profit is applied to it again.
        /// </summary>
        public Item CalcularPrecioConImpuesto(Item item)
        {
            if (item == null)
            {
                item = new Item();
            }
            decimal utilidad = item.Utilidad == null ? 0 : (decimal)item.Utilidad;
            decimal impuesto = item.ImpuestoPorcentaje == null ? 0 : (decimal)item.ImpuestoPorcentaje;

            // With no profit and no tax, the price with tax is just the cost and PrecioSinImpuesto
            // is left untouched.
            if (utilidad == 0 && impuesto == 0)
            {
                item.PrecioConImpuesto = item.Costo;
                return item;
            }

            if (item.PrecioSinImpuesto == null)
            {
                item.PrecioSinImpuesto = item.Costo;
            }

            // Still null here only when Costo was also null, so the arithmetic starts from 0.
            item.PrecioSinImpuesto = item.PrecioSinImpuesto ?? 0;

            decimal montoImpuesto = (decimal)item.PrecioSinImpuesto * (utilidad / 100);
            item.PrecioSinImpuesto = (decimal)item.PrecioSinImpuesto + montoImpuesto;
            decimal montoImpuesto2 = (decimal)item.PrecioSinImpuesto * (impuesto / 100);
            item.PrecioConImpuesto = (decimal)item.PrecioSinImpuesto + montoImpuesto2;


            return item;
        }

        /// <summary>
        /// Works back from the price with tax. Example: 1412.50 with 13% tax gives 1412.50 / 1.13 =
        /// 1250.00, and with cost 1000 the profit is 250 × 100 / 1000 = 25.00. Both results are
        /// rounded to 2 decimals.
        /// </summary>
        public Item CalcularUtilidad(Item item)
        {
            if (item == null)
            {
                item = new Item();
            }

            decimal costo = item.Costo == null ? 0 : (decimal)item.Costo;
            decimal impuesto = item.ImpuestoPorcentaje == null ? 0 : (decimal)item.ImpuestoPorcentaje ;
            decimal precioConImpuesto = item.PrecioConImpuesto == null ? 0 : (decimal)item.PrecioConImpuesto;
            item.PrecioSinImpuesto = Math.Round(precioConImpuesto / ( 1+ (impuesto / 100)), 2);

            decimal diferencia = (decimal)item.PrecioSinImpuesto - costo;
            // A zero or null cost gives profit 0 instead of dividing by zero.
            if (costo == 0)
            {
                item.Utilidad = 0;
            }
            else
            {
                item.Utilidad = Math.Round(diferencia * 100 / costo, 2);
            }
            return item;
        }

        /// <summary>
        /// Same formula as CalcularPrecioSinImpuesto, but a null item, cost or profit counts as 0,
        /// so the result is never null.
        /// </summary>
        public Item CalcularMonton(Item item)
        {
            if (item == null)
            {
                item = new Item();
            }

            decimal costo = item.Costo == null ? 0 : (decimal)item.Costo;
            decimal utilidad = item.Utilidad == null ? 0 : (decimal)item.Utilidad;
            decimal monto = costo + (costo * utilidad/100);
            item.PrecioSinImpuesto = monto;

            return item;
        }


        /// <summary>
        /// Takes a percentage off the price without tax and then adds tax back on, rounding each
        /// amount to 5 decimals. Example: 1250 with 10% off gives 125 off, so 1125, and 13% tax
        /// gives 1125 + 146.25 = 1271.25. A zero discount leaves the price as it is, and a null or
        /// zero tax makes the price with tax equal the discounted price.
        /// </summary>
        public Item CalcularMontosSegunDescuentoCliente(Item item, decimal porcentajeDecuento)
        {
            int Uno = 1;
            int Cien = 100;
            decimal montoDescuento = porcentajeDecuento == 0 ? 0 : Math.Round((decimal)((item.PrecioSinImpuesto * Uno) * (porcentajeDecuento / Cien)), 5);
            item.PrecioSinImpuesto = item.PrecioSinImpuesto - montoDescuento;
            item.PrecioConImpuesto = item.PrecioSinImpuesto + ((item.ImpuestoPorcentaje ?? 0) == 0 ? 0 : Math.Round((decimal)item.PrecioSinImpuesto * ((decimal)item.ImpuestoPorcentaje / Cien), 5));
            return item;
        }

        /// <summary>
        /// Passes the filters through unchanged and returns the data layer's DataSet. ProveedorItem
        /// and ItemGeneral below follow the same pattern.
        /// </summary>
        public DataSet ReporteInventarioBodega(string idsItems, int idBodega, bool? estadoItems, int? idProveedor)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.ReporteInventarioBodega(idsItems, idBodega, estadoItems, idProveedor);
        }

        /// <summary>
        /// Example: cost 1000 with profit 25 gives 1250. A zero profit returns the cost, and a zero
        /// cost returns 0. The catch block only rethrows.
        /// </summary>
        public decimal ObtenerPrecioSinImpuesto(decimal costo, decimal porcentajeUtilidad)
        {
            try
            {
                if (costo != 0 && porcentajeUtilidad != 0)
                {
                    return costo + (costo * (porcentajeUtilidad / Convert.ToDecimal(100)));
                }
                if (porcentajeUtilidad == 0)
                {
                    return costo;
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Profit as a percentage of cost, for example cost 1000 and price 1250 gives 25. Unlike
        /// the Item overload, the result is not rounded, and it is 0 when either value is 0.
        /// </summary>
        public decimal CalcularUtilidad(decimal costo, decimal precio)
        {
            try
            {
                if (costo != 0 && precio != 0)
                {
                    return ((precio - costo) / costo) * Convert.ToDecimal(100);
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Example: 1250 with 13% tax gives 1250 + 162.5 = 1412.5. A zero tax returns the price
        /// unchanged, and a zero price returns 0.
        /// </summary>
        public decimal CalcularPrecioConImpuesto(decimal precioSinImpuesto, decimal impuesto)
        {
            try
            {
                if (precioSinImpuesto != 0 && impuesto != 0)
                {
                    return precioSinImpuesto + (precioSinImpuesto * impuesto / 100);
                }
                if (impuesto == 0)
                {
                    return precioSinImpuesto;
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }

        public List<Item> ObtenerItems(bool? mostraEnMenu, bool? estado)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.ObtenerItems(mostraEnMenu, estado);
        }

        public DataSet ProveedorItem(string idsItems, int? idProveedor, bool soloExistenciasMenoresALaMinima, bool soloItemsActivos)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.ProveedorItem(idsItems, idProveedor, soloExistenciasMenoresALaMinima, soloItemsActivos);

        }

        public DataSet ItemGeneral(bool? estado, bool? cabys, string categoria, int? idProveedor)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            return dato.ItemGeneral(estado, cabys, categoria, idProveedor);

        }

        /// <summary>
        /// LimpiarCodigoProveedor runs first, and only the result of ActualizarDatos is returned.
        /// </summary>
        public int ActualizarDatos(Item item)
        {
            ItemAccesoDatos dato = new ItemAccesoDatos();
            dato.LimpiarCodigoProveedor(item);
            return dato.ActualizarDatos(item);
        }

    }
}
