/*
 * Reads inventory movement lines and builds inventory reports as raw SQL run through the inherited
 * Sql helper. The general report and the per-register report share the static Reporte builder. It
 * assembles the sold quantity, movement sum and stock per item from SQL fragments, so the @p
 * placeholders in each fragment must match the order of the values its caller passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class MovimientoInventarioItemAccesoDatos : AccesoDatosBase<MovimientoInventarioItem>
    {
        const string Periodo = "cast(m.fecharegistro as date) between cast(@p0 as date) and cast(@p1 as date)";

        /// <summary>Las líneas que cumplen el filtro, cada una con su Item.</summary>
        public List<MovimientoInventarioItem> ConsultarConDetalle(MovimientoInventarioItem movimientoInventarioItem)
        {
            var lista = Consultar(movimientoInventarioItem);
            var items = new ItemAccesoDatos();
            // Item is whatever Obtener returns, with no fallback to an empty Item.
            lista.ForEach(x => x.Item = items.Obtener(new Item { IdItem = x.IdItem }));
            return lista;
        }

        /// <summary>Movimientos del ítem en el periodo (por día); con receta, también los de sus componentes.</summary>
        public DataSet ReporteMovimientoInventarioItem(DateTime fechaInicio, DateTime fechaFinal, int idItem, bool mostrarItemConReceta)
        {
            // When mostrarItemConReceta is set, the filter widens to the item's itemreceta
            // children, reusing @p2. The closing parenthesis sits outside the conditional, so both
            // forms of the SQL stay balanced.
            return Sql.DataSet("select m.idmovimientoinventario, m.fecharegistro, m.tipomovimiento, m.idproveedor, m.idcaja, mi.iditem, i.codigo, i.nombre, mi.idbodega, mi.cantidad"
                + " from movimientoinventarioitem mi join movimientoinventario m on m.idmovimientoinventario = mi.idmovimientoinventario"
                + " left join item i on i.iditem = mi.iditem where " + Periodo + " and (mi.iditem = @p2"
                + (mostrarItemConReceta ? " or mi.iditem in (select r.iditemhijo from itemreceta r where r.iditem = @p2)" : "")
                + ") order by m.fecharegistro, m.idmovimientoinventario, mi.idmovimientoinventarioitem", fechaInicio, fechaFinal, idItem);
        }

        /// <summary>La suma de los movimientos del ítem hasta la fecha (inclusive).</summary>
        public decimal ObtenerCantidadInventarioSegunFecha(DateTime fecha, int idItem)
        {
            // Placeholders are bound out of textual order: @p0 is the date and @p1 the item. With
            // no matching rows, coalesce returns 0 rather than null.
            return Convert.ToDecimal(Sql.Escalar("select coalesce(sum(mi.cantidad), 0) from movimientoinventarioitem mi"
                + " join movimientoinventario m on m.idmovimientoinventario = mi.idmovimientoinventario"
                + " where mi.iditem = @p1 and cast(m.fecharegistro as date) <= cast(@p0 as date)", fecha, idItem));
        }

        public DataSet ReporteMovimientoInventarioGeneral(DateTime fechaInicio, DateTime fechaFinal, bool mostrarItemsConReceta, bool tomarEnCuentaMoviemientoInventario, bool? soloMostrarItemActivos)
        {
            return Reporte("cast(f.fecharegistro as date) between cast(@p0 as date) and cast(@p1 as date)", Periodo,
                mostrarItemsConReceta, tomarEnCuentaMoviemientoInventario, soloMostrarItemActivos, fechaInicio, fechaFinal);
        }

        public DataSet ReporteMovimientoInventarioPorCaja(int idCaja, bool mostrarItemsConReceta, bool tomarEnCuentaMoviemientoInventario, bool? soloMostrarItemActivos)
        {
            return Reporte("f.idfactura in (select md.idfactura from movimientodinero md where md.idcaja = @p0)", "m.idcaja = @p0", mostrarItemsConReceta, tomarEnCuentaMoviemientoInventario, soloMostrarItemActivos, idCaja);
        }

        /// <summary>
        /// Por ítem: lo vendido en las facturas no anuladas del filtro (con receta: también lo que consumen de él los ítems
        /// vendidos que lo llevan en su receta), los movimientos de inventario del filtro si se toman en cuenta, y las existencias.
        /// </summary>
        static DataSet Reporte(string filtroFactura, string filtroMovimiento, bool conReceta, bool conMovimientos, bool? soloActivos, params object[] valores)
        {
            // In this template, {0} takes an optional extra join and {1} the column matched to the
            // outer item. A null estado is coalesced to '' and so is not treated as '03'.
            var vendido = "(select coalesce(sum(fi.cantidad), 0) from facturaitem fi join factura f on f.idfactura = fi.idfactura{0}"
                + " where coalesce(f.estado, '') <> '03' and " + filtroFactura + " and {1} = i.iditem)";
            // Worked example: item 7 sells 2 units directly, and a recipe item that lists 7 as a
            // child sells 3 units; cantidadvendida is 2 + 3 = 5. The recipe term sums the parent
            // line's fi.cantidad as it is, with no recipe factor.
            vendido = string.Format(vendido, "", "fi.iditem")
                + (conReceta ? " + " + string.Format(vendido, " join itemreceta r on r.iditem = fi.iditem", "r.iditemhijo") : "");
            var movido = conMovimientos ? "(select coalesce(sum(mi.cantidad), 0) from movimientoinventarioitem mi join movimientoinventario m"
                + " on m.idmovimientoinventario = mi.idmovimientoinventario where mi.iditem = i.iditem and " + filtroMovimiento + ")" : "0";
            // Drops items with neither sales nor movements. A null soloActivos behaves like false,
            // and under the filter a null i.estado counts as inactive.
            var sql = "select * from (select i.iditem, i.codigo, i.nombre, (" + vendido + ") as cantidadvendida, " + movido + " as cantidadmovimientos,"
                + " " + ItemAccesoDatos.Existencias + " as existencias from item i"
                + (soloActivos == true ? " where coalesce(i.estado, false)" : "") + ") t where t.cantidadvendida <> 0 or t.cantidadmovimientos <> 0 order by t.nombre";
            return Sql.DataSet(sql, valores);
        }
    }
}
