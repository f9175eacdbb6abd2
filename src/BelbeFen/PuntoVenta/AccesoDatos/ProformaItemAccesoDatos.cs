using System.Collections.Generic;
using System.Data;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class ProformaItemAccesoDatos : AccesoDatosBase<ProformaItem>
    {
        public int EliminarPorIdProforma(int idProforma)
        {
            Sql.Ejecutar("delete from proformaitemreceta where idproformapadre = @p0", idProforma);
            return Sql.Ejecutar("delete from proformaitem where idproforma = @p0", idProforma);
        }

        /// <summary>Las líneas que cumplen el filtro cuyo estado no está en notInEstado (códigos separados por comas), cada una con su Item.</summary>
        public List<ProformaItem> Consultar(ProformaItem proformaItem, string notInEstado)
        {
            var excluidos = (notInEstado ?? "").Split(',').Select(x => x.Trim(' ', '\'')).Where(x => x != "").ToList();
            return ConItem(Consultar(proformaItem).Where(x => x.Estado == null || !excluidos.Contains(x.Estado)).ToList());
        }

        /// <summary>Líneas de comanda: en estado "estado" o "estado2" (los que no sean null), por pendiente de imprimir, proforma e impresora.</summary>
        public List<ProformaItem> ObtenerListaComandas(string estado, string estado2, bool? pendienteImprimir, int? idProforma, string nombreImpresora)
        {
            return ConItem(Sql.Lista<ProformaItem>("select * from proformaitem where ((@p0::varchar is null and @p1::varchar is null) or estado = @p0 or estado = @p1)"
                + " and (@p2::boolean is null or coalesce(pendienteimprimir, false) = @p2) and (@p3::integer is null or idproforma = @p3)"
                + " and (coalesce(@p4, '') = '' or nombreimpresora = @p4) order by idproforma, idproformaitem",
                estado, estado2, pendienteImprimir, idProforma, nombreImpresora));
        }

        /// <summary>Las líneas de la proforma dada (de todas si es null), con el nombre del artículo.</summary>
        public DataSet ProformaItem(int? idProforma)
        {
            return Sql.DataSet("select i.*, a.nombre, a.codigo from proformaitem i left join item a on a.iditem = i.iditem"
                + " where @p0::integer is null or i.idproforma = @p0 order by i.idproforma, i.idproformaitem", idProforma);
        }

        static List<ProformaItem> ConItem(List<ProformaItem> lista)
        {
            var items = new ItemAccesoDatos();
            lista.ForEach(x => x.Item = (x.IdItem == null ? null : items.Obtener(new Item { IdItem = x.IdItem })) ?? new Item());
            return lista;
        }
    }
}
