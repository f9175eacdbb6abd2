/*
 * Business-logic layer for customer discount detail records. Every method creates a new
 * DetalleDescuentoClienteAccesoDatos and passes its arguments straight through to it, so no state
 * is shared between calls or instances. RegistrarDetalleDescuentoCliente is the one method with
 * logic of its own: it picks insert, modify or delete from the record's Accion code, and before an
 * insert it fills in the record's identifier through UtilidadesLogicaNegocios.
 */
using System;
using System.Collections.Generic;
using Entidades;
using AccesoDatos;
using System.Dynamic;

namespace LogicaNegocios
{
    public class DetalleDescuentoClienteLogicaNegocio
    {
        public Boolean Existe(DetalleDescuentoCliente detalleDescuentoCliente)
        {
            DetalleDescuentoClienteAccesoDatos detalleDescuentoClienteAccesoDatos = new DetalleDescuentoClienteAccesoDatos();
            return detalleDescuentoClienteAccesoDatos.Existe(detalleDescuentoCliente);
        }

        public int Insertar(DetalleDescuentoCliente detalleDescuentoCliente)
        {
            DetalleDescuentoClienteAccesoDatos detalleDescuentoClienteAccesoDatos = new DetalleDescuentoClienteAccesoDatos();
            return detalleDescuentoClienteAccesoDatos.Insertar(detalleDescuentoCliente);
        }

        public int Modificar(DetalleDescuentoCliente detalleDescuentoCliente)
        {
            DetalleDescuentoClienteAccesoDatos detalleDescuentoClienteAccesoDatos = new DetalleDescuentoClienteAccesoDatos();

            return detalleDescuentoClienteAccesoDatos.Modificar(detalleDescuentoCliente);
        }

        public int Eliminar(DetalleDescuentoCliente detalleDescuentoCliente)
        {
            DetalleDescuentoClienteAccesoDatos detalleDescuentoClienteAccesoDatos = new DetalleDescuentoClienteAccesoDatos();
            return detalleDescuentoClienteAccesoDatos.Eliminar(detalleDescuentoCliente);
        }

        public DetalleDescuentoCliente Obtener(DetalleDescuentoCliente detalleDescuentoCliente)
        {
            DetalleDescuentoClienteAccesoDatos detalleDescuentoClienteAccesoDatos = new DetalleDescuentoClienteAccesoDatos();
            return detalleDescuentoClienteAccesoDatos.Obtener(detalleDescuentoCliente);
        }

        public List<DetalleDescuentoCliente> ObtenerTodos()
        {
            DetalleDescuentoClienteAccesoDatos detalleDescuentoClienteAccesoDatos = new DetalleDescuentoClienteAccesoDatos();

            return detalleDescuentoClienteAccesoDatos.ObtenerTodos();
        }

        /// <summary>
        /// Only the exact strings "01", "02" and "03" trigger a data call. Any other Accion,
        /// including null, matches no branch, so nothing happens. The counts returned by the data
        /// layer are discarded, so callers get nothing to check.
        /// </summary>
        public void RegistrarDetalleDescuentoCliente(DetalleDescuentoCliente detalleDescuentoCliente)
        {
            DetalleDescuentoClienteAccesoDatos detalleDescuentoClienteAccesoDatos = new DetalleDescuentoClienteAccesoDatos();
            if (detalleDescuentoCliente.Accion == "01")
            {
                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                // The identifier comes from ObtenerValorMaximo over the IdDetalleDescuentoCliente
                // column with the condition "1 = 1", which matches every row. It is assigned
                // before Insertar so that the inserted record carries it.
                detalleDescuentoCliente.IdDetalleDescuentoCliente = utilidadesLogicaNegocios.ObtenerValorMaximo("DetalleDescuentoCliente", "IdDetalleDescuentoCliente", "1 = 1");
                detalleDescuentoClienteAccesoDatos.Insertar(detalleDescuentoCliente);
            }
            else if (detalleDescuentoCliente.Accion == "02")
            {
                detalleDescuentoClienteAccesoDatos.Modificar(detalleDescuentoCliente);
            }
            else if (detalleDescuentoCliente.Accion == "03")
            {
                detalleDescuentoClienteAccesoDatos.Eliminar(detalleDescuentoCliente);
            }
        }

        /// <summary>
        /// Both nullable ids and the discount type reach the data layer unchanged, and that layer
        /// decides how a null filter is handled.
        /// </summary>
        public List<DetalleDescuentoCliente> ConsultarDetalle(int? idDetalleDescuentoCliente, int? idCliente, string tipoDescuento)
        {
            DetalleDescuentoClienteAccesoDatos detalleDescuentoClienteAccesoDatos = new DetalleDescuentoClienteAccesoDatos();

            return detalleDescuentoClienteAccesoDatos.ConsultarDetalle(idDetalleDescuentoCliente, idCliente, tipoDescuento);
        }
    }
}
