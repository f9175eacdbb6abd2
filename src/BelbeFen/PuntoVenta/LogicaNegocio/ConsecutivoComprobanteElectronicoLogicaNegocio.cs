/*
 * Reads, inserts and updates a consecutive-number record, each time through a new data-access
 * object whose result is returned unchanged. No check or increment happens here, so the caller
 * decides between Insertar and Modificar, for example from what Obtener returns.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ConsecutivoComprobanteElectronicoLogicaNegocio
    {
        public ConsecutivoComprobanteElectronico Obtener(ConsecutivoComprobanteElectronico consecutivo)
        {
            return new ConsecutivoComprobanteElectronicoAccesoDatos().Obtener(consecutivo);
        }

        public int Insertar(ConsecutivoComprobanteElectronico consecutivo)
        {
            return new ConsecutivoComprobanteElectronicoAccesoDatos().Insertar(consecutivo);
        }

        public int Modificar(ConsecutivoComprobanteElectronico consecutivo)
        {
            return new ConsecutivoComprobanteElectronicoAccesoDatos().Modificar(consecutivo);
        }
    }
}
