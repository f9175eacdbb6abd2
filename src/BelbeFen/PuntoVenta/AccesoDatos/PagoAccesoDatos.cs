using System.Collections.Generic;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class PagoAccesoDatos : AccesoDatosBase<Pago>
    {
        /// <summary>Los pagos que cumplen el filtro, cada uno con sus cuentas por pagar pagadas.</summary>
        public List<Pago> ConsultarConDetalla(Pago pago)
        {
            var lista = Consultar(pago);
            var detalle = new PagoCuentaPorPagarAccesoDatos();
            lista.ForEach(x => x.listaPagoCuentaPorPagar = detalle.Consultar(new PagoCuentaPorPagar { IdPago = x.IdPago }));
            return lista;
        }
    }
}
