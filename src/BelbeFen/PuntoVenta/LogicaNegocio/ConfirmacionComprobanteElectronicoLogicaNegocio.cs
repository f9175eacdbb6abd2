/*
 * Stores and reads electronic-voucher confirmations. Insertar first shortens an overlong foreign
 * receptor id, then looks for an existing confirmation by Clave. A match with a different
 * TipoAccion has only that column updated, a match with the same TipoAccion is left as it is, and
 * when there is no match the record is inserted through
 * ConfirmacionComprobanteElectronicoAccesoDatos. Consultar loads the list of headers and then
 * fills each header's detail list with a separate query. The other methods forward directly to the
 * data layer.
 */
using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ConfirmacionComprobanteElectronicoLogicaNegocio
    {
        public int Insertar(ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico)
        {
            ConfirmacionComprobanteElectronicoAccesoDatos confirmacionComprobanteElectronicoAccesoDatos = new ConfirmacionComprobanteElectronicoAccesoDatos();

            // An id longer than 49 characters is cut to its first 45. For example, 60 characters
            // become 45, while an id of exactly 49 characters stays as it is.
            if (confirmacionComprobanteElectronico.ReceptorIdentificacionExtranjero != null && confirmacionComprobanteElectronico.ReceptorIdentificacionExtranjero.Length > 49)
            {
                confirmacionComprobanteElectronico.ReceptorIdentificacionExtranjero = confirmacionComprobanteElectronico.ReceptorIdentificacionExtranjero.Substring(0, 45);
            }

            // The lookup passes Clave with a null provider identification, and its result decides
            // between the update, the no-op and the insert below.
            ConfirmacionComprobanteElectronico confirmacionComprobanteElectronicoExiste = ObtenerPorClaveYProveedor(confirmacionComprobanteElectronico.Clave, null);

            if (confirmacionComprobanteElectronicoExiste != null)
            {
                if (confirmacionComprobanteElectronicoExiste.TipoAccion != confirmacionComprobanteElectronico.TipoAccion)
                {
                    UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                    // Only TipoAccion of the existing row is changed. The value is turned into
                    // text (a null becomes empty), and its single quotes are doubled before it is
                    // placed in the quoted SQL fragment. The row is chosen by the existing
                    // record's id, and the result of ActualizarCampo is returned.
                    return utilidadesLogicaNegocios.ActualizarCampo("ConfirmacionComprobanteElectronico", "TipoAccion = '" + (confirmacionComprobanteElectronico.TipoAccion + "").Replace("'", "''") + "'", "IdConfirmacionComprobanteElectronico = " + confirmacionComprobanteElectronicoExiste.IdConfirmacionComprobanteElectronico);
                }
                else
                {
                    // The same TipoAccion is already stored, so nothing is written and 0 is
                    // returned.
                    return 0;
                }
            }
            else
            {
                return confirmacionComprobanteElectronicoAccesoDatos.Insertar(confirmacionComprobanteElectronico);
            }
        }

        public List<ConfirmacionComprobanteElectronico> ReporteConfirmacionComprobanteElectronico(DateTime fechaInicio, DateTime fechaFinal, string identificacionProveedor)
        {
            return new ConfirmacionComprobanteElectronicoAccesoDatos().ReporteConfirmacionComprobanteElectronico(fechaInicio, fechaFinal, identificacionProveedor);
        }

        public ConfirmacionComprobanteElectronico Obtener(ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico)
        {
            return new ConfirmacionComprobanteElectronicoAccesoDatos().Obtener(confirmacionComprobanteElectronico);
        }

        public ConfirmacionComprobanteElectronico ObtenerPorClaveYProveedor(string clave, string identificacionProveedor)
        {
            return new ConfirmacionComprobanteElectronicoAccesoDatos().ObtenerPorClaveYProveedor(clave, identificacionProveedor);
        }

        public List<ConfirmacionComprobanteElectronico> Consultar(bool? pendienteDeRevisar)
        {
            ConfirmacionComprobanteElectronicoAccesoDatos confirmacionComprobanteElectronicoAccesoDatos = new ConfirmacionComprobanteElectronicoAccesoDatos();
            ConfirmacionComprobanteElectronicoDetalleAccesoDatos confirmacionComprobanteElectronicoDetalleAccesoDatos = new ConfirmacionComprobanteElectronicoDetalleAccesoDatos();

            List<ConfirmacionComprobanteElectronico> listaConfirmacionComprobanteElectronico = confirmacionComprobanteElectronicoAccesoDatos.Consultar(pendienteDeRevisar);

            // Runs one detail query per header and reuses the single detail data-access object on
            // every pass. An empty header list is returned without any detail query.
            foreach (ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico in listaConfirmacionComprobanteElectronico)
            {
                confirmacionComprobanteElectronico.ListaConfirmacionComprobanteElectronicoDetalle = confirmacionComprobanteElectronicoDetalleAccesoDatos.Consultar(new ConfirmacionComprobanteElectronicoDetalle { IdConfirmacionComprobanteElectronico = confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico });
            }

            return listaConfirmacionComprobanteElectronico;
        }
    }
}
