/*
 * Loads invoice lines through the inherited Consultar, then attaches each line's Item with one
 * Obtener call per line. A null IdItem or a null result gives an empty Item, so Item is never
 * null.
 */
using System.Collections.Generic;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class FacturaItemAccesoDatos : AccesoDatosBase<FacturaItem>
    {
        /// <summary>Las líneas que cumplen el filtro, cada una con su Item.</summary>
        public List<FacturaItem> ConsultarConDetalle(FacturaItem facturaItem)
        {
            var lista = Consultar(facturaItem);
            var items = new ItemAccesoDatos();
            lista.ForEach(x => x.Item = (x.IdItem == null ? null : items.Obtener(new Item { IdItem = x.IdItem })) ?? new Item());
            return lista;
        }
    }
}
