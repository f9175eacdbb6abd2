/*
 * Reads and deletes the line rows of confirmations for received electronic documents, through the
 * Sql helper inherited from AccesoDatosBase. EliminarPorConfirmacion removes the lines of one
 * confirmation. ReporteConfirmaciones joins each confirmation header to its lines for a
 * date-bounded report.
 */
using System;
using System.Data;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class ConfirmacionComprobanteElectronicoDetalleAccesoDatos : AccesoDatosBase<ConfirmacionComprobanteElectronicoDetalle>
    {
        /// <summary>
        /// Matches on the parent confirmation id, so a single call reaches every line of that
        /// confirmation; an id with no lines changes nothing.
        /// </summary>
        public int EliminarPorConfirmacion(int idConfirmacionComprobanteElectronico)
        {
            return Sql.Ejecutar("delete from confirmacioncomprobanteelectronicodetalle where idconfirmacioncomprobanteelectronico = @p0", idConfirmacionComprobanteElectronico);
        }

        /// <summary>
        /// Las líneas de los comprobantes recibidos entre las fechas (días completos) con los datos de su confirmación.
        /// filtrarPor "FechaEmision" (o "01") filtra por la fecha del comprobante; cualquier otro valor, por la fecha de registro.
        /// validarEstadoAceptado: solo las confirmaciones cuyo mensaje Hacienda aceptó (Estado "02"). Los filtros vacíos no se aplican.
        /// </summary>
        public DataSet ReporteConfirmaciones(DateTime fechaInicio, DateTime fechaFinal, string idProveedor, string filtrarPor, bool validarEstadoAceptado,
            string receptorIdentificacion, string tipoConfirmacionComprobanteElectronico)
        {
            // Null, empty or any other text picks the registration date. The column spliced into
            // the SQL is always one of these two literals, never the caller's string.
            string fecha = string.Equals(filtrarPor, "FechaEmision", StringComparison.OrdinalIgnoreCase) || filtrarPor == "01" ? "c.fechaemision" : "c.fechaderegistro";
            // The range is half-open: 1 to 3 March becomes fecha >= 1 March 00:00 and < 4 March
            // 00:00, so all of 3 March is included. The inner join on lines drops confirmations
            // that have no lines. The left join keeps confirmations with no linked
            // comprobanteelectronico, but when @p3 is true their ce.estado is null, so they are
            // filtered out.
            return Sql.DataSet("select c.idconfirmacioncomprobanteelectronico, c.clave, c.numeroconsecutivo, c.tipocomprobante, c.fechaemision, c.fechaderegistro,"
                + " c.identificacionproveedor, c.nombreproveedor, c.receptoridentificacion, c.tipoaccion, c.tipoconfirmacioncomprobanteelectronico, c.codigomoneda,"
                + " c.tipocambio, c.totalimpuesto, c.totalcomprobante, d.idconfirmacioncomprobanteelectronicodetalle, d.numerolinea, d.codigo, d.comentario,"
                + " d.cantidad, d.impuestoporcentaje, d.subtotal, d.montototallinea"
                + " from confirmacioncomprobanteelectronico c join confirmacioncomprobanteelectronicodetalle d on d.idconfirmacioncomprobanteelectronico = c.idconfirmacioncomprobanteelectronico"
                + " left join comprobanteelectronico ce on ce.idcomprobanteelectronico = c.idcomprobanteelectronico"
                + " where " + fecha + " >= @p0 and " + fecha + " < @p1 and (coalesce(@p2, '') = '' or c.identificacionproveedor = @p2)"
                + " and (not @p3 or ce.estado = '02') and (coalesce(@p4, '') = '' or c.receptoridentificacion = @p4)"
                + " and (coalesce(@p5, '') = '' or c.tipoconfirmacioncomprobanteelectronico = @p5)"
                + " order by " + fecha + ", c.idconfirmacioncomprobanteelectronico, d.idconfirmacioncomprobanteelectronicodetalle",
                fechaInicio.Date, fechaFinal.Date.AddDays(1), idProveedor, validarEstadoAceptado, receptorIdentificacion, tipoConfirmacionComprobanteElectronico);
        }
    }
}
