/*
 * Passes a Caja filter straight to the data layer and returns the detailed list it gives back,
 * adding no logic of its own.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class CajaLogicaNegocio
    {
        public List<Caja> ConsultarConDetalle(Caja caja)
        {
            return new CajaAccesoDatos().ConsultarConDetalle(caja);
        }
    }
}
