/*
 * Passes payment-method records between callers and the data layer. Every method builds a new
 * PagoMedioPagoAccesoDatos for that single call, hands it the argument unchanged and returns its
 * result as is. No state is kept between calls, so each operation stands alone, and any checks or
 * transactions come from the caller or the data class.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class PagoMedioPagoLogicaNegocio
    {

        public bool Existe(PagoMedioPago pagoMedioPago)
        {
            return new PagoMedioPagoAccesoDatos().Existe(pagoMedioPago);
        }

        public int Insertar(PagoMedioPago pagoMedioPago)
        {
            return new PagoMedioPagoAccesoDatos().Insertar(pagoMedioPago);
        }

        public int Modificar(PagoMedioPago pagoMedioPago)
        {
            return new PagoMedioPagoAccesoDatos().Modificar(pagoMedioPago);
        }

        public int Eliminar(PagoMedioPago pagoMedioPago)
        {
            return new PagoMedioPagoAccesoDatos().Eliminar(pagoMedioPago);
        }

        public PagoMedioPago Obtener(PagoMedioPago pagoMedioPago)
        {
            return new PagoMedioPagoAccesoDatos().Obtener(pagoMedioPago);
        }

        public List<PagoMedioPago> ObtenerTodos()
        {
            return new PagoMedioPagoAccesoDatos().ObtenerTodos();
        }

        public List<PagoMedioPago> Consultar(PagoMedioPago pagoMedioPago)
        {
            return new PagoMedioPagoAccesoDatos().Consultar(pagoMedioPago);
        }
    }
}
