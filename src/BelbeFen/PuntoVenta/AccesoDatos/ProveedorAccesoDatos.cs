using System.Collections.Generic;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class ProveedorAccesoDatos : AccesoDatosBase<Proveedor>
    {
        /// <summary>Los emisores distintos de los comprobantes recibidos (confirmaciones), con el nombre del proveedor registrado si lo hay, si no el del comprobante.</summary>
        public List<Proveedor> ObtenerProveedorSegunConfirmacionComprobantes()
        {
            return Sql.Lista<Proveedor>("select c.identificacionproveedor as identificacion, max(coalesce(p.nombre, c.nombreproveedor, c.identificacionproveedor)) as nombre"
                + " from confirmacioncomprobanteelectronico c left join proveedor p on p.identificacion = c.identificacionproveedor"
                + " where c.identificacionproveedor is not null group by c.identificacionproveedor order by 2");
        }

        /// <summary>Las identificaciones de receptor distintas de los comprobantes recibidos.</summary>
        public List<Proveedor> ObtenerReceptoresSegunConfirmacionComprobantes()
        {
            return Sql.Lista<Proveedor>("select distinct receptoridentificacion as identificacion, receptoridentificacion as nombre"
                + " from confirmacioncomprobanteelectronico where receptoridentificacion is not null order by 1");
        }
    }
}
