using System.Collections.Generic;
using System.Linq;
using Entidades.Ventas;

namespace AccesoDatos.Ventas
{
    public class OrdenAccesoDatos : AccesoDatosBase<Orden>
    {
        /// <summary>Órdenes en alguno de los estados (lista separada por comas; nula = todos) con líneas del tipo de cocina (nulo = todos).</summary>
        public List<Orden> Consultar(string tipoCocina, string estados)
        {
            string[] lista = string.IsNullOrWhiteSpace(estados) ? null : estados.Split(',').Select(e => e.Trim(' ', '\'')).ToArray();
            return Sql.Lista<Orden>("select * from orden o where (@p1::varchar[] is null or o.estado = any(@p1))"
                + " and (@p0::varchar is null or exists (select 1 from ordenitem i join facturaitem f on f.idfactura = i.idfactura and f.numerolinea = i.numerolinea"
                + " where i.idorden = o.idorden and f.tipococina = @p0)) order by o.idorden", tipoCocina, lista);
        }

        /// <summary>Órdenes con sus líneas, por estado y número de orden de su factura (nulo o vacío = sin filtro).</summary>
        public List<Orden> ConsultarConDetalle(string estadoFactura, string numeroOrden)
        {
            var lista = Sql.Lista<Orden>("select o.* from orden o join factura f on f.idfactura = o.idfactura"
                + " where (@p0::varchar is null or f.estado = @p0) and (@p1::varchar is null or f.numeroorden::varchar = @p1) order by o.idorden",
                string.IsNullOrEmpty(estadoFactura) ? null : estadoFactura, string.IsNullOrEmpty(numeroOrden) ? null : numeroOrden);
            lista.ForEach(Detalle);
            return lista;
        }

        /// <summary>La orden de la factura, con sus líneas; null si no tiene.</summary>
        public Orden ConsultarConDetalle(int? idFactura)
        {
            var orden = Sql.Primero<Orden>("select * from orden where idfactura = @p0 order by idorden", idFactura);
            if (orden != null) Detalle(orden);
            return orden;
        }

        public int ModificarEstado(Orden orden)
        {
            return Sql.Ejecutar("update orden set estado = @p0 where idorden = @p1", orden.Estado, orden.IdOrden);
        }

        static void Detalle(Orden orden)
        {
            orden.ListadoFacturaItem = new OrdenItemAccesoDatos().ListaFacturaItem(orden.IdOrden.Value);
        }
    }
}
