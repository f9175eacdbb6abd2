using BelbeFen.PuntoVenta.Entidades;
using LogicaNegocios;
using System.Data;
using System.Linq;
using Comun;
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;
using FacturaElectronicaV_4_2;
using ActiveUp.Net.Mail;
using System.Xml.Linq;
using FirmaXadesNet;
using FirmaXadesNet.Crypto;
using FirmaXadesNet.Signature.Parameters;
using System.Security.Cryptography.X509Certificates;
using System.Web.Script.Serialization;
using System.Xml.Schema;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Sends the receiver's confirmation message in v4.4. It builds the XML, signs it, posts it
        /// as JSON and records the outcome. Nothing happens when accessToken is null or empty.
        /// Emitter 1 supplies the activity code, while signing uses IdEmisorCE, falling back to 1.
        /// </summary>
        public void EnviarConfirmacionComprobanteElectronicoV4_4(Entidades.ComprobanteElectronico comprobanteElectronico, string accessToken)
        {
            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            EmisorFacturaElectronica emisor = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica()
            {
                IdEmisorFacturaElectronica = 1
            });
            try
            {
                if (!string.IsNullOrEmpty(accessToken))
                {
                    #region Crear XML

                    //Se crear un documento que contendra el comprobante elecronico a enviar
                    XmlDocument documentoEnviar = new XmlDocument();

                    //Se crea la delcaracion del Document,
                    XmlDeclaration declaracion;
                    declaracion = documentoEnviar.CreateXmlDeclaration("1.0", "UTF-8", null);

                    //Add the new node to the document.
                    XmlElement root = documentoEnviar.DocumentElement;
                    // The document has no element yet, so root is null and the declaration is
                    // appended as the only child. The serialized message is appended after it,
                    // which keeps the declaration first.
                    documentoEnviar.InsertBefore(declaracion, root);

                    Entidades.ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico = null;

                    ConfirmacionComprobanteElectronicoLogicaNegocio confirmacionComprobanteElectronicoLogicaNegocio = new ConfirmacionComprobanteElectronicoLogicaNegocio();
                    // The confirmation row is looked up with IdEmitio as its id, and a null
                    // converts to 0. The row must exist, since the message builder and the
                    // Location update read its fields.
                    confirmacionComprobanteElectronico = confirmacionComprobanteElectronicoLogicaNegocio.Obtener(new Entidades.ConfirmacionComprobanteElectronico()
                    {
                        IdConfirmacionComprobanteElectronico = Convert.ToInt32(comprobanteElectronico.IdEmitio)
                    });

                    //Llenar datos del 
                    FacturaElectronicaV_4_4.MensajeReceptor mensajeReceptor = new FacturaElectronicaV_4_4.MensajeReceptor();
                    mensajeReceptor = CrearEstructuraMensajeReceptorV4_4(comprobanteElectronico, confirmacionComprobanteElectronico, emisor.CodigoActividad);

                    //Agregar el factura electronica al documento
                    using (XmlWriter writer = documentoEnviar.CreateNavigator().AppendChild())
                    {
                        // Writing through the appended navigator makes the serialized message the
                        // document element, placed after the declaration.
                        XmlSerializer x = new XmlSerializer(typeof(FacturaElectronicaV_4_4.MensajeReceptor));
                        x.Serialize(writer, mensajeReceptor);
                    }

                    #endregion Crear XML

                    #region Firmar XML

                    // The stored XML and the base64 payload are both taken from the signed
                    // document. Any change to documentoEnviar after this point would not be
                    // covered by the signature.
                    documentoEnviar = FirmarDocuemtoFacturaElectronica_V4_4(documentoEnviar, comprobanteElectronico);

                    comprobanteElectronico.XML = documentoEnviar.InnerXml;

                    #endregion Firmar XML

                    #region Subir XML a Hacienda

                    string cadenaFinal = string.Empty;
                    cadenaFinal = CadenaConfirmarComprobanteReceptor(comprobanteElectronico, documentoEnviar, confirmacionComprobanteElectronico);

                    ModificarXML(comprobanteElectronico);

                    //Crear el cliente HTTP
                    var client = Comun.Utilidades.ObtenerHttpClient();

                    // ServicePointManager settings apply to the whole process, not only to this
                    // client.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    ////Quitar el header del Json 'application/json'
                    client.DefaultRequestHeaders.Accept.Clear();
                    // Clearing first leaves a single Accept value even if the returned client
                    // already carried one.
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    //Agregar el token de seguirdad basado en el encabezado 'accessToken'
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    // Parameter 3 selects the environment. Only the exact string "1" posts to
                    // production; a missing row or any other value goes to the sandbox.
                    Entidades.Parametro parametroProductivo = parametroLogicaNegocio.Obtener(new Entidades.Parametro() { IdParametro = 3 });
                    //Establecer la url a la cual se le hará la peticion POST
                    string urlHaciendaConsulta = "";
                    if (parametroProductivo != null && parametroProductivo.Valor == "1")
                    {
                        urlHaciendaConsulta = "https://api.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/";
                    }
                    else
                    {
                        urlHaciendaConsulta = "https://api-sandbox.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/";
                    }

                    // The post is not awaited. Reading response.Result below blocks until it
                    // completes, and a transport failure surfaces there as an AggregateException.
                    var response = client.PostAsync(urlHaciendaConsulta, new StringContent(cadenaFinal, Encoding.UTF8, "application/json"));

                    var utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();

                    if (!response.Result.IsSuccessStatusCode) //400?
                    {
                        var reasonPhrase = response.Result.ReasonPhrase;

                        var cabCause = "";
                        try
                        {
                            // When X-Error-Cause is absent, GetValues throws
                            // InvalidOperationException and cabCause stays empty, so only
                            // reasonPhrase is tested below.
                            cabCause = reasonPhrase + response.Result.Headers.GetValues("X-Error-Cause").ToArray()[0];
                        }
                        catch (Exception ex) { }

                        // A duplicate submission is marked as sent ('01') before throwing. The
                        // caller sees an error, but the row is already in the sent state.
                        if (cabCause.Contains("ya fue recibido anteriormente"))
                        {
                            utilidadesLogicaNegocios.ActualizarCampo("ComprobanteElectronico", "Estado = '01'",
                                "IdComprobanteElectronico = " + comprobanteElectronico.IdComprobanteElectronico);
                            throw new Exception("ya fue recibido anteriormente");
                        }

                        // These are case-sensitive substring matches for gateway, authorization
                        // and availability failures, and any match gives the retry-later message.
                        // Every other failure passes the raw cause text through.
                        if (cabCause.Contains("Bad Gateway") ||
                            reasonPhrase.Contains("Bad Gateway") ||
                            cabCause.Contains("Internal Server Error") ||
                            reasonPhrase.Contains("Internal Server Error") ||
                            reasonPhrase.Contains("Forbidden") ||
                            reasonPhrase.Contains("Unauthorized") ||
                            cabCause.Contains("Unauthorized") ||
                            reasonPhrase.Contains("Time-out") ||
                            cabCause.Contains("Time-out") ||
                            reasonPhrase.Contains("Origin Error") ||
                            cabCause.Contains("Origin Error") ||
                            reasonPhrase.Contains("Server Unavailable") ||
                            cabCause.Contains("Server Unavailable") ||
                            reasonPhrase.Contains("Unavailable") ||
                            cabCause.Contains("Unavailable") ||
                            reasonPhrase.Contains("Service Unavailable")
                            )
                        {
                            throw new Exception("Hacienda no responde, intente subir el comprobante en otro momento.");
                        }

                        throw new Exception("Hacienda no responde," + cabCause);

                    }
                    else
                    {
                        try
                        {
                            //Se realiza la peticion y guardar el comprobante electronico
                            utilidadesLogicaNegocios.ActualizarCampo("ComprobanteElectronico", "Estado = '01'",
                                "IdComprobanteElectronico = " + comprobanteElectronico.IdComprobanteElectronico);

                            // Location holds the URL used to poll the processing state. Single
                            // quotes are doubled because the value is placed inside a quoted SQL
                            // literal.
                            string uriGet = response.Result.Headers.GetValues("Location").ToArray()[0];
                            //Guardar Estado en la Base de Datos           
                            utilidadesLogicaNegocios.ActualizarCampo("ConfirmacionComprobanteElectronico", "urlReceptor = '" + uriGet.Replace("'", "''") + "'",
                                "IdConfirmacionComprobanteElectronico = " + confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico);
                            CosultarEstadoComprobanteEletronico(accessToken, comprobanteElectronico, uriGet);
                        }
                        catch (Exception ex) { }
                    }
                    #endregion Subir XML a Hacienda
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Método que mapea los datos de un comprobante electrónico a la estructura de un mensaje receptor.
        /// </summary>
        /// <param name="comprobanteElectronico">Objeto de tipo ComprobanteElectronico que almacena los datos del comprobante electrónico.</param>
        public MensajeReceptor CrearEstructuraMensajeReceptor(Entidades.ComprobanteElectronico comprobanteElectronico, Entidades.ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico)
        {
            // TipoComprobante 5 maps to Item1 / "Comprobante Aceptado" and 6 to Item2 /
            // "Comprobante Aceptado Parcial". Every other number maps to Item3 / "Comprobante
            // Rechazado". Both switches must stay in step so Mensaje and DetalleMensaje agree.
            string Mensaje;
            switch (Convert.ToInt32(comprobanteElectronico.TipoComprobante))
            {
                case 6:
                    Mensaje = "Item2";
                    break;

                case 5:
                    Mensaje = "Item1";
                    break;

                default:
                    Mensaje = "Item3";
                    break;
            }

            string DetalleMensaje;
            switch (Convert.ToInt32(comprobanteElectronico.TipoComprobante))
            {
                case 6:
                    DetalleMensaje = "Comprobante Aceptado Parcial";
                    break;

                case 5:
                    DetalleMensaje = "Comprobante Aceptado";
                    break;

                default:
                    DetalleMensaje = "Comprobante Rechazado";
                    break;
            }

            string numeroCedulaReceptor = confirmacionComprobanteElectronico.ReceptorIdentificacion;

            // Missing totals become 0. That formats as ".00000", because "#" drops a zero integer
            // part.
            decimal MontoTotalImpuesto = !confirmacionComprobanteElectronico.TotalImpuesto.HasValue ? 0 : confirmacionComprobanteElectronico.TotalImpuesto.Value;
            decimal TotalFactura = !confirmacionComprobanteElectronico.TotalComprobante.HasValue ? 0 : confirmacionComprobanteElectronico.TotalComprobante.Value;

            // Fecha must be set, or .Value throws InvalidOperationException.
            return new MensajeReceptor
            {
                Clave = confirmacionComprobanteElectronico.Clave,
                NumeroCedulaEmisor = confirmacionComprobanteElectronico.IdentificacionProveedor,
                FechaEmisionDoc = comprobanteElectronico.Fecha.Value,
                Mensaje = (MensajeReceptorMensaje)Enum.Parse(typeof(MensajeReceptorMensaje), Mensaje),
                DetalleMensaje = DetalleMensaje,
                MontoTotalImpuesto = MontoTotalImpuesto.ToString("#.00000", CultureInfo.InvariantCulture),
                MontoTotalImpuestoSpecified = true,
                TotalFactura = TotalFactura.ToString("#.00000", CultureInfo.InvariantCulture),
                NumeroCedulaReceptor = numeroCedulaReceptor,
                NumeroConsecutivoReceptor = comprobanteElectronico.NumeroConsecutivo
            };
        }

        /// <summary>
        /// Método que mapea los datos de un comprobante electrónico a la estructura de un mensaje receptor.
        /// </summary>
        /// <param name="comprobanteElectronico">Objeto de tipo ComprobanteElectronico que almacena los datos del comprobante electrónico.</param>
        public FacturaElectronicaV_4_3.MensajeReceptor CrearEstructuraMensajeReceptorV4_3(Entidades.ComprobanteElectronico comprobanteElectronico, Entidades.ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico, string codigoActividad)
        {
            // The mapping is the same as in CrearEstructuraMensajeReceptor. Keep the three copies
            // aligned.
            string Mensaje;
            switch (Convert.ToInt32(comprobanteElectronico.TipoComprobante))
            {
                case 6:
                    Mensaje = "Item2";
                    break;

                case 5:
                    Mensaje = "Item1";
                    break;

                default:
                    Mensaje = "Item3";
                    break;
            }

            string DetalleMensaje;
            switch (Convert.ToInt32(comprobanteElectronico.TipoComprobante))
            {
                case 6:
                    DetalleMensaje = "Comprobante Aceptado Parcial";
                    break;

                case 5:
                    DetalleMensaje = "Comprobante Aceptado";
                    break;

                default:
                    DetalleMensaje = "Comprobante Rechazado";
                    break;
            }

            string numeroCedulaReceptor = confirmacionComprobanteElectronico.ReceptorIdentificacion;

            decimal MontoTotalImpuesto = !confirmacionComprobanteElectronico.TotalImpuesto.HasValue ? 0 : confirmacionComprobanteElectronico.TotalImpuesto.Value;
            decimal TotalFactura = !confirmacionComprobanteElectronico.TotalComprobante.HasValue ? 0 : confirmacionComprobanteElectronico.TotalComprobante.Value;
            // CondicionImpuesto defaults to "01". The stored code is prefixed with "Item" and
            // parsed, e.g. "03" -> Item03, so an unknown or differently padded code makes
            // Enum.Parse throw ArgumentException.
            string MensajeReceptorCondicionImpuestoItem = string.IsNullOrEmpty(confirmacionComprobanteElectronico.CondicionImpuesto) ? "01" : confirmacionComprobanteElectronico.CondicionImpuesto;
            return new FacturaElectronicaV_4_3.MensajeReceptor
            {
                Clave = confirmacionComprobanteElectronico.Clave,
                NumeroCedulaEmisor = confirmacionComprobanteElectronico.IdentificacionProveedor,
                CodigoActividad = LlenarCodigoActividad(codigoActividad),
                FechaEmisionDoc = comprobanteElectronico.Fecha.Value,
                Mensaje = (FacturaElectronicaV_4_3.MensajeReceptorMensaje)Enum.Parse(typeof(FacturaElectronicaV_4_3.MensajeReceptorMensaje), Mensaje),
                DetalleMensaje = DetalleMensaje,
                MontoTotalImpuesto = MontoTotalImpuesto.ToString("#.00000", CultureInfo.InvariantCulture),
                MontoTotalImpuestoSpecified = true,
                TotalFactura = TotalFactura.ToString("#.00000", CultureInfo.InvariantCulture),
                NumeroCedulaReceptor = numeroCedulaReceptor,
                NumeroConsecutivoReceptor = comprobanteElectronico.NumeroConsecutivo,
                CondicionImpuesto = (FacturaElectronicaV_4_3.MensajeReceptorCondicionImpuesto)Enum.Parse(typeof(FacturaElectronicaV_4_3.MensajeReceptorCondicionImpuesto), "Item" + MensajeReceptorCondicionImpuestoItem),
            };
        }

        /// <summary>
        /// Método que mapea los datos de un comprobante electrónico a la estructura de un mensaje receptor.
        /// </summary>
        /// <param name="comprobanteElectronico">Objeto de tipo ComprobanteElectronico que almacena los datos del comprobante electrónico.</param>
        public FacturaElectronicaV_4_4.MensajeReceptor CrearEstructuraMensajeReceptorV4_4(Entidades.ComprobanteElectronico comprobanteElectronico, Entidades.ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico, string codigoActividad)
        {
            // The mapping is the same as in the older versions: 5 accepted, 6 partially accepted,
            // anything else rejected.
            string Mensaje;
            switch (Convert.ToInt32(comprobanteElectronico.TipoComprobante))
            {
                case 6:
                    Mensaje = "Item2";
                    break;

                case 5:
                    Mensaje = "Item1";
                    break;

                default:
                    Mensaje = "Item3";
                    break;
            }

            string DetalleMensaje;
            switch (Convert.ToInt32(comprobanteElectronico.TipoComprobante))
            {
                case 6:
                    DetalleMensaje = "Comprobante Aceptado Parcial";
                    break;

                case 5:
                    DetalleMensaje = "Comprobante Aceptado";
                    break;

                default:
                    DetalleMensaje = "Comprobante Rechazado";
                    break;
            }

            string numeroCedulaReceptor = confirmacionComprobanteElectronico.ReceptorIdentificacion;

            // In v4.4 these totals are assigned as decimals, not as "#.00000" strings, so their
            // text form is left to the XmlSerializer.
            decimal MontoTotalImpuesto = !confirmacionComprobanteElectronico.TotalImpuesto.HasValue ? 0 : confirmacionComprobanteElectronico.TotalImpuesto.Value;
            decimal TotalFactura = !confirmacionComprobanteElectronico.TotalComprobante.HasValue ? 0 : confirmacionComprobanteElectronico.TotalComprobante.Value;
            // The rule is the same as in v4.3: the code defaults to "01" and must match an ItemNN
            // member.
            string MensajeReceptorCondicionImpuestoItem = string.IsNullOrEmpty(confirmacionComprobanteElectronico.CondicionImpuesto) ? "01" : confirmacionComprobanteElectronico.CondicionImpuesto;
            return new FacturaElectronicaV_4_4.MensajeReceptor
            {
                Clave = confirmacionComprobanteElectronico.Clave,
                NumeroCedulaEmisor = confirmacionComprobanteElectronico.IdentificacionProveedor,
                CodigoActividad = LlenarCodigoActividad(codigoActividad),
                FechaEmisionDoc = comprobanteElectronico.Fecha.Value,
                Mensaje = (FacturaElectronicaV_4_4.MensajeReceptorMensaje)Enum.Parse(typeof(FacturaElectronicaV_4_4.MensajeReceptorMensaje), Mensaje),
                DetalleMensaje = DetalleMensaje,
                MontoTotalImpuesto = MontoTotalImpuesto,
                MontoTotalImpuestoSpecified = true,
                TotalFactura = TotalFactura,
                NumeroCedulaReceptor = numeroCedulaReceptor,
                NumeroConsecutivoReceptor = comprobanteElectronico.NumeroConsecutivo,
                CondicionImpuesto = (FacturaElectronicaV_4_4.MensajeReceptorCondicionImpuesto)Enum.Parse(typeof(FacturaElectronicaV_4_4.MensajeReceptorCondicionImpuesto), "Item" + MensajeReceptorCondicionImpuestoItem),
            };
        }

        /// <summary>
        /// Método que forma la cadena que se subirá a Hacienda confirmando la recepción del comprobante electrónico.
        /// </summary>
        /// <param name="objComprobanteElectronicoCRI">Objeto de tipo ComprobanteElectronico que almacena los datos del comprobante electrónico.</param>
        /// <param name="confirmacionComprobanteElectronico">Objeto de tipo ConfirmacionComprobanteElectronico que almacena los datos del comprobante de confirmación.</param> 
        private string CadenaConfirmarComprobanteReceptor(Entidades.ComprobanteElectronico objComprobanteElectronicoCRI, XmlDocument documentoXml, Entidades.ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico)
        {
            //Os datos necesarios para crear el archivo txt lo que se envía en los datos del POST
            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            // The sender identification always comes from emitter 1, which is independent of the
            // IdEmisorCE used when signing.
            EmisorFacturaElectronica emisor = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica()
            {
                IdEmisorFacturaElectronica = 1
            });

            EsquemaComprobanteReceptorCRI esquemaComprobanteReceptorCRI = new EsquemaComprobanteReceptorCRI();
            esquemaComprobanteReceptorCRI.clave = objComprobanteElectronicoCRI.Clave;

            // "zzz" appends the local offset as +hh:mm. Fecha must be set, or .Value throws.
            esquemaComprobanteReceptorCRI.fecha = objComprobanteElectronicoCRI.Fecha.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
            // The UTF-8 bytes match the encoding declared in the document.
            byte[] bytesXml = Encoding.UTF8.GetBytes(documentoXml.InnerXml);
            esquemaComprobanteReceptorCRI.comprobanteXml = Convert.ToBase64String(bytesXml);

            esquemaComprobanteReceptorCRI.emisor = new EsquemaComprobanteReceptorCRI.EmisorType();
            esquemaComprobanteReceptorCRI.emisor.tipoIdentificacion = emisor.TipoIdentificacion;
            esquemaComprobanteReceptorCRI.emisor.numeroIdentificacion = emisor.Identificacion;

            // A receptor block is sent only when ReceptorIdentificacion is present. If a foreign
            // identification is also set, it replaces the local one with type "05". Otherwise
            // receptor stays null and is serialized as null.
            if (!string.IsNullOrEmpty(confirmacionComprobanteElectronico.ReceptorIdentificacion))
            {
                if (!string.IsNullOrEmpty(confirmacionComprobanteElectronico.ReceptorIdentificacionExtranjero))
                {
                    esquemaComprobanteReceptorCRI.receptor = new EsquemaComprobanteReceptorCRI.ReceptorType();
                    esquemaComprobanteReceptorCRI.receptor.tipoIdentificacion = "05";
                    esquemaComprobanteReceptorCRI.receptor.numeroIdentificacion = confirmacionComprobanteElectronico.ReceptorIdentificacionExtranjero;
                }
                else
                {
                    esquemaComprobanteReceptorCRI.receptor = new EsquemaComprobanteReceptorCRI.ReceptorType();
                    esquemaComprobanteReceptorCRI.receptor.tipoIdentificacion = confirmacionComprobanteElectronico.ReceptorTipoIdentificacion;
                    esquemaComprobanteReceptorCRI.receptor.numeroIdentificacion = confirmacionComprobanteElectronico.ReceptorIdentificacion;
                }
            }
            // When there is no consecutive number, consecutivoReceptor keeps its default value.
            if (!string.IsNullOrEmpty(objComprobanteElectronicoCRI.NumeroConsecutivo))
            {
                esquemaComprobanteReceptorCRI.consecutivoReceptor = objComprobanteElectronicoCRI.NumeroConsecutivo;
            }

            // JavaScriptSerializer uses member names as written, so the lowercase names on
            // EsquemaComprobanteReceptorCRI become the JSON keys.
            return new JavaScriptSerializer().Serialize(esquemaComprobanteReceptorCRI);
        }

        /// <summary>
        /// This is the older enveloped XAdES signature, where the signature is placed inside the
        /// document. The policy digest is SHA-1, and the library defaults are used for the
        /// signature and reference digests. PolicyHash must be the digest of the document named by
        /// PolicyIdentifier, so changing one requires changing the other.
        /// </summary>
        private XmlDocument FirmarDocuemtoFacturaElectronica(XmlDocument documentoXml, Entidades.ComprobanteElectronico comprobanteElectronico)
        {
            XadesService xadesService = new XadesService();

            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            Entidades.EmisorFacturaElectronica parametrosCertificado = emisorFacturaElectronicaLogicaNegocio.Obtener(new Entidades.EmisorFacturaElectronica()
            {
                IdEmisorFacturaElectronica = comprobanteElectronico.IdEmisorCE ?? 1
            });

            // The certificate is loaded outside the try. A wrong pin or unreadable key therefore
            // surfaces as the cryptographic exception itself, not the wrapped signing error.
            X509Certificate2 cert = new X509Certificate2(parametrosCertificado.LlaveCriptograficaATV, parametrosCertificado.Pin);

            //Firmar el documento electronico
            try
            {
                SignatureParameters parameters = new SignatureParameters
                {
                    SignaturePolicyInfo = new SignaturePolicyInfo()
                    //Página 18 Política de firma
                    //https://tribunet.hacienda.go.cr/docs/esquemas/2016/v4.2/ResolucionComprobantesElectronicosDGT-R-48-2016_4.2.pdf
                    {
                        PolicyIdentifier = "https://tribunet.hacienda.go.cr/docs/esquemas/2016/v4.2/ResolucionComprobantesElectronicosDGT-R-48-2016_4.2.pdf",
                        PolicyHash = "Ohixl6upD6av8N7pEvDABhEL6hM=" //SHA1
                    },
                    SignaturePackaging = SignaturePackaging.ENVELOPED,
                    DataFormat = new DataFormat(),
                };

                // The signer is attached to the parameters and disposed once signing ends.
                using (Signer signer = parameters.Signer = new Signer(cert))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // With PreserveWhitespace false, Save would indent the output. Setting it
                        // keeps the signed bytes identical to the document's own text.
                        documentoXml.PreserveWhitespace = true;
                        documentoXml.Save(memoryStream);
                        memoryStream.Flush();
                        // The stream is rewound so Sign reads from the beginning.
                        memoryStream.Position = 0;

                        //Firmar electrónicamente el comprobante electrónico
                        SignatureDocument signatureDocument = xadesService.Sign(memoryStream, parameters);

                        // The signed document replaces the local reference only. Callers must use
                        // the return value.
                        documentoXml = signatureDocument.Document;
                    }
                }
            }
            catch (Exception ex)
            {
                // Line breaks are stripped so the message stays on one line, and the original
                // exception is kept as InnerException.
                throw new Exception("Error al firmar un comprobante electrónico CRI. " + ex.Message.Replace("\n", "").Replace("\r", "") + ".", ex);
            }

            return documentoXml;
        }

        /// <summary>
        /// This v4.4 variant is identical to the older one except that SHA-256 is used for the
        /// policy digest, the signature and the reference digest. Its PolicyHash must be the
        /// SHA-256 digest of the document named by its PolicyIdentifier.
        /// </summary>
        private System.Xml.XmlDocument FirmarDocuemtoFacturaElectronica_V4_4(System.Xml.XmlDocument documentoXml, Entidades.ComprobanteElectronico comprobanteElectronico)
        {
            XadesService xadesService = new XadesService();

            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            Entidades.EmisorFacturaElectronica parametrosCertificado = emisorFacturaElectronicaLogicaNegocio.Obtener(new Entidades.EmisorFacturaElectronica()
            {
                IdEmisorFacturaElectronica = comprobanteElectronico.IdEmisorCE ?? 1
            });

            // This is loaded outside the try as well, so key or pin errors are not wrapped.
            X509Certificate2 cert = new X509Certificate2(parametrosCertificado.LlaveCriptograficaATV, parametrosCertificado.Pin);

            //Firmar el documento electronico
            try
            {
                SignatureParameters parameters = new SignatureParameters
                {
                    SignaturePolicyInfo = new SignaturePolicyInfo()
                    //Política de firma
                    //https://cdn.comprobanteselectronicos.go.cr/xml-schemas/Resoluci%C3%B3n_General_sobre_disposiciones_t%C3%A9cnicas_comprobantes_electr%C3%B3nicos_para_efectos_tributarios.pdf
                    {
                        PolicyIdentifier = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/Resoluci%C3%B3n_General_sobre_disposiciones_t%C3%A9cnicas_comprobantes_electr%C3%B3nicos_para_efectos_tributarios.pdf",
                        PolicyHash = "DWxin1xWOeI8OuWQXazh4VjLWAaCLAA954em7DMh0h8=",
                        PolicyDigestAlgorithm = DigestMethod.SHA256
                    },
                    SignatureMethod = SignatureMethod.RSAwithSHA256,
                    DigestMethod = DigestMethod.SHA256,
                    SignaturePackaging = SignaturePackaging.ENVELOPED,
                    DataFormat = new DataFormat()
                };

                using (Signer signer = parameters.Signer = new Signer(cert))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // Whitespace is preserved here for the same reason: so Save does not
                        // reindent the bytes that get signed.
                        documentoXml.PreserveWhitespace = true;
                        documentoXml.Save(memoryStream);
                        memoryStream.Flush();
                        memoryStream.Position = 0;

                        //Firmar electrónicamente el comprobante electrónico
                        SignatureDocument signatureDocument = xadesService.Sign(memoryStream, parameters);

                        documentoXml = signatureDocument.Document;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error al firmar un comprobante electrónico CRI. " + ex.Message.Replace("\n", "").Replace("\r", "") + ".", ex);
            }

            return documentoXml;
        }
    }
}
