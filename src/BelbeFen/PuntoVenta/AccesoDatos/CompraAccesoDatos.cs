/*
 * Lists purchases whose electronic purchase invoice (type 08) exists in the comprobanteelectronico
 * table, filtered by day range and optionally by supplier identification, and attaches each
 * purchase's supplier.
 */
using System;
using System.Collections.Generic;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class CompraAccesoDatos : AccesoDatosBase<Compra>
    {
        /// <summary>
        /// Compras del periodo (por día) que tienen factura electrónica de compra (08) en Hacienda,
        /// cada una con su Proveedor; identificacionProveedor vacío = todos.
        /// </summary>
        public List<Compra> ReporteComprasEnviadasHacienda(DateTime fechaInicio, DateTime fechaFinal, string identificacionProveedor)
        {
            // Casting both sides to date makes the range inclusive of every hour on both end days.
            var sql = "select c.* from compra c where cast(c.fecharegistro as date) between cast(@p0 as date) and cast(@p1 as date)"
                + " and exists (select 1 from comprobanteelectronico ce where ce.tipocomprobante = '08' and ce.idemitio = cast(c.idcompra as varchar))";
            var valores = new List<object> { fechaInicio, fechaFinal };
            // @p2 is added only with its filter, so the text and the value array stay aligned.
            if (!string.IsNullOrEmpty(identificacionProveedor))
            {
                sql += " and c.idproveedor in (select idproveedor from proveedor where identificacion = @p2)";
                valores.Add(identificacionProveedor);
            }
            var lista = Sql.Lista<Compra>(sql + " order by c.fecharegistro, c.idcompra", valores.ToArray());
            var proveedores = new ProveedorAccesoDatos();
            // A purchase whose supplier is not found gets an empty Proveedor, so Proveedor is
            // never null.
            lista.ForEach(x => x.Proveedor = proveedores.Obtener(new Proveedor { IdProveedor = x.IdProveedor }) ?? new Proveedor());
            return lista;
        }
    }
}
