using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class ItemAccesoDatos : AccesoDatosBase<Item>
    {
        /// <summary>
        /// Sums stock across every warehouse and gives 0 when the item has no inventory rows. It
        /// expects the item table to be aliased as i.
        /// </summary>
        internal const string Existencias = "coalesce((select sum(b.existencias) from bodegainventario b where b.iditem = i.iditem), 0)";

        public int ObtenerValorMaximo()
        {
            return new UtilidadesAccesoDatos().ObtenerValorMaximo("item", "iditem", "1 = 1");
        }

        public int ActualizarCABYS(Item item)
        {
            return Sql.Ejecutar("update item set cabys = @p0 where iditem = @p1", item.Cabys, item.IdItem);
        }

        /// <summary>Quita el código del proveedor a los otros ítems del mismo proveedor que lo tienen.</summary>
        public int LimpiarCodigoProveedor(Item item)
        {
            // The item's own row is excluded by id, so only the other items lose the code. A null
            // CodigoProveedor matches no row, because "= null" is never true in SQL.
            return Sql.Ejecutar("update item set codigoproveedor = null where codigoproveedor = @p0 and idproveedor = @p1 and iditem <> @p2",
                item.CodigoProveedor, item.IdProveedor, item.IdItem);
        }

        /// <summary>Guarda los datos que trae una compra: costo, precios, utilidad, proveedor y su código.</summary>
        public int ActualizarDatos(Item item)
        {
            return Sql.Ejecutar("update item set costo = @p0, utilidad = @p1, preciosinimpuesto = @p2, precioconimpuesto = @p3, idproveedor = @p4, codigoproveedor = @p5 where iditem = @p6",
                item.Costo, item.Utilidad, item.PrecioSinImpuesto, item.PrecioConImpuesto, item.IdProveedor, item.CodigoProveedor, item.IdItem);
        }

        /// <summary>
        /// Busca por los campos llenos de item (Codigo igual o contenido, Nombre al inicio o en cualquier parte,
        /// sin distinguir mayúsculas si buscarEnMinusculas), hasta top filas, con sus Existencias.
        /// </summary>
        public List<Item> ConsultarConDetalle(Item item, string top, bool usarLikeEnCodigo, bool buscarEnTodaElNombre, bool buscarEnMinusculas)
        {
            var condiciones = new List<string>();
            var valores = new List<object>();
            // Adds a condition only for a non-null value. Each "@p" is renumbered to the current
            // count, so the first condition added uses @p0 and conditions stay aligned with
            // valores.
            Action<string, object> filtro = (condicion, valor) =>
            {
                if (valor == null) return;
                condiciones.Add(condicion.Replace("@p", "@p" + valores.Count));
                valores.Add(valor);
            };
            // With buscarEnMinusculas, both the column and the parameter are wrapped in lower(),
            // so the match ignores case.
            Func<string, string> texto = c => buscarEnMinusculas ? "lower(" + c + ")" : c;
            filtro("i.iditem = @p", item.IdItem);
            // Empty strings are skipped here because filtro only rejects null.
            if (!string.IsNullOrEmpty(item.Codigo))
                filtro(texto("i.codigo") + (usarLikeEnCodigo ? " like " : " = ") + texto("@p"), usarLikeEnCodigo ? "%" + item.Codigo + "%" : item.Codigo);
            // Nombre always gets a trailing %, so "caf" matches names that start with it. With
            // buscarEnTodaElNombre it becomes "%caf%".
            if (!string.IsNullOrEmpty(item.Nombre))
                filtro(texto("i.nombre") + " like " + texto("@p"), (buscarEnTodaElNombre ? "%" : "") + item.Nombre + "%");
            if (!string.IsNullOrEmpty(item.CodigoBarras)) filtro("i.codigobarras = @p", item.CodigoBarras);
            filtro("i.categoriamenu = @p", item.CategoriaMenu);
            filtro("i.idproveedor = @p", item.IdProveedor);
            filtro("i.mostrarenmenu = @p", item.MostrarEnMenu);
            filtro("i.estado = @p", item.Estado);
            int limite;
            // A top that is not a positive integer (null, "", "0", "abc") means no limit. i.iditem
            // breaks ties between equal names.
            var sql = "select i.*, " + Existencias + " as existencias from item i"
                + (condiciones.Count > 0 ? " where " + string.Join(" and ", condiciones) : "") + " order by i.nombre, i.iditem"
                + (int.TryParse(top, out limite) && limite > 0 ? " limit " + limite : "");
            return Sql.Lista<Item>(sql, valores.ToArray());
        }

        public List<Item> ObtenerItems(bool? mostraEnMenu, bool? estado)
        {
            // Filters only by menu and status, with no row limit.
            return ConsultarConDetalle(new Item { MostrarEnMenu = mostraEnMenu, Estado = estado }, null, false, false, false);
        }

        /// <summary>Existencias de los ítems en la bodega; idsItems "1,2,3" o vacío para todos.</summary>
        public DataSet ReporteInventarioBodega(string idsItems, int idBodega, bool? estadoItems, int? idProveedor)
        {
            var sql = "select i.iditem, i.codigo, i.codigobarras, i.nombre, i.costo, i.preciosinimpuesto, i.precioconimpuesto, i.existenciaminima,"
                + " coalesce(b.existencias, 0) as existencias, coalesce(b.existencias, 0) * coalesce(i.costo, 0) as totalcosto"
                + " from item i left join bodegainventario b on b.iditem = i.iditem and b.idbodega = @p0 where 1 = 1";
            // idBodega takes @p0, so Filtros numbers its parameters from @p1 onward using
            // valores.Count.
            var valores = new List<object> { idBodega };
            return Sql.DataSet(sql + Filtros(idsItems, estadoItems, idProveedor, valores) + " order by i.nombre", valores.ToArray());
        }

        /// <summary>Ítems por proveedor con sus existencias y mínimo.</summary>
        public DataSet ProveedorItem(string idsItems, int? idProveedor, bool soloExistenciasMenoresALaMinima, bool soloItemsActivos)
        {
            var sql = "select i.iditem, i.codigo, i.nombre, i.idproveedor, p.nombre as proveedor, i.codigoproveedor, i.costo, i.existenciaminima, "
                + Existencias + " as existencias from item i left join proveedor p on p.idproveedor = i.idproveedor where 1 = 1";
            var valores = new List<object>();
            // When soloItemsActivos is false, no status filter applies, so inactive items are
            // listed too.
            sql += Filtros(idsItems, soloItemsActivos ? true : null, idProveedor, valores);
            // The stock subquery is repeated in the filter. Missing inventory and a null minimum
            // both count as 0.
            if (soloExistenciasMenoresALaMinima) sql += " and " + Existencias + " < coalesce(i.existenciaminima, 0)";
            return Sql.DataSet(sql + " order by p.nombre, i.nombre", valores.ToArray());
        }

        /// <summary>Listado general de ítems; cabys true = con código CABYS, false = sin él.</summary>
        public DataSet ItemGeneral(bool? estado, bool? cabys, string categoria, int? idProveedor)
        {
            var sql = "select i.iditem, i.codigo, i.codigobarras, i.nombre, i.cabys, i.categoriamenu, i.impuestoporcentaje, i.costo, i.utilidad,"
                + " i.preciosinimpuesto, i.precioconimpuesto, i.estado, p.nombre as proveedor, " + Existencias + " as existencias"
                + " from item i left join proveedor p on p.idproveedor = i.idproveedor where 1 = 1";
            var valores = new List<object>();
            sql += Filtros(null, estado, idProveedor, valores);
            // Null and empty cabys both count as having no code.
            if (cabys != null) sql += cabys.Value ? " and coalesce(i.cabys, '') <> ''" : " and coalesce(i.cabys, '') = ''";
            if (!string.IsNullOrEmpty(categoria))
            {
                sql += " and i.categoriamenu = @p" + valores.Count;
                valores.Add(categoria);
            }
            return Sql.DataSet(sql + " order by i.nombre", valores.ToArray());
        }

        /// <summary>
        /// Appends the shared filters and adds their values to valores. Parameter numbers come from
        /// valores.Count, so valores must already hold every earlier parameter. For example, "3,
        /// 7,,9" gives {3,7,9}, while a non-numeric entry throws FormatException.
        /// </summary>
        static string Filtros(string idsItems, bool? estado, int? idProveedor, List<object> valores)
        {
            var sql = "";
            var ids = (idsItems ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x.Trim())).ToArray();
            if (ids.Length > 0)
            {
                sql += " and i.iditem = any(@p" + valores.Count + ")";
                // The whole int array is passed as one parameter for "= any()".
                valores.Add(ids);
            }
            if (estado != null)
            {
                // Items with a null estado are treated as false.
                sql += " and coalesce(i.estado, false) = @p" + valores.Count;
                valores.Add(estado.Value);
            }
            if (idProveedor != null)
            {
                sql += " and i.idproveedor = @p" + valores.Count;
                valores.Add(idProveedor.Value);
            }
            return sql;
        }
    }
}
