using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class ConfirmacionTest
    {
        [Fact]
        public void RegistraConfirmacionComprobante_DejaElMensajePendiente_YCadaVersionLoEnviaFirmado()
        {
            // A random supplier keeps this test's rows apart, which the count of five further down
            // relies on.
            string proveedor = "3101" + AyudaComprobantes.Digitos(6);
            var ln = new ComprobanteElectronicoLogicaNegocio();
            var confirmaciones = new ConfirmacionComprobanteElectronicoLogicaNegocio();
            Func<ConfirmacionComprobanteElectronico, ConfirmacionComprobanteElectronico> leer = confirmaciones.Obtener;
            using (AyudaComprobantes.Emisor())
            {
                var registradas = new[] { "1", "2", "3" }.Select(a => AyudaComprobantes.Confirmacion(a, proveedor)).ToList();
                var mensajes = registradas.Select(c => AyudaComprobantes.Leer(c.IdComprobanteElectronico)).ToList();
                // Action 1, 2 or 3 gives comprobante type "0" + (i + 5), that is 05, 06 or 07.
                // Each starts pending ("05") with the confirmation's clave, and its IdEmitio
                // points back to the confirmation.
                Assert.Equal(registradas.Select((c, i) => ("0" + (i + 5), "05", c.Clave, c.IdConfirmacionComprobanteElectronico.ToString())),
                    mensajes.Select(m => (m.TipoComprobante, m.Estado, m.Clave, m.IdEmitio)));
                Assert.False(leer(registradas[0]).PendienteDeRevisar);

                var token = new TokenHacienda();
                // Uses the same ATV credentials that Emisor() stores by default.
                token.GetTokenHacienda("usuario-atv", "clave-atv");
                // Each message goes through a different version; the esquemas array below follows
                // the same order.
                ln.EnviarConfirmacionComprobanteElectronico(mensajes[0], token.accessToken);
                ln.EnviarConfirmacionComprobanteElectronicoV4_3(mensajes[1], token.accessToken);
                ln.EnviarConfirmacionComprobanteElectronicoV4_4(mensajes[2], token.accessToken);
                var esquemas = new[] { "https://tribunet.hacienda.go.cr/docs/esquemas/2017/v4.2/", "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.3/", EnvioTest.V44 };
                for (int i = 0; i < 3; i++)
                {
                    // Aceptado checks acceptance and the signature; the XML's child elements are
                    // then keyed by local name.
                    var xml = XElement.Parse(EnvioTest.Aceptado(mensajes[i].IdComprobanteElectronico, esquemas[i] + "mensajeReceptor").XML).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
                    // Mensaje carries the action number, and the total is written with five
                    // decimals.
                    Assert.Equal(((i + 1).ToString(), proveedor, "3101123456", "1130.00000", mensajes[i].NumeroConsecutivo),
                        (xml["Mensaje"], xml["NumeroCedulaEmisor"], xml["NumeroCedulaReceptor"], xml["TotalFactura"], xml["NumeroConsecutivoReceptor"]));
                    // 4.3 y 4.4 llevan la actividad del emisor, que Obtener ya pasó a CIIU 4
                    Assert.Equal(i == 0 ? null : "5520.0", xml.ContainsKey("CodigoActividad") ? xml["CodigoActividad"] : null);
                    // The stored receptor URL must end with clave-consecutive.
                    Assert.EndsWith("/" + mensajes[i].Clave + "-" + mensajes[i].NumeroConsecutivo, leer(registradas[i]).urlReceptor);
                }

                // La misma clave otra vez, sin acción: cambia la acción y el detalle, no emite otro mensaje
                registradas[0].TipoAccion = "3";
                registradas[0].ListaConfirmacionComprobanteElectronicoDetalle = new List<ConfirmacionComprobanteElectronicoDetalle>
                {
                    new ConfirmacionComprobanteElectronicoDetalle { NumeroLinea = 1, Comentario = "Azucar" }, new ConfirmacionComprobanteElectronicoDetalle { NumeroLinea = 2, Comentario = "Sal" }
                };
                ln.RegistraConfirmacionComprobante(null, 1, registradas[0]);
                // Exactly one row per clave, so re-registering updated the row instead of adding
                // another.
                var fila = confirmaciones.Consultar(false).Single(c => c.Clave == registradas[0].Clave);
                Assert.Equal(("3", "Azucar,Sal"), (fila.TipoAccion, string.Join(",", fila.ListaConfirmacionComprobanteElectronicoDetalle.Select(d => d.Comentario))));
                // Still a single comprobante for this clave.
                Assert.Single(ln.Consultar(new ComprobanteElectronico { Clave = fila.Clave }));
                // De otro receptor: se guarda sin mensaje
                var ajena = AyudaComprobantes.Confirmacion("1", proveedor, true);
                Assert.Null(leer(ajena).IdComprobanteElectronico);
                Assert.Empty(ln.Consultar(new ComprobanteElectronico { Clave = ajena.Clave }));
            }

            // Insertar: una clave nueva se guarda, la misma acción no cambia nada, otra acción la actualiza
            var nueva = new ConfirmacionComprobanteElectronico
            {
                IdConfirmacionComprobanteElectronico = Ayuda.Id("ConfirmacionComprobanteElectronico", "IdConfirmacionComprobanteElectronico"), Clave = "506" + AyudaComprobantes.Digitos(47),
                IdentificacionProveedor = proveedor, TipoAccion = "1", PendienteDeRevisar = true, FechaDeRegistro = DateTime.Now
            };
            // Insertar returns rows affected: 1 for a new clave, 0 for the same action, and 1
            // again for a changed one.
            Assert.Equal(1, confirmaciones.Insertar(nueva));
            Assert.Equal(0, confirmaciones.Insertar(nueva));
            nueva.TipoAccion = "2";
            Assert.Equal(1, confirmaciones.Insertar(nueva));
            Assert.Equal("2", confirmaciones.Consultar(true).Single(c => c.Clave == nueva.Clave).TipoAccion);
            // Five rows: the three registered, the one from the other receptor and nueva, all
            // today and for this supplier.
            Assert.Equal(5, confirmaciones.ReporteConfirmacionComprobanteElectronico(DateTime.Today, DateTime.Today, proveedor).Count);
            // A window that ends yesterday excludes everything registered today.
            Assert.Empty(confirmaciones.ReporteConfirmacionComprobanteElectronico(DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1), proveedor));
        }
    }
}
