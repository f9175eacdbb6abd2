using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BelbeFen.PuntoVenta.Entidades;
using LogicaNegocios;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Builds, signs and posts one comprobante by TipoComprobante. Estado ends "01" when the
        /// post is taken or was already received, and "05" when there is no response, a 5xx, 401 or
        /// 403. Any other response gives "03".
        /// </summary>
        public ComprobanteElectronico EnviarComprobanteElectrinico(ComprobanteElectronico comprobanteElectronico, string accessToken)
        {
            object comprobante;
            switch (comprobanteElectronico.TipoComprobante)
            {
                case "01":
                    comprobante = CrearXMLFacturaElectronicaV4_2(comprobanteElectronico);
                    break;
                case "02":
                    comprobante = HaciendaCRI_CrearXML_NotaDebitoElectronicaV4_4(comprobanteElectronico);
                    break;
                case "03":
                    comprobante = HaciendaCRI_CrearXML_NotaCreditoElectronicaV4_4(comprobanteElectronico);
                    break;
                case "04":
                    // IdEmitio must be numeric. The factura is dereferenced without a null check.
                    // Whether the customer has an identification is passed to the ticket builder.
                    Factura factura = new FacturaLogicaNegocio().Obtener(new Factura() { IdFactura = Convert.ToInt32(comprobanteElectronico.IdEmitio) });
                    Cliente receptor = new ClienteLogicaNegocio().Obtener(new Cliente() { IdCliente = factura.IdCliente });
                    comprobante = HaciendaCRI_CrearXML_TiqueteElectronicoV4_4(comprobanteElectronico, receptor != null && !string.IsNullOrEmpty(receptor.Identificacion));
                    break;
                case "08":
                    comprobante = HaciendaCRI_CrearXML_FacturaElectronicaCompraV4_4(comprobanteElectronico);
                    break;
                case "05":
                case "06":
                case "07":
                    // Mensaje receptor: la confirmación (IdEmitio) se arma, firma, envía y consulta allá
                    EnviarConfirmacionComprobanteElectronicoV4_4(comprobanteElectronico, accessToken);
                    // Returns the reloaded record, not the object passed in.
                    return Obtener(comprobanteElectronico);
                default:
                    throw new Exception("Tipo de comprobante electrónico no soportado: " + comprobanteElectronico.TipoComprobante);
            }

            XmlDocument documento = new XmlDocument();
            // The declaration is added first so that the root serialized through AppendChild
            // follows it. InnerXml therefore starts with the UTF-8 declaration.
            documento.InsertBefore(documento.CreateXmlDeclaration("1.0", "UTF-8", null), documento.DocumentElement);
            using (XmlWriter writer = documento.CreateNavigator().AppendChild())
            {
                new XmlSerializer(comprobante.GetType()).Serialize(writer, comprobante);
            }
            // Signing happens on the DOM before the XML is stored and encoded. Any change made
            // after this point would invalidate the signature.
            documento = FirmarDocuemtoFacturaElectronica_V4_4(documento, comprobanteElectronico);
            comprobanteElectronico.XML = documento.InnerXml;
            ModificarXML(comprobanteElectronico);

            // Fecha must have a value. "zzz" adds the offset, giving a time part like
            // 14:05:09-06:00.
            JObject envio = new JObject
            {
                ["clave"] = comprobanteElectronico.Clave,
                ["fecha"] = comprobanteElectronico.Fecha.Value.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture)
            };
            // Identification is read from the signed XML so the JSON matches the document. A
            // document without a Receptor leaves the "receptor" key out.
            foreach (string parte in new[] { "Emisor", "Receptor" })
            {
                XmlElement identificacion = documento.DocumentElement[parte]?["Identificacion"];
                if (identificacion != null)
                {
                    envio[parte.ToLower()] = new JObject
                    {
                        ["tipoIdentificacion"] = identificacion["Tipo"]?.InnerText,
                        ["numeroIdentificacion"] = identificacion["Numero"]?.InnerText
                    };
                }
            }
            envio["comprobanteXml"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(documento.InnerXml));

            HttpResponseMessage respuesta = null;
            try
            {
                using (HttpClient cliente = ClienteHacienda(accessToken))
                {
                    // .Result blocks and wraps transport failures in AggregateException. That
                    // exception is caught below and leaves respuesta null. Other exception types
                    // propagate.
                    respuesta = cliente.PostAsync(DireccionRecepcion(), new StringContent(JsonConvert.SerializeObject(envio), Encoding.UTF8, "application/json")).Result;
                }
            }
            catch (AggregateException)
            {
                // Sin conexión con Hacienda: queda pendiente de enviar
            }

            IEnumerable<string> causa;
            // A rejection whose X-Error-Cause says it was already received counts as success, so
            // resending the same Clave ends in "01".
            if (respuesta != null && (respuesta.IsSuccessStatusCode
                || respuesta.Headers.TryGetValues("X-Error-Cause", out causa) && string.Join(" ", causa).Contains("ya fue recibido anteriormente")))
            {
                comprobanteElectronico.Estado = "01";
            }
            else if (respuesta == null || (int)respuesta.StatusCode >= 500 || respuesta.StatusCode == HttpStatusCode.Unauthorized || respuesta.StatusCode == HttpStatusCode.Forbidden)
            {
                // "05" covers failures worth retrying: no connection, server errors and token
                // problems.
                comprobanteElectronico.Estado = "05";
            }
            else
            {
                // Any other non-success status is treated as a rejection.
                comprobanteElectronico.Estado = "03";
            }
            // Estado is saved before the status query, so a failing query still leaves "01"
            // stored.
            new UtilidadesLogicaNegocios().ActualizarCampo("ComprobanteElectronico", "Estado = '" + comprobanteElectronico.Estado + "'",
                "IdComprobanteElectronico = " + comprobanteElectronico.IdComprobanteElectronico);

            if (comprobanteElectronico.Estado == "01")
            {
                try
                {
                    // respuesta is non-null here. Without a Location header the URL is built from
                    // the Clave.
                    CosultarEstadoComprobanteEletronico(accessToken, comprobanteElectronico, respuesta.Headers.Location?.OriginalString);
                }
                catch (Exception)
                {
                    // Sigue en "01": la consulta de pendientes lo vuelve a pedir
                }
            }
            else if (comprobanteElectronico.Estado == "03")
            {
                // A rejected post updates the source document immediately; "01" waits for the
                // query.
                ActualizarEstadoHaciendaDocumento(comprobanteElectronico);
            }
            return comprobanteElectronico;
        }

        /// <summary>
        /// Estado changes only on a final ind-estado: "aceptado" → "02", "rechazado" or "error" →
        /// "03". A non-success HTTP status or a non-final state returns without saving.
        /// </summary>
        public void CosultarEstadoComprobanteEletronico(string accessToken, ComprobanteElectronico comprobanteElectronico, string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                // El mensaje receptor se consulta por la clave del comprobante recibido y su propio consecutivo
                int tipo = Convert.ToInt32(comprobanteElectronico.TipoComprobante);
                // This relies on DireccionRecepcion ending in "/". For types 5–7 the URL ends in
                // Clave + "-" + NumeroConsecutivo. Convert.ToInt32 throws FormatException for a
                // non-numeric TipoComprobante.
                url = DireccionRecepcion() + comprobanteElectronico.Clave + (tipo >= 5 && tipo <= 7 ? "-" + comprobanteElectronico.NumeroConsecutivo : "");
            }
            JObject respuesta;
            using (HttpClient cliente = ClienteHacienda(accessToken))
            using (HttpResponseMessage mensaje = cliente.GetAsync(url).Result)
            {
                if (!mensaje.IsSuccessStatusCode)
                {
                    return;
                }
                respuesta = JObject.Parse(mensaje.Content.ReadAsStringAsync().Result);
            }

            // "recibido" o "procesando": sigue en "01"
            string indEstado = ((string)respuesta["ind-estado"] ?? "").ToLower();
            // Lowercasing makes the match ignore case. A missing ind-estado becomes "" and returns
            // early.
            if (indEstado != "aceptado" && indEstado != "rechazado" && indEstado != "error")
            {
                return;
            }
            comprobanteElectronico.Estado = indEstado == "aceptado" ? "02" : "03";
            string campos = "Estado = '" + comprobanteElectronico.Estado + "'";
            string respuestaXml = (string)respuesta["respuesta-xml"];
            if (!string.IsNullOrEmpty(respuestaXml))
            {
                // The response XML arrives as base64 UTF-8. A leading BOM is trimmed so the stored
                // text starts at the declaration.
                comprobanteElectronico.XMLRespuesta = Encoding.UTF8.GetString(Convert.FromBase64String(respuestaXml)).TrimStart('\uFEFF');
                campos += ", XMLRespuesta = '" + EscaparSql(comprobanteElectronico.XMLRespuesta) + "'";
            }
            new UtilidadesLogicaNegocios().ActualizarCampo("ComprobanteElectronico", campos, "IdComprobanteElectronico = " + comprobanteElectronico.IdComprobanteElectronico);
            ActualizarEstadoHaciendaDocumento(comprobanteElectronico);
        }

        /// <summary>
        /// refresh_token is sent only when one is found for the access token. The response status
        /// is not examined.
        /// </summary>
        public void HaciendaCRI_Desconectar(string accessToken)
        {
            string clienteId;
            string direccion = TokenHacienda.DireccionIdP("logout", out clienteId);
            Dictionary<string, string> datos = new Dictionary<string, string> { { "client_id", clienteId } };
            string refresco = TokenHacienda.ObtenerRefreshToken(accessToken);
            if (refresco != null)
            {
                datos.Add("refresh_token", refresco);
            }
            try
            {
                using (HttpClient cliente = ClienteHacienda(accessToken))
                using (cliente.PostAsync(direccion, new FormUrlEncodedContent(datos)).Result)
                {
                }
            }
            catch (AggregateException)
            {
                // Sin conexión: la sesión vence sola en el IdP
            }
        }

        // CABYS de 13 dígitos con los ceros a la izquierda que se pierden al guardarlo como número; sin código no se envía
        private string LlenarCodigoCabys(string codigoCabys)
        {
            // Example: "12345" → "0000000012345". Codes of 13 or more characters are unchanged.
            return string.IsNullOrEmpty(codigoCabys) ? null : codigoCabys.PadLeft(13, '0');
        }

        // Código de actividad de 6 caracteres con sus ceros a la izquierda
        private string LlenarCodigoActividad(string codigoActividad)
        {
            // Null or empty is returned as is. Otherwise the code is trimmed and padded, e.g.
            // "4721" → "004721" and "   " → "000000".
            return string.IsNullOrEmpty(codigoActividad) ? codigoActividad : codigoActividad.Trim().PadLeft(6, '0');
        }

        // EstadoHacienda de la factura o nota como RegistrarComprobanteElectronico: '03' enviado sin rechazo, '05' rechazado
        private void ActualizarEstadoHaciendaDocumento(ComprobanteElectronico comprobanteElectronico)
        {
            string tipo = comprobanteElectronico.TipoComprobante;
            // Only types "01"/"04" (Factura) and "02"/"03" (NotaCliente) update a table; other
            // types change nothing. IdEmitio must be numeric.
            string tabla = tipo == "01" || tipo == "04" ? "Factura" : tipo == "02" || tipo == "03" ? "NotaCliente" : null;
            if (tabla != null)
            {
                new UtilidadesLogicaNegocios().ActualizarCampo(tabla, "EstadoHacienda = '" + (comprobanteElectronico.Estado == "03" ? "05" : "03") + "', PedienteEnviarHacienda= 0",
                    "Id" + tabla + " = " + Convert.ToInt32(comprobanteElectronico.IdEmitio));
            }
        }

        private static string DireccionRecepcion()
        {
            // The environment is decided on every call. The trailing "/" lets the Clave be
            // appended directly.
            return TokenHacienda.Produccion() ? "https://api.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/"
                : "https://api-sandbox.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/";
        }

        private static HttpClient ClienteHacienda(string accessToken)
        {
            // Every call builds a new client with Accept and Bearer headers; callers dispose it.
            HttpClient cliente = Comun.Utilidades.ObtenerHttpClient();
            cliente.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            cliente.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            return cliente;
        }
    }
}
