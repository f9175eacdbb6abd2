/*
 * Gives DetalleDescuentoCliente rows the generic table access and adds a filtered query where each
 * null argument is ignored.
 */
using System.Collections.Generic;
using Entidades;

namespace AccesoDatos
{
    public class DetalleDescuentoClienteAccesoDatos : AccesoDatosBase<DetalleDescuentoCliente>
    {
        public List<DetalleDescuentoCliente> ConsultarDetalle(int? idDetalleDescuentoCliente, int? idCliente, string tipoDescuento)
        {
            // Nullable fields left null do not filter, so passing only idCliente lists every
            // discount detail of that client.
            return Consultar(new DetalleDescuentoCliente { IdDetalleDescuentoCliente = idDetalleDescuentoCliente, IdCliente = idCliente, TipoDescuento = tipoDescuento });
        }
    }
}
