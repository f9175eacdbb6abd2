/*
 * Passes order operations straight to OrdenAccesoDatos, creating one data-access object per call
 * and adding no checks of its own.
 */
using System.Collections.Generic;
using Entidades.Ventas;
using AccesoDatos.Ventas;

namespace LogicaNegocios.Ventas
{
    public class OrdenLogicaNegocios
    {

        public int Insertar(Orden orden)
        {
            return new OrdenAccesoDatos().Insertar(orden);
        }

        public List<Orden> Consultar(string tipoCocina, string estados)
        {
            return new OrdenAccesoDatos().Consultar(tipoCocina, estados);
        }

        /// <summary>
        /// There are two overloads: this one filters by invoice state and order number strings and
        /// returns a list, while the other takes a nullable invoice id and returns one Orden.
        /// </summary>
        public List<Orden> ConsultarConDetalle(string estadoFactura, string numeroOrden)
        {
            return new OrdenAccesoDatos().ConsultarConDetalle(estadoFactura, numeroOrden);
        }

        public Orden ConsultarConDetalle(int? idFactura)
        {
            return new OrdenAccesoDatos().ConsultarConDetalle(idFactura);
        }

        public int ModificarEstado(Orden orden)
        {
            return new OrdenAccesoDatos().ModificarEstado(orden);
        }

    }
}
