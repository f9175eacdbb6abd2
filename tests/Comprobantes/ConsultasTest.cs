using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class ConsultasTest
    {
        /// <summary>
        /// TotalImpuesto13 repeats the tax, and the exchange rate is fixed at 500.
        /// </summary>
        static ConfirmacionComprobanteElectronico Recibido(string proveedor, string tipo, decimal? exento, decimal? gravado, decimal? impuesto, decimal total, string moneda, DateTime registro)
        {
            var c = new ConfirmacionComprobanteElectronico
            {
                IdConfirmacionComprobanteElectronico = Ayuda.Id("ConfirmacionComprobanteElectronico", "IdConfirmacionComprobanteElectronico"), Clave = "506" + AyudaComprobantes.Digitos(47),
                TipoComprobante = tipo, IdentificacionProveedor = proveedor, TotalExento = exento, TotalGravado = gravado, TotalImpuesto = impuesto, TotalImpuesto13 = impuesto,
                TotalComprobante = total, CodigoMoneda = moneda, TipoCambio = 500, FechaDeRegistro = registro
            };
            new ConfirmacionComprobanteElectronicoLogicaNegocio().Insertar(c);
            return c;
        }

        [Fact]
        public void ConsultasDeComprobantes_YReporteDeAceptadosDelProveedor()
        {
            var ln = new ComprobanteElectronicoLogicaNegocio();
            string proveedor = "3101" + AyudaComprobantes.Digitos(6);
            using (AyudaComprobantes.Emisor())
            {
                var venta = AyudaComprobantes.Venta("04", AyudaComprobantes.Item());
                // Three comprobantes for the same sale: today (02), yesterday (03) and four months
                // back (02, no XML).
                var hoy = AyudaComprobantes.Nuevo("04", venta.IdFactura, DateTime.Now, "02", "<a/>");
                var ayer = AyudaComprobantes.Nuevo("04", venta.IdFactura, DateTime.Now.AddDays(-1), "03", "<b/>");
                var viejo = AyudaComprobantes.Nuevo("04", venta.IdFactura, DateTime.Now.AddMonths(-4), "02");
                var recibido = Recibido(proveedor, "01", null, 1000, 130, 1130, "CRC", DateTime.Now.AddMinutes(-3));
                // A 05 message for the received invoice lets ConsultarConDetalle reach its totals.
                var mensaje = AyudaComprobantes.Nuevo("05", recibido.IdConfirmacionComprobanteElectronico, DateTime.Now, "02");
                Func<ComprobanteElectronico, int?> id = x => x.IdComprobanteElectronico;
                var filtro = new ComprobanteElectronico { TipoComprobante = "04", IdEmitio = venta.IdFactura.ToString() };

                Assert.Equal(ayer.IdComprobanteElectronico, ln.Consultar(new ComprobanteElectronico { Clave = ayer.Clave }).Single().IdComprobanteElectronico);
                // Results come newest first.
                Assert.Equal(new[] { hoy, ayer, viejo }.Select(id), ln.ConsultarPorIds(filtro).Select(id));
                // The three-month window leaves out the four-month-old one.
                Assert.Equal(new[] { hoy, ayer }.Select(id), ln.ConsultarPorIds3Meses(filtro).Select(id));
                Assert.Equal(new[] { hoy, ayer }.Select(id), ln.ConsultarConDetalle(filtro, "2").Select(id));
                // The total comes from the sale: 2 x 1130 = 2260.
                Assert.All(ln.ConsultarConDetalle(filtro, null), x => Assert.Equal(2260m, x.TotalComprobante));
                // The range from five to three months ago holds only the old one.
                Assert.Equal(new[] { viejo }.Select(id), ln.ConsultarConDetallePorFechas(filtro, null, DateTime.Today.AddMonths(-5), DateTime.Today.AddMonths(-3)).Select(id));
                var detalle = ln.ConsultarConDetalle(new ComprobanteElectronico { IdComprobanteElectronico = mensaje.IdComprobanteElectronico }, null).Single();
                Assert.Equal((proveedor, 1000m, 1130m), (detalle.IdentificacionProveedor, detalle.TotalGravada.Value, detalle.TotalComprobante.Value));
                // Of the three comprobantes for this sale, the oldest is returned.
                Assert.Equal(viejo.IdComprobanteElectronico, ln.ObtenerPorIdEmitio("04", filtro.IdEmitio).IdComprobanteElectronico);

                hoy.XML = "<c/>";
                // Returns the number of rows updated.
                Assert.Equal(1, ln.ModificarXML(hoy));
                Assert.Equal("<c/>", AyudaComprobantes.Leer(hoy.IdComprobanteElectronico).XML);
                ayer.SubidoDropbox = true;
                ln.Modificar(ayer);
                // Only hoy is listed; ayer, already marked as uploaded, and viejo are not.
                var dropbox = ln.ObtenerComprobantesElectronicosParaSubirDropbox().Select(id).ToList();
                Assert.Equal((true, false, false), (dropbox.Contains(hoy.IdComprobanteElectronico), dropbox.Contains(ayer.IdComprobanteElectronico), dropbox.Contains(viejo.IdComprobanteElectronico)));
                Assert.Equal((true, false), (ln.ExisteEnDropbox(ayer.IdComprobanteElectronico.Value), ln.ExisteEnDropbox(hoy.IdComprobanteElectronico.Value)));

                // Las notas de crédito restan, los dólares van al tipo de cambio, sin desglose todo es exento; luego las compras enviadas
                var nota = Recibido(proveedor, "03", 10, null, 0, 10, "USD", DateTime.Now.AddMinutes(-2));
                var simple = Recibido(proveedor, "01", null, null, null, 700, "CRC", DateTime.Now.AddMinutes(-1));
                // Registered nine days ago, outside the report window, so it must not appear.
                Recibido(proveedor, "01", 1, null, null, 1, "CRC", DateTime.Now.AddDays(-9));
                var compra = AyudaComprobantes.Compra(proveedor);
                // Expected rows follow registration order; the purchase reports a null exempt
                // amount.
                Assert.Equal(new (string, decimal?, decimal?, decimal?, decimal?)[]
                {
                    (recibido.Clave, 0, 1000, 130, 1130), (nota.Clave, -5000, 0, 0, -5000), (simple.Clave, 700, 0, 0, 700), (compra.Clave, null, 1000, 130, 1130)
                }, ln.ReporteComprobanteAceptadosDiferentesReceptor(DateTime.Today.AddDays(-1), DateTime.Today, "02", proveedor)
                    .Select(x => (x.Clave, x.TotalExcenta, x.TotalGravada, x.TotalImpuesto13, x.TotalComprobante)));
            }
        }
    }
}
