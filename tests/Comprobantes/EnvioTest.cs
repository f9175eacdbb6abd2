using System;
using System.Linq;
using System.Xml.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using Xunit;

namespace PuntoVenta.Tests
{
    public class EnvioTest
    {
        /// <summary>
        /// Base of the 4.4 schemas; ConfirmacionTest uses it too.
        /// </summary>
        public const string V44 = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.4/";

        /// <summary>
        /// Matches by local name on every descendant, so the namespace does not matter.
        /// </summary>
        static string[] Valores(XElement xml, string nombre) => xml.Descendants().Where(e => e.Name.LocalName == nombre).Select(e => e.Value).ToArray();

        // Aceptado: XML firmado del esquema dado con su clave, y la respuesta de Hacienda guardada
        public static ComprobanteElectronico Aceptado(int? id, string esquema)
        {
            var ce = AyudaComprobantes.Leer(id);
            // "02" is the accepted state.
            Assert.Equal("02", ce.Estado);
            XElement xml = XElement.Parse(ce.XML), respuesta = XElement.Parse(ce.XMLRespuesta);
            Assert.Equal(esquema, xml.Name.NamespaceName);
            Assert.Equal(ce.Clave, xml.Element(XName.Get("Clave", esquema)).Value);
            // Exactly one signature, placed directly under the root.
            Assert.Single(xml.Elements(XName.Get("Signature", "http://www.w3.org/2000/09/xmldsig#")));
            // The response must list Clave before Mensaje, and Mensaje must be "1".
            Assert.Equal(new[] { ce.Clave, "1" }, respuesta.Elements().Where(e => e.Name.LocalName == "Clave" || e.Name.LocalName == "Mensaje").Select(e => e.Value));
            return ce;
        }

        [Fact]
        public void RegistrarComprobanteElectronico_FacturaTiqueteYNota_FirmadosYAceptados()
        {
            var u = new UtilidadesLogicaNegocios();
            var ln = new ComprobanteElectronicoLogicaNegocio();
            var facturas = new FacturaLogicaNegocio();
            using (AyudaComprobantes.Emisor())
            {
                // El nombre con tilde y comillas tipográficas queda entero; la línea sin artículo ni comentario, sin detalle
                int idItem = AyudaComprobantes.Item("Café “Especial”");
                var factura = AyudaComprobantes.Venta("01", "01", new FacturaItem { IdItem = idItem, Cantidad = 2, PrecioSinImpuesto = 1000, ImpuestoPorcentaje = 13, Total = 2260 },
                    new FacturaItem { Cantidad = 1, PrecioSinImpuesto = 0, Total = 0 });
                // Consecutive for type 1 on terminal 1, at the invoice's own date.
                string numero = u.ConsecutivoCE(1, 1, factura.FechaRegistro.Value);
                var ce = ln.RegistrarComprobanteElectronico(factura, numero, 1);
                // An invoice (01) still goes out under the 4.2 schema, while the ticket below uses
                // 4.4.
                var xml = XElement.Parse(Aceptado(ce.IdComprobanteElectronico, "https://tribunet.hacienda.go.cr/docs/esquemas/2017/v4.2/facturaElectronica").XML);
                Assert.Equal(new[] { "Café “Especial”", "" }, Valores(xml, "Detalle"));
                var leida = facturas.Obtener(new Factura { IdFactura = factura.IdFactura });
                // Once accepted, the invoice stores state "03", the clave and the number, and is
                // no longer pending.
                Assert.Equal(("03", ce.Clave, numero, (bool?)false), (leida.EstadoHacienda, leida.Clave, leida.NumeroComprobanteElectronico, leida.PedienteEnviarHacienda));

                var tiquete = AyudaComprobantes.Venta("04", idItem);
                ce = ln.RegistrarComprobanteElectronico(tiquete, u.ConsecutivoCE(4, 1, DateTime.Now), 4);
                xml = XElement.Parse(Aceptado(ce.IdComprobanteElectronico, V44 + "tiqueteElectronico").XML);
                // 2 x 1130 = 2260, written with five decimals.
                Assert.Equal("2260.00000", Valores(xml, "TotalComprobante").Single());

                // La nota de hoy sobre un tiquete de hace tres días lleva la fecha de hoy en la clave
                tiquete.notaCliente = AyudaComprobantes.Nota("03", tiquete, false);
                tiquete.FechaRegistro = DateTime.Now.AddDays(-3);
                numero = u.ConsecutivoCE(3, 1, DateTime.Now);
                ce = ln.RegistrarComprobanteElectronico(tiquete, numero, 3);
                // Characters 3 to 8 follow "506" and hold the date as ddMMyy.
                Assert.Equal(DateTime.Now.ToString("ddMMyy"), ce.Clave.Substring(3, 6));
                Aceptado(ce.IdComprobanteElectronico, V44 + "notaCreditoElectronica");
                var nota = new NotaClienteLogicaNegocio().Obtener(new NotaCliente { IdNotaCliente = tiquete.notaCliente.IdNotaCliente });
                Assert.Equal(("03", ce.Clave, numero), (nota.EstadoHacienda, nota.Clave, nota.NumeroComprobanteElectronico));

                // Sin token la nota queda pendiente y el tiquete que corrige no cambia
                tiquete.notaCliente = AyudaComprobantes.Nota("03", tiquete, false);
                // A wrong ATV password makes the token fail; the nested using restores the outer
                // emitter afterwards.
                using (AyudaComprobantes.Emisor("otra-clave"))
                {
                    Assert.ThrowsAny<Exception>(() => ln.RegistrarComprobanteElectronico(tiquete, u.ConsecutivoCE(3, 1, DateTime.Now), 3));
                }
                nota = new NotaClienteLogicaNegocio().Obtener(tiquete.notaCliente);
                // The note is left at "02" and pending, while the ticket keeps its "03".
                Assert.Equal(("02", (bool?)true, "03"), (nota.EstadoHacienda, nota.PedienteEnviarHacienda, facturas.Obtener(tiquete).EstadoHacienda));

                // Sin token (contraseña ATV equivocada) la factura queda pendiente y no hay comprobante
                var otra = AyudaComprobantes.Venta("01", idItem);
                using (AyudaComprobantes.Emisor("otra-clave"))
                {
                    // The failure must surface as this exact message.
                    Assert.Equal("Token invalido", Assert.ThrowsAny<Exception>(() => ln.RegistrarComprobanteElectronico(otra, u.ConsecutivoCE(1, 1, DateTime.Now), 1)).Message);
                }
                // No comprobante is stored for the sale.
                Assert.Null(ln.ObtenerPorIdEmitio("01", otra.IdFactura.ToString()));
                leida = facturas.Obtener(new Factura { IdFactura = otra.IdFactura });
                Assert.Equal(("02", (bool?)true), (leida.EstadoHacienda, leida.PedienteEnviarHacienda));
            }
        }

        [Fact]
        public void RegistrarComprobanteElectronico_TiqueteConIvaDevueltoYExoneracionSinTarifa()
        {
            using (AyudaComprobantes.Emisor())
            {
                // Servicio de salud pagado con tarjeta: su IVA se devuelve y se resta del total; la línea exonerada al 0 % va entera a exonerada
                var tiquete = AyudaComprobantes.Venta("04", "02", new FacturaItem { IdItem = AyudaComprobantes.Item(null, true), Cabys = "8612000000000", Cantidad = 1, PrecioSinImpuesto = 1000, ImpuestoPorcentaje = 13, Total = 1130 },
                    new FacturaItem { IdItem = AyudaComprobantes.Item(), Cantidad = 1, PrecioSinImpuesto = 500, ImpuestoPorcentaje = 0, ExoneracionPorcentaje = 13, TipoExoneracion = "04",
                        ExoneracionNumero = "AL-1", ExoneracionFechaEmision = DateTime.Today, Total = 500 });
                var ce = new ComprobanteElectronicoLogicaNegocio().RegistrarComprobanteElectronico(tiquete, new UtilidadesLogicaNegocios().ConsecutivoCE(4, 1, DateTime.Now), 4);
                var xml = XElement.Parse(Aceptado(ce.IdComprobanteElectronico, V44 + "tiqueteElectronico").XML);
                // The 500 exonerated line goes to TotalMercExonerada, and 130 of health-service
                // IVA is returned: 1130 + 500 - 130 = 1500.
                Assert.Equal(new[] { "500.00000", "130.00000", "1500.00000" }, new[] { "TotalMercExonerada", "TotalIVADevuelto", "TotalComprobante" }.Select(n => Valores(xml, n).Single()));
            }
        }

        [Fact]
        public void EnviarFacturasPendientesHacienda_EnviaCadaTipoPendiente()
        {
            var ln = new ComprobanteElectronicoLogicaNegocio();
            var notas = new NotaClienteLogicaNegocio();
            using (AyudaComprobantes.Emisor())
            {
                var factura = AyudaComprobantes.Venta("01", AyudaComprobantes.Item());
                // Moves the sale back three days so the notes' reference date differs from today.
                new UtilidadesLogicaNegocios().ActualizarCampo("Factura", "FechaRegistro = FechaRegistro - interval '3 days'", "IdFactura = " + factura.IdFactura);
                // With electronica true, each note is left with a pending ("05") comprobante.
                var debito = AyudaComprobantes.Nota("02", factura, true);
                var credito = AyudaComprobantes.Nota("03", factura, true);
                var compra = AyudaComprobantes.Compra("3101" + AyudaComprobantes.Digitos(6));
                string proveedor = "3101" + AyudaComprobantes.Digitos(6);
                var pendientes = new[] { ln.ObtenerPorIdEmitio("02", debito.IdNotaCliente.ToString()), ln.ObtenerPorIdEmitio("03", credito.IdNotaCliente.ToString()), compra }
                    .Concat(new[] { "1", "2", "3" }.Select(a => AyudaComprobantes.Leer(AyudaComprobantes.Confirmacion(a, proveedor).IdComprobanteElectronico))).ToList();
                Assert.All(pendientes, x => Assert.Equal("05", x.Estado));

                // A single call must send every pending type.
                new UtilidadesLogicaNegocios().EnviarFacturasPendientesHacienda();

                // One schema per pending item, in the same order as pendientes.
                var esquemas = new[] { "notaDebitoElectronica", "notaCreditoElectronica", "facturaElectronicaCompra", "mensajeReceptor", "mensajeReceptor", "mensajeReceptor" };
                var enviados = pendientes.Select((x, i) => Aceptado(x.IdComprobanteElectronico, V44 + esquemas[i])).ToList();
                // Actions 1, 2 and 3 produce message types 05, 06 and 07.
                Assert.Equal(new[] { "02", "03", "08", "05", "06", "07" }, enviados.Select(x => x.TipoComprobante));
                Assert.All(new[] { debito, credito }, n => Assert.Equal("03", notas.Obtener(n).EstadoHacienda));
                // Las notas llevan la fecha de la factura que corrigen; la compra, su propia actividad; los mensajes receptor, la política de firma 4.4
                DateTime fechaFactura = new FacturaLogicaNegocio().Obtener(factura).FechaRegistro.Value.Date;
                Assert.All(enviados.Take(2), x => Assert.Equal(fechaFactura, DateTime.Parse(Valores(XElement.Parse(x.XML), "FechaEmisionIR").Single()).Date));
                // 561001 is the purchase's own activity, not the emitter's 552005.
                Assert.Equal("561001", Valores(XElement.Parse(enviados[2].XML), "CodigoActividadReceptor").Single());
                // Percent-encoded UTF-8 for the accented word in the signature policy reference.
                Assert.All(enviados.Skip(3), x => Assert.Contains("Resoluci%C3%B3n_General", x.XML));
            }
        }
    }
}
