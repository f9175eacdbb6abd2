using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class FacturaAccesoDatos : AccesoDatosBase<Factura>
    {
        /// <summary>La factura con sus líneas (cada una con su Item); null si no existe.</summary>
        public Factura ObtenerFacturaConDetalle(Factura factura)
        {
            var resultado = Obtener(factura);
            if (resultado != null)
                resultado.ListadoFacturaItem = new FacturaItemAccesoDatos().ConsultarConDetalle(new FacturaItem { IdFactura = resultado.IdFactura });
            return resultado;
        }
    }
}
