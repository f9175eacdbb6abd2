using System.Collections.Generic;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class MovimientoDineroAccesoDatos : AccesoDatosBase<MovimientoDinero>
    {
        public List<MovimientoDinero> ObtenerPorFactura(int idFactura)
        {
            return Sql.Lista<MovimientoDinero>("select * from movimientodinero where idfactura = @p0 order by idmovientodinero", idFactura);
        }

        /// <summary>Los movimientos que cumplen el filtro, los más recientes primero.</summary>
        public List<MovimientoDinero> ConsultarConDetalle(MovimientoDinero movimientoDinero)
        {
            return Consultar(movimientoDinero).OrderByDescending(x => x.FechaRegistro).ThenByDescending(x => x.IdMovientoDinero).ToList();
        }
    }
}
