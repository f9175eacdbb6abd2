/*
 * Business-layer access to detail rows of an electronic-voucher confirmation. Every method builds
 * a fresh ConfirmacionComprobanteElectronicoDetalleAccesoDatos and returns its result as is. Rows
 * are tied to a parent confirmation by IdConfirmacionComprobanteElectronico, which
 * EliminarPorConfirmacion takes directly and Consultar receives inside the filter object.
 */
using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;
using System.Data;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ConfirmacionComprobanteElectronicoDetalleLogicaNegocio
    {
        public int Insertar(ConfirmacionComprobanteElectronicoDetalle confirmacionComprobanteElectronicoDetalle)
        {
            return new ConfirmacionComprobanteElectronicoDetalleAccesoDatos().Insertar(confirmacionComprobanteElectronicoDetalle);
        }

        /// <summary>
        /// Takes only the parent confirmation id, not a detail object, and hands it to the data
        /// layer untouched.
        /// </summary>
        public int EliminarPorConfirmacion(int idConfirmacionComprobanteElectronico)
        {
            return new ConfirmacionComprobanteElectronicoDetalleAccesoDatos().EliminarPorConfirmacion(idConfirmacionComprobanteElectronico);
        }

        public List<ConfirmacionComprobanteElectronicoDetalle> Consultar(ConfirmacionComprobanteElectronicoDetalle confirmacionComprobanteElectronicoDetalle)
        {
            return new ConfirmacionComprobanteElectronicoDetalleAccesoDatos().Consultar(confirmacionComprobanteElectronicoDetalle);
        }

        public DataSet ReporteConfirmaciones(DateTime fechaInicio, DateTime fechaFinal, string idProveedor, string filtrarPor, bool validarEstadoAceptado, string receptorIdentificacion, string tipoConfirmacionComprobanteElectronico)
        {
            // All seven filters, including the free-text filtrarPor and the validarEstadoAceptado
            // flag, pass through unchecked, and the DataSet comes straight from the data layer.
            return new ConfirmacionComprobanteElectronicoDetalleAccesoDatos().ReporteConfirmaciones(fechaInicio, fechaFinal, idProveedor, filtrarPor, validarEstadoAceptado, receptorIdentificacion, tipoConfirmacionComprobanteElectronico);
        }
    }
}
