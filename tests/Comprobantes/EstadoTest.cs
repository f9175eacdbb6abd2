using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using Xunit;

namespace PuntoVenta.Tests
{
    public class EstadoTest
    {
        // Hacienda tiene recibido bajo esa clave el XML dado (aquí uno alterado después de firmado)
        static void Recibido(string clave, string xml)
        {
            // Each call obtains a new token, and the bearer header below is only valid for this
            // request.
            var token = new TokenHacienda();
            token.GetTokenHacienda("usuario-atv", "clave-atv");
            using (HttpClient cliente = Comun.Utilidades.ObtenerHttpClient())
            {
                cliente.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.accessToken);
                // The XML travels base64-encoded from its UTF-8 bytes. The body is built by
                // concatenation, so clave must not contain quotes.
                string json = "{\"clave\":\"" + clave + "\",\"fecha\":\"" + DateTime.Now.ToString("s") + "\",\"emisor\":{\"tipoIdentificacion\":\"02\","
                    + "\"numeroIdentificacion\":\"3101123456\"},\"comprobanteXml\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)) + "\"}";
                // The call blocks on .Result, so the test waits until Hacienda has taken the
                // document.
                var respuesta = cliente.PostAsync("https://api-sandbox.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/", new StringContent(json, Encoding.UTF8, "application/json")).Result;
                // Only a 202 means Hacienda queued the document under that clave. Any other status
                // stops the test before the query runs.
                Assert.Equal(HttpStatusCode.Accepted, respuesta.StatusCode);
            }
        }

        [Fact]
        public void ConsultarComprobantesPendiente_GuardaElVeredictoDeHacienda()
        {
            var u = new UtilidadesLogicaNegocios();
            using (AyudaComprobantes.Emisor())
            {
                int idItem = AyudaComprobantes.Item();
                var venta = AyudaComprobantes.Venta("04", idItem);
                // Registered normally and then reset to the sent, no-answer state. The query must
                // fetch its verdict again.
                var aceptado = new ComprobanteElectronicoLogicaNegocio().RegistrarComprobanteElectronico(venta, u.ConsecutivoCE(4, 1, DateTime.Now), 4);
                // Enviado sin respuesta aún (la consulta tras el envío falló)
                u.ActualizarCampo("ComprobanteElectronico", "Estado = '01', XMLRespuesta = null", "IdComprobanteElectronico = " + aceptado.IdComprobanteElectronico);
                var alterada = AyudaComprobantes.Venta("04", idItem);
                var rechazado = AyudaComprobantes.Nuevo("04", alterada.IdFactura, DateTime.Now, "01");
                // The signed XML of the first receipt, with only the clave swapped. The content no
                // longer matches its signature, so Hacienda rejects it because of the signature.
                Recibido(rechazado.Clave, AyudaComprobantes.Leer(aceptado.IdComprobanteElectronico).XML.Replace(aceptado.Clave, rechazado.Clave));
                // Registered locally but never posted to Hacienda.
                var perdido = AyudaComprobantes.Nuevo("04", venta.IdFactura, DateTime.Now, "01");

                // A single pass has to settle all three pending receipts: accepted, rejected and
                // unknown.
                u.ConsultarComprobantesPendiente();

                EnvioTest.Aceptado(aceptado.IdComprobanteElectronico, EnvioTest.V44 + "tiqueteElectronico");
                var leido = AyudaComprobantes.Leer(rechazado.IdComprobanteElectronico);
                var respuesta = XElement.Parse(leido.XMLRespuesta).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
                // A rejection stores state "03", and the stored reply carries Mensaje "3" and this
                // receipt's own clave.
                Assert.Equal(("03", rechazado.Clave, "3"), (leido.Estado, respuesta["Clave"], respuesta["Mensaje"]));
                Assert.Contains("firma", respuesta["DetalleMensaje"]);
                // The rejection also reaches the invoice, whose EstadoHacienda becomes "05".
                Assert.Equal("05", new FacturaLogicaNegocio().Obtener(alterada).EstadoHacienda);
                // Hacienda no lo conoce: sigue enviado
                Assert.Equal("01", AyudaComprobantes.Leer(perdido.IdComprobanteElectronico).Estado);
            }
        }
    }
}
