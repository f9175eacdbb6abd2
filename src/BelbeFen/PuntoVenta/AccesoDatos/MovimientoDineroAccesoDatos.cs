/*
 * Queries money movements through the inherited Consultar, which takes an entity as the filter.
 * ObtenerPorFactura sets only IdFactura. ConsultarConDetalle sorts newest first in memory and
 * breaks ties on FechaRegistro by the higher IdMovientoDinero.
 */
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
            return Consultar(new MovimientoDinero { IdFactura = idFactura });
        }

        /// <summary>Los movimientos que cumplen el filtro, los más recientes primero.</summary>
        public List<MovimientoDinero> ConsultarConDetalle(MovimientoDinero movimientoDinero)
        {
            return Consultar(movimientoDinero).OrderByDescending(x => x.FechaRegistro).ThenByDescending(x => x.IdMovientoDinero).ToList();
        }
    }
}
