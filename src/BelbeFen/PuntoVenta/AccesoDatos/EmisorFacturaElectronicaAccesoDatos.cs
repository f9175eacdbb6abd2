using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class EmisorFacturaElectronicaAccesoDatos : AccesoDatosBase<EmisorFacturaElectronica>
    {
        /// <summary>El emisor sin sus credenciales de Hacienda ni su llave criptográfica (para la aplicación móvil).</summary>
        public EmisorFacturaElectronica ObtenerEmisorMobile(int idEmisorFacturaElectronica)
        {
            return Sql.Primero<EmisorFacturaElectronica>("select idemisorfacturaelectronica, tipoidentificacion, identificacion, nombrecomercial, idprovincia, idcanton,"
                + " iddistrito, otrassennas, telefono, correoelectronico, codigoactividad from emisorfacturaelectronica where idemisorfacturaelectronica = @p0",
                idEmisorFacturaElectronica);
        }
    }
}
