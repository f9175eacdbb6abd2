/*
 * Queries invoice lines, plain or with detail, by passing the filter to a new data-access object
 * each time and returning its list unchanged.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class FacturaItemLogicaNegocio
    {
        public List<FacturaItem> Consultar(FacturaItem facturaItem)
        {
            return new FacturaItemAccesoDatos().Consultar(facturaItem);
        }

        public List<FacturaItem> ConsultarConDetalle(FacturaItem facturaItem)
        {
            return new FacturaItemAccesoDatos().ConsultarConDetalle(facturaItem);
        }
    }
}
