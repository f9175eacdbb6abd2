using System;
using System.Collections.Generic;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class ConfirmacionComprobanteElectronicoAccesoDatos : AccesoDatosBase<ConfirmacionComprobanteElectronico>
    {
        /// <summary>Las confirmaciones registradas entre las fechas (días completos), del proveedor dado si no es vacío.</summary>
        public List<ConfirmacionComprobanteElectronico> ReporteConfirmacionComprobanteElectronico(DateTime fechaInicio, DateTime fechaFinal, string identificacionProveedor)
        {
            // The upper bound is midnight after fechaFinal and is exclusive, so a range from the
            // 10th to the 12th includes the whole of the 12th. A null or empty proveedor skips
            // that filter.
            return Sql.Lista<ConfirmacionComprobanteElectronico>("select * from confirmacioncomprobanteelectronico where fechaderegistro >= @p0 and fechaderegistro < @p1"
                + " and (coalesce(@p2, '') = '' or identificacionproveedor = @p2) order by fechaderegistro, idconfirmacioncomprobanteelectronico",
                fechaInicio.Date, fechaFinal.Date.AddDays(1), identificacionProveedor);
        }

        /// <summary>La confirmación del comprobante con esa clave (y de ese proveedor si no es null).</summary>
        public ConfirmacionComprobanteElectronico ObtenerPorClaveYProveedor(string clave, string identificacionProveedor)
        {
            // The varchar cast gives a null @p1 a type. With null, the lowest-id confirmation with
            // that clave from any provider is returned.
            return Sql.Primero<ConfirmacionComprobanteElectronico>("select * from confirmacioncomprobanteelectronico where clave = @p0"
                + " and (@p1::varchar is null or identificacionproveedor = @p1) order by idconfirmacioncomprobanteelectronico limit 1", clave, identificacionProveedor);
        }

        /// <summary>Las confirmaciones pendientes (true) o no (false) de revisar; todas si es null.</summary>
        public List<ConfirmacionComprobanteElectronico> Consultar(bool? pendienteDeRevisar)
        {
            // A null pendientederevisar counts as 0, meaning not pending. The flag is sent as 1 or
            // 0 because the column is compared as an integer.
            return Sql.Lista<ConfirmacionComprobanteElectronico>("select * from confirmacioncomprobanteelectronico where @p0::integer is null"
                + " or coalesce(pendientederevisar, 0) = @p0 order by idconfirmacioncomprobanteelectronico", pendienteDeRevisar == null ? null : pendienteDeRevisar.Value ? 1 : 0);
        }
    }
}
