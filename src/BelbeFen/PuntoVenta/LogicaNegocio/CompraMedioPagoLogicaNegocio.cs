/*
 * Passes create, read, update, delete and query requests for CompraMedioPago records straight to
 * CompraMedioPagoAccesoDatos. Each method builds a new data-access object per call and returns its
 * result unchanged, so the class keeps no state and its methods need no call order.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.LogicaNegocio {
    public class CompraMedioPagoLogicaNegocio
    {
        public bool Existe(CompraMedioPago compraMedioPago)
        {
            return new CompraMedioPagoAccesoDatos().Existe(compraMedioPago);
        }

        /// <summary>
        /// The int returned by Insertar, Modificar and Eliminar is passed on without checks, so
        /// callers must read it as CompraMedioPagoAccesoDatos defines it.
        /// </summary>
        public int Insertar(CompraMedioPago compraMedioPago)
        {
            return new CompraMedioPagoAccesoDatos().Insertar(compraMedioPago);
        }

        public int Modificar(CompraMedioPago compraMedioPago)
        {
            return new CompraMedioPagoAccesoDatos().Modificar(compraMedioPago);
        }

        public int Eliminar(CompraMedioPago compraMedioPago)
        {
            return new CompraMedioPagoAccesoDatos().Eliminar(compraMedioPago);
        }

        public CompraMedioPago Obtener(CompraMedioPago compraMedioPago)
        {
            return new CompraMedioPagoAccesoDatos().Obtener(compraMedioPago);
        }

        public List<CompraMedioPago> ObtenerTodos()
        {
            return new CompraMedioPagoAccesoDatos().ObtenerTodos();
        }

        /// <summary>
        /// Unlike ObtenerTodos, this takes a CompraMedioPago as its query argument, and the
        /// data-access call does all the filtering.
        /// </summary>
        public List<CompraMedioPago> Consultar(CompraMedioPago compraMedioPago)
        {
            return new CompraMedioPagoAccesoDatos().Consultar(compraMedioPago);
        }
    }
}
