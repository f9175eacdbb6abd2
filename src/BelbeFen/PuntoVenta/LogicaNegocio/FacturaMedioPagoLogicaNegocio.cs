/*
 * Forwards create, read, update, delete and query requests for FacturaMedioPago records to
 * FacturaMedioPagoAccesoDatos without adding checks or changes of its own. Each method passes on
 * the caller's entity, or no argument, and returns exactly what the data layer returns. Counts,
 * null results and exceptions therefore all come from that layer. No state is kept between calls,
 * so the methods can be called in any order.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class FacturaMedioPagoLogicaNegocio
    {
        public bool Existe(FacturaMedioPago facturaMedioPago)
        {
            // Each call creates a new data-access object, so nothing is reused or cached between
            // calls on this class.
            FacturaMedioPagoAccesoDatos dato = new FacturaMedioPagoAccesoDatos();
            return dato.Existe(facturaMedioPago);
        }

        public int Insertar(FacturaMedioPago facturaMedioPago)
        {
            FacturaMedioPagoAccesoDatos dato = new FacturaMedioPagoAccesoDatos();
            return dato.Insertar(facturaMedioPago);
        }

        public int Modificar(FacturaMedioPago facturaMedioPago)
        {
            FacturaMedioPagoAccesoDatos dato = new FacturaMedioPagoAccesoDatos();
            return dato.Modificar(facturaMedioPago);
        }

        public int Eliminar(FacturaMedioPago facturaMedioPago)
        {
            FacturaMedioPagoAccesoDatos dato = new FacturaMedioPagoAccesoDatos();
            return dato.Eliminar(facturaMedioPago);
        }

        public FacturaMedioPago Obtener(FacturaMedioPago facturaMedioPago)
        {
            FacturaMedioPagoAccesoDatos dato = new FacturaMedioPagoAccesoDatos();
            return dato.Obtener(facturaMedioPago);
        }

        public List<FacturaMedioPago> ObtenerTodos()
        {
            FacturaMedioPagoAccesoDatos dato = new FacturaMedioPagoAccesoDatos();
            return dato.ObtenerTodos();
        }

        public List<FacturaMedioPago> Consultar(FacturaMedioPago facturaMedioPago)
        {
            FacturaMedioPagoAccesoDatos dato = new FacturaMedioPagoAccesoDatos();
            return dato.Consultar(facturaMedioPago);
        }

    }
}
