using System;
using System.Collections.Generic;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    /// <summary>Estado: "05" pendiente de enviar, "01" enviado, "02" aceptado, "03" rechazado por Hacienda.</summary>
    public class ComprobanteElectronicoAccesoDatos : AccesoDatosBase<ComprobanteElectronico>
    {
        public List<ComprobanteElectronico> ConsultarPorIds(ComprobanteElectronico comprobanteElectronico)
        {
            return Consultar(comprobanteElectronico);
        }

        /// <summary>Los que cumplen el filtro con fecha en los últimos tres meses.</summary>
        public List<ComprobanteElectronico> ConsultarPorIds3Meses(ComprobanteElectronico comprobanteElectronico)
        {
            var desde = DateTime.Today.AddMonths(-3);
            return Consultar(comprobanteElectronico).Where(x => x.Fecha >= desde).ToList();
        }

        /// <summary>Los que cumplen el filtro, los más recientes primero, a lo sumo "top", con los datos del documento que los originó.</summary>
        public List<ComprobanteElectronico> ConsultarConDetalle(ComprobanteElectronico comprobanteElectronico, string top)
        {
            return ConDetalle(Consultar(comprobanteElectronico).Select(x => x.IdComprobanteElectronico.Value).ToArray(), top);
        }

        public List<ComprobanteElectronico> ConsultarConDetallePorFechas(ComprobanteElectronico comprobanteElectronico, string top, DateTime fechaInicio, DateTime fechaFinal)
        {
            return ConDetalle(Consultar(comprobanteElectronico).Where(x => x.Fecha >= fechaInicio.Date && x.Fecha < fechaFinal.Date.AddDays(1))
                .Select(x => x.IdComprobanteElectronico.Value).ToArray(), top);
        }

        /// <summary>Los mensajes de aceptación (05) y aceptación parcial (06) del periodo en el estado dado (cualquiera si es vacío).</summary>
        public IEnumerable<ComprobanteElectronico> ReporteComprobanteAceptados(DateTime fechaInicio, DateTime fechaFinal, string estadoHacienda)
        {
            return ConDetalle(Sql.Lista<ComprobanteElectronico>("select * from comprobanteelectronico where tipocomprobante in ('05', '06')"
                + " and fecha >= @p0 and fecha < @p1 and (coalesce(@p2, '') = '' or estado = @p2)", fechaInicio.Date, fechaFinal.Date.AddDays(1), estadoHacienda)
                .Select(x => x.IdComprobanteElectronico.Value).ToArray(), null);
        }

        /// <summary>El último comprobante del tipo dado emitido para el documento idEmitio.</summary>
        public ComprobanteElectronico ObtenerPorIdEmitio(string tipoComprobante, string idEmitio)
        {
            return Sql.Primero<ComprobanteElectronico>("select * from comprobanteelectronico where tipocomprobante = @p0 and idemitio = @p1"
                + " order by idcomprobanteelectronico desc limit 1", tipoComprobante, idEmitio);
        }

        public ComprobanteElectronico ObtenerPorId(int idComprobanteElectronico)
        {
            return Obtener(new ComprobanteElectronico { IdComprobanteElectronico = idComprobanteElectronico });
        }

        public int ModificarXML(ComprobanteElectronico comprobanteElectronico)
        {
            return Sql.Ejecutar("update comprobanteelectronico set xml = @p0 where idcomprobanteelectronico = @p1",
                comprobanteElectronico.XML, comprobanteElectronico.IdComprobanteElectronico);
        }

        /// <summary>Los que tienen XML y aún no se han subido a Dropbox.</summary>
        public List<ComprobanteElectronico> ObtenerComprobantesElectronicosParaSubirDropbox()
        {
            return Sql.Lista<ComprobanteElectronico>("select * from comprobanteelectronico where xml is not null and not coalesce(subidodropbox, false)"
                + " order by idcomprobanteelectronico");
        }

        public bool ExisteEnDropbox(int idComprobanteElectronico)
        {
            return Convert.ToBoolean(Sql.Escalar("select coalesce(max(cast(subidodropbox as integer)), 0) from comprobanteelectronico"
                + " where idcomprobanteelectronico = @p0", idComprobanteElectronico));
        }

        /// <summary>Los comprobantes de los ids dados con el proveedor y los montos de su confirmación, o el total de su factura o nota.</summary>
        static List<ComprobanteElectronico> ConDetalle(int[] ids, string top)
        {
            int limite;
            return Sql.Lista<ComprobanteElectronico>("select ce.*, c.identificacionproveedor, c.nombreproveedor, c.codigomoneda,"
                + " c.fechaderegistro as confirmafechaemisiondoc, c.tipoconfirmacioncomprobanteelectronico, c.totalexento as totalexcenta,"
                + " c.totalgravado as totalgravada, c.totaldescuentos as totaldescuento, c.totalimpuesto, c.totalimpuesto1, c.totalimpuesto2,"
                + " c.totalimpuesto4, c.totalimpuesto13, coalesce(c.totalcomprobante, f.total, n.total) as totalcomprobante"
                + " from comprobanteelectronico ce"
                + " left join confirmacioncomprobanteelectronico c on ce.tipocomprobante in ('05', '06', '07') and cast(c.idconfirmacioncomprobanteelectronico as varchar) = ce.idemitio"
                + " left join factura f on ce.tipocomprobante in ('01', '04') and cast(f.idfactura as varchar) = ce.idemitio"
                + " left join notacliente n on ce.tipocomprobante in ('02', '03') and cast(n.idnotacliente as varchar) = ce.idemitio"
                + " where ce.idcomprobanteelectronico = any(@p0) order by ce.fecha desc, ce.idcomprobanteelectronico desc"
                + (int.TryParse(top, out limite) ? " limit " + limite : ""), ids);
        }
    }
}
