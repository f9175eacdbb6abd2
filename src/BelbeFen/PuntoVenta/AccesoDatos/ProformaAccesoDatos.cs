using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class ProformaAccesoDatos : AccesoDatosBase<Proforma>
    {
        /// <summary>Borra la proforma con sus líneas y las recetas de ellas (su IdProforma se vuelve a dar a la siguiente).</summary>
        public new int Eliminar(Proforma proforma)
        {
            new ProformaItemAccesoDatos().EliminarPorIdProforma(proforma.IdProforma.Value);
            return base.Eliminar(proforma);
        }

        /// <summary>La proforma con sus líneas (cada una con su Item); null si no existe.</summary>
        public Proforma ObtenerDetalle(int idProforma)
        {
            return ConDetalle(Obtener(new Proforma { IdProforma = idProforma }));
        }

        /// <summary>La última proforma de la mesa en el estado dado (cualquier estado si es null), con sus líneas.</summary>
        public Proforma ConsultarPorMesa(int idMesa, string estado)
        {
            return ConDetalle(Sql.Primero<Proforma>("select * from proforma where idmesa = @p0 and (@p1::varchar is null or estado = @p1)"
                + " order by idproforma desc limit 1", idMesa, estado));
        }

        /// <summary>Las proformas de las mesas del tipo dado (de la mesa idMesa si no es 0), en el estado dado, con sus líneas.</summary>
        public List<Proforma> ConsultarPorTipoMesa(string tipoMesa, string estado, int idMesa)
        {
            var lista = Sql.Lista<Proforma>("select p.* from proforma p join mesa m on m.idmesa = p.idmesa where m.tipomesa = @p0"
                + " and (@p1::varchar is null or p.estado = @p1) and (@p2 = 0 or p.idmesa = @p2) order by p.idproforma", tipoMesa, estado, idMesa);
            lista.ForEach(x => ConDetalle(x));
            return lista;
        }

        /// <summary>
        /// Proformas cuyo estado está en la lista "estados" (códigos separados por comas), por número y parte del nombre,
        /// las más recientes primero, a lo sumo "top". soloMostrarSoloFacturadas: true = todas sus líneas vigentes pagadas ("02"),
        /// false = alguna línea vigente sin pagar, null = sin filtro.
        /// </summary>
        public List<Proforma> ObtenerPorEstado(string estados, string numero, string aNombreDe, string top, bool? soloMostrarSoloFacturadas)
        {
            int limite;
            var codigos = (estados ?? "").Split(',').Select(x => x.Trim(' ', '\'')).Where(x => x != "").ToArray();
            return Sql.Lista<Proforma>("select * from proforma p where (@p0 = 0 or p.estado = any(@p1)) and (@p2 = '' or cast(p.numero as varchar) = @p2)"
                + " and (@p3 = '' or p.anombre ilike '%' || @p3 || '%')"
                + " and (@p4::boolean is null or @p4 = (exists (select 1 from proformaitem i where i.idproforma = p.idproforma and coalesce(i.estado, '') <> '05')"
                + " and not exists (select 1 from proformaitem i where i.idproforma = p.idproforma and coalesce(i.estado, '') not in ('02', '05'))))"
                + " order by p.idproforma desc" + (int.TryParse(top, out limite) ? " limit " + limite : ""),
                codigos.Length, codigos, (numero ?? "").Trim(), (aNombreDe ?? "").Trim(), soloMostrarSoloFacturadas);
        }

        /// <summary>Encabezado y líneas de la proforma dada (de todas si es null), con el nombre del artículo.</summary>
        public DataSet ReporteProforma(int? idProforma)
        {
            return Sql.DataSet("select p.idproforma, p.numero, p.idmesa, p.fecharegsitro, p.anombre, p.estado, p.observaciones, p.subtotal as subtotalproforma,"
                + " p.descuentomonto as descuentoproforma, p.totalimpuestos as impuestosproforma, p.montoservicio, p.total as totalproforma,"
                + " i.idproformaitem, i.numerolinea, i.iditem, coalesce(a.nombre, i.comentario) as nombre, i.cantidad, i.preciosinimpuesto, i.precioconimpuesto,"
                + " i.descuentomonto, i.impuestoporcentaje, i.subtotal, i.totalimpuestos, i.total, i.estado as estadolinea"
                + " from proforma p left join proformaitem i on i.idproforma = p.idproforma left join item a on a.iditem = i.iditem"
                + " where @p0::integer is null or p.idproforma = @p0 order by p.idproforma, i.idproformaitem", idProforma);
        }

        /// <summary>Proformas no anuladas con líneas pendientes de imprimir, en listaItemsAImprimir.</summary>
        public List<Proforma> ObtenerPendienteImprimir()
        {
            var lista = Sql.Lista<Proforma>("select * from proforma p where coalesce(p.estado, '') <> '06' and exists (select 1 from proformaitem i"
                + " where i.idproforma = p.idproforma and i.pendienteimprimir and coalesce(i.estado, '') <> '05') order by p.idproforma");
            foreach (var proforma in lista)
            {
                ConDetalle(proforma);
                proforma.listaItemsAImprimir = proforma.ListadoProformaItem.Where(x => x.PendienteImprimir == true && x.Estado != "05").ToList();
            }
            return lista;
        }

        Proforma ConDetalle(Proforma proforma)
        {
            if (proforma != null)
                proforma.ListadoProformaItem = new ProformaItemAccesoDatos().Consultar(new ProformaItem { IdProforma = proforma.IdProforma }, null);
            return proforma;
        }
    }
}
