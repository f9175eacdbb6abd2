/*
 * Loads client notes through the inherited Consultar, then fetches each note's Cliente (null when
 * IdCliente is null) and its NotaClienteItem lines. New accessor objects are created on every
 * iteration, so each note costs up to two extra lookups.
 */
using System.Collections.Generic;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class NotaClienteAccesoDatos : AccesoDatosBase<NotaCliente>
    {
        /// <summary>Las notas que cumplen el filtro con su Cliente y sus líneas.</summary>
        public List<NotaCliente> ConsultarConDetalle(NotaCliente notaCliente)
        {
            var lista = Consultar(notaCliente);
            foreach (var x in lista)
            {
                x.Cliente = x.IdCliente == null ? null : new ClienteAccesoDatos().Obtener(new Cliente { IdCliente = x.IdCliente });
                x.ListaNotaClienteItem = new NotaClienteItemAccesoDatos().Consultar(new NotaClienteItem { IdNotaCliente = x.IdNotaCliente });
            }
            return lista;
        }
    }
}
