// Sustituto de los servicios de Hacienda (Costa Rica) y de GoMeta para pruebas, en http://127.0.0.1:PUERTO/:
// token del IdP de Hacienda (Keycloak), recepción y estado de comprobantes electrónicos, fe/ae y fe/ex de
// api.hacienda.go.cr y cédulas de apis.gometa.org. Responde con lo que recibe y con su archivo de datos.
// Uso: mono HaciendaServidor.exe PUERTO USUARIO_ATV CONTRASENA_ATV datos.json
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Formatting = Newtonsoft.Json.Formatting;

namespace HaciendaServidor
{
    public class Programa
    {
        const string Recepcion = "/recepcion/v1/recepcion";
        const string NsMensajeHacienda = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.4/mensajeHacienda";
        const int VidaAcceso = 300, VidaRefresco = 1800;

        static string baseUrl, usuario, contrasena;
        static JObject datos;
        // token de acceso o de refresco -> sesión (los dos tokens, vencimientos)
        static readonly ConcurrentDictionary<string, Sesion> sesiones = new ConcurrentDictionary<string, Sesion>();
        static readonly ConcurrentDictionary<string, JObject> recibidos = new ConcurrentDictionary<string, JObject>();

        class Sesion
        {
            public string Acceso, Refresco;
            public DateTime VenceAcceso, VenceRefresco;
        }

        class Respuesta
        {
            public int Estado;
            public string Cuerpo, Tipo = "application/json", Causa, Ubicacion;
        }

        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Uso: mono HaciendaServidor.exe PUERTO USUARIO_ATV CONTRASENA_ATV datos.json");
                Environment.Exit(2);
            }
            baseUrl = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            usuario = args[1];
            contrasena = args[2];
            datos = LeerJson(File.ReadAllText(args[3]));
            var escucha = new HttpListener();
            escucha.Prefixes.Add(baseUrl);
            escucha.Start();
            Console.WriteLine("Escuchando en " + baseUrl);
            while (true)
            {
                var contexto = escucha.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Atender(contexto));
            }
        }

        static void Atender(HttpListenerContext contexto)
        {
            var peticion = contexto.Request;
            Respuesta r;
            try
            {
                string cuerpo;
                using (var lector = new StreamReader(peticion.InputStream, Encoding.UTF8))
                {
                    cuerpo = lector.ReadToEnd();
                }
                r = Enrutar(peticion.HttpMethod, peticion.Url.AbsolutePath, peticion, cuerpo);
            }
            catch (Exception ex)
            {
                r = new Respuesta { Estado = 500, Causa = ex.Message.Replace('\r', ' ').Replace('\n', ' ') };
            }
            // Se anota antes de responder: quien recibe la respuesta ya la ve en el registro
            Console.WriteLine("{0:HH:mm:ss.fff} {1} {2} -> {3}{4}", DateTime.Now, peticion.HttpMethod, peticion.Url.PathAndQuery, r.Estado,
                r.Causa != null ? " (" + r.Causa + ")" : "");
            try
            {
                var respuesta = contexto.Response;
                respuesta.StatusCode = r.Estado;
                if (r.Causa != null)
                {
                    respuesta.AddHeader("X-Error-Cause", r.Causa);
                }
                if (r.Ubicacion != null)
                {
                    respuesta.AddHeader("Location", r.Ubicacion);
                }
                var bytes = Encoding.UTF8.GetBytes(r.Cuerpo ?? "");
                if (bytes.Length > 0)
                {
                    respuesta.ContentType = r.Tipo + "; charset=utf-8";
                }
                respuesta.ContentLength64 = bytes.Length;
                respuesta.OutputStream.Write(bytes, 0, bytes.Length);
                respuesta.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error al responder: " + ex.Message);
            }
        }

        static Respuesta Enrutar(string metodo, string ruta, HttpListenerRequest peticion, string cuerpo)
        {
            var partes = ruta.Trim('/').Split('/');
            if (metodo == "POST" && partes.Length == 6 && partes[0] == "auth" && partes[1] == "realms" && partes[3] == "protocol" && partes[4] == "openid-connect")
            {
                var formulario = LeerFormulario(cuerpo);
                if (partes[5] == "token")
                {
                    return Token(partes[2], formulario);
                }
                if (partes[5] == "logout")
                {
                    return Salir(formulario);
                }
            }
            if (ruta.TrimEnd('/') == Recepcion && metodo == "POST")
            {
                return Recibir(peticion, cuerpo);
            }
            if (ruta.StartsWith(Recepcion + "/") && ruta.Length > Recepcion.Length + 1 && metodo == "GET")
            {
                return Estado(peticion, Uri.UnescapeDataString(ruta.Substring(Recepcion.Length + 1).TrimEnd('/')));
            }
            if (metodo == "GET" && ruta == "/fe/ae")
            {
                return Encontrado(datos["hacienda"]?[peticion.QueryString["identificacion"] ?? ""] as JObject,
                    "No se encontró el contribuyente " + peticion.QueryString["identificacion"]);
            }
            if (metodo == "GET" && ruta == "/fe/ex")
            {
                var autorizacion = peticion.QueryString["autorizacion"] ?? "";
                var exoneracion = datos["exoneraciones"]?.Children<JObject>()
                    .FirstOrDefault(e => string.Equals((string)e["numeroDocumento"], autorizacion, StringComparison.OrdinalIgnoreCase));
                return Encontrado(exoneracion, "No se encontró la autorización " + autorizacion);
            }
            if (metodo == "GET" && partes.Length == 2 && partes[0] == "cedulas")
            {
                return Gometa(Uri.UnescapeDataString(partes[1]));
            }
            return new Respuesta { Estado = 404, Cuerpo = Error(404, "NOT_FOUND", "No existe " + metodo + " " + ruta) };
        }

        static Respuesta Token(string reino, JObject formulario)
        {
            var cliente = reino == "rut" ? "api-prod" : reino == "rut-stag" ? "api-stag" : null;
            if (cliente == null)
            {
                return Json(404, new JObject { ["error"] = "Realm does not exist" });
            }
            if ((string)formulario["client_id"] != cliente)
            {
                return Json(401, new JObject { ["error"] = "unauthorized_client", ["error_description"] = "Invalid client: " + formulario["client_id"] });
            }
            // Only the password grant is accepted. Keycloak also issues tokens for the
            // refresh_token grant, which gets 400 unsupported_grant_type here.
            if ((string)formulario["grant_type"] != "password")
            {
                return Json(400, new JObject { ["error"] = "unsupported_grant_type" });
            }
            if ((string)formulario["username"] != usuario || (string)formulario["password"] != contrasena)
            {
                return Json(401, new JObject { ["error"] = "invalid_grant", ["error_description"] = "Invalid user credentials" });
            }
            // Tokens are opaque random strings, not the signed JWTs that Keycloak issues, so a
            // client that decodes them fails here.
            var sesion = new Sesion
            {
                Acceso = Aleatorio(),
                Refresco = Aleatorio(),
                VenceAcceso = DateTime.UtcNow.AddSeconds(VidaAcceso),
                VenceRefresco = DateTime.UtcNow.AddSeconds(VidaRefresco)
            };
            sesiones[sesion.Acceso] = sesion;
            sesiones[sesion.Refresco] = sesion;
            return Json(200, new JObject
            {
                ["access_token"] = sesion.Acceso,
                ["expires_in"] = VidaAcceso,
                ["refresh_expires_in"] = VidaRefresco,
                ["refresh_token"] = sesion.Refresco,
                ["token_type"] = "bearer",
                ["not-before-policy"] = 0,
                ["session_state"] = Guid.NewGuid().ToString(),
                ["scope"] = "profile email"
            });
        }

        static Respuesta Salir(JObject formulario)
        {
            var refresco = (string)formulario["refresh_token"] ?? "";
            if (!sesiones.TryGetValue(refresco, out var sesion) || sesion.Refresco != refresco || sesion.VenceRefresco < DateTime.UtcNow)
            {
                return Json(400, new JObject { ["error"] = "invalid_grant", ["error_description"] = "Invalid refresh token" });
            }
            sesiones.TryRemove(sesion.Acceso, out _);
            sesiones.TryRemove(sesion.Refresco, out _);
            return new Respuesta { Estado = 204 };
        }

        static bool Autorizado(HttpListenerRequest peticion)
        {
            var cabecera = peticion.Headers["Authorization"] ?? "";
            if (!cabecera.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var token = cabecera.Substring(7).Trim();
            return sesiones.TryGetValue(token, out var sesion) && sesion.Acceso == token && sesion.VenceAcceso > DateTime.UtcNow;
        }

        static Respuesta Recibir(HttpListenerRequest peticion, string cuerpo)
        {
            if (!Autorizado(peticion))
            {
                return new Respuesta { Estado = 401, Causa = "Token de acceso ausente, vencido o desconocido" };
            }
            JObject documento;
            try
            {
                documento = LeerJson(cuerpo);
            }
            catch (JsonException)
            {
                return Rechazo("El cuerpo de la solicitud no es un JSON valido");
            }
            foreach (var campo in new[] { "clave", "fecha", "emisor.tipoIdentificacion", "emisor.numeroIdentificacion", "comprobanteXml" })
            {
                if (!(documento.SelectToken(campo) is JValue valor) || string.IsNullOrWhiteSpace(valor.ToString()))
                {
                    return Rechazo("Falta el campo " + campo);
                }
            }
            if (documento["receptor"] is JObject receptor)
            {
                foreach (var campo in new[] { "tipoIdentificacion", "numeroIdentificacion" })
                {
                    if (!(receptor[campo] is JValue valor) || string.IsNullOrWhiteSpace(valor.ToString()))
                    {
                        return Rechazo("Falta el campo receptor." + campo);
                    }
                }
            }
            if (!DateTimeOffset.TryParse((string)documento["fecha"], out _))
            {
                return Rechazo("El campo fecha no tiene un formato de fecha valido");
            }
            try
            {
                Convert.FromBase64String((string)documento["comprobanteXml"]);
            }
            catch (FormatException)
            {
                return Rechazo("El campo comprobanteXml no esta en base64");
            }
            var clave = (string)documento["clave"];
            var consecutivo = (string)documento["consecutivoReceptor"];
            var llave = string.IsNullOrEmpty(consecutivo) ? clave : clave + "-" + consecutivo;
            if (!recibidos.TryAdd(llave, documento))
            {
                return Rechazo("El comprobante [" + llave + "] ya fue recibido anteriormente.");
            }
            return new Respuesta { Estado = 202, Ubicacion = baseUrl + Recepcion.TrimStart('/') + "/" + llave };
        }

        static Respuesta Estado(HttpListenerRequest peticion, string llave)
        {
            if (!Autorizado(peticion))
            {
                return new Respuesta { Estado = 401, Causa = "Token de acceso ausente, vencido o desconocido" };
            }
            if (!recibidos.TryGetValue(llave, out var recibido))
            {
                return new Respuesta { Estado = 404, Causa = "El comprobante [" + llave + "] no ha sido recibido" };
            }
            // The state is always final here, decided only by the signature and the Clave.
            // Hacienda can first answer recibido or procesando, and it also validates the document
            // itself.
            var aceptado = Evaluar(recibido, out var xml, out var motivo);
            return Json(200, new JObject
            {
                ["clave"] = llave,
                ["fecha"] = recibido["fecha"],
                ["ind-estado"] = aceptado ? "aceptado" : "rechazado",
                ["respuesta-xml"] = Convert.ToBase64String(MensajeHacienda(recibido, xml, aceptado, motivo))
            });
        }

        // Aceptado si la firma envuelta verifica con el certificado de su KeyInfo y la Clave del XML es la recibida.
        static bool Evaluar(JObject recibido, out XmlDocument xml, out string motivo)
        {
            xml = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            try
            {
                using (var flujo = new MemoryStream(Convert.FromBase64String((string)recibido["comprobanteXml"])))
                {
                    xml.Load(flujo);
                }
            }
            catch (XmlException ex)
            {
                xml = null;
                motivo = "El comprobante no es un XML válido: " + ex.Message;
                return false;
            }
            var firma = xml.DocumentElement.ChildNodes.OfType<XmlElement>()
                .FirstOrDefault(e => e.LocalName == "Signature" && e.NamespaceURI == SignedXml.XmlDsigNamespaceUrl);
            if (firma == null)
            {
                motivo = "El comprobante no está firmado.";
                return false;
            }
            try
            {
                var verificador = new SignedXml(xml);
                verificador.LoadXml(firma);
                var certificado = verificador.KeyInfo?.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
                if (certificado == null)
                {
                    motivo = "La firma no incluye el certificado del firmante.";
                    return false;
                }
                if (!verificador.CheckSignature(certificado, true))
                {
                    motivo = "La firma del comprobante no es válida: el documento fue alterado o la firma no corresponde.";
                    return false;
                }
            }
            catch (CryptographicException ex)
            {
                motivo = "La firma del comprobante no se pudo verificar: " + ex.Message;
                return false;
            }
            var claveXml = Valor(xml, "Clave");
            if (claveXml != (string)recibido["clave"])
            {
                motivo = "La clave del comprobante (" + claveXml + ") no coincide con la clave enviada (" + recibido["clave"] + ").";
                return false;
            }
            motivo = "Comprobante aceptado: la firma es válida y la clave coincide.";
            return true;
        }

        static byte[] MensajeHacienda(JObject recibido, XmlDocument xml, bool aceptado, string motivo)
        {
            var cedulaEmisor = Valor(xml, "Emisor", "Identificacion", "Numero") ?? Valor(xml, "NumeroCedulaEmisor")
                ?? (string)recibido["emisor"]["numeroIdentificacion"];
            var cedulaReceptor = Valor(xml, "Receptor", "Identificacion", "Numero") ?? Valor(xml, "Receptor", "IdentificacionExtranjero")
                ?? Valor(xml, "NumeroCedulaReceptor") ?? (string)(recibido["receptor"] as JObject)?["numeroIdentificacion"];
            var flujo = new MemoryStream();
            // Written unsigned, unlike the MensajeHacienda returned by Hacienda, which carries its
            // signature.
            using (var escritor = XmlWriter.Create(flujo, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                escritor.WriteStartElement("MensajeHacienda", NsMensajeHacienda);
                escritor.WriteElementString("Clave", NsMensajeHacienda, (string)recibido["clave"]);
                escritor.WriteElementString("NombreEmisor", NsMensajeHacienda, Valor(xml, "Emisor", "Nombre") ?? Nombre(cedulaEmisor) ?? "");
                escritor.WriteElementString("TipoIdentificacionEmisor", NsMensajeHacienda,
                    Valor(xml, "Emisor", "Identificacion", "Tipo") ?? TipoIdentificacion(cedulaEmisor, recibido));
                escritor.WriteElementString("NumeroCedulaEmisor", NsMensajeHacienda, cedulaEmisor);
                if (cedulaReceptor != null)
                {
                    var nombreReceptor = Valor(xml, "Receptor", "Nombre") ?? Nombre(cedulaReceptor);
                    if (nombreReceptor != null)
                    {
                        escritor.WriteElementString("NombreReceptor", NsMensajeHacienda, nombreReceptor);
                    }
                    escritor.WriteElementString("TipoIdentificacionReceptor", NsMensajeHacienda,
                        Valor(xml, "Receptor", "Identificacion", "Tipo") ?? (Valor(xml, "Receptor", "IdentificacionExtranjero") != null ? "05" : TipoIdentificacion(cedulaReceptor, recibido)));
                    escritor.WriteElementString("NumeroCedulaReceptor", NsMensajeHacienda, cedulaReceptor);
                }
                escritor.WriteElementString("Mensaje", NsMensajeHacienda, aceptado ? "1" : "3");
                escritor.WriteElementString("DetalleMensaje", NsMensajeHacienda, motivo);
                var impuesto = Valor(xml, "ResumenFactura", "TotalImpuesto") ?? Valor(xml, "MontoTotalImpuesto");
                if (impuesto != null)
                {
                    escritor.WriteElementString("MontoTotalImpuesto", NsMensajeHacienda, impuesto);
                }
                escritor.WriteElementString("TotalFactura", NsMensajeHacienda, Valor(xml, "ResumenFactura", "TotalComprobante") ?? Valor(xml, "TotalFactura") ?? "0");
                escritor.WriteEndElement();
            }
            return flujo.ToArray();
        }

        // Texto del elemento bajo la raíz siguiendo los nombres locales dados; null si no está.
        static string Valor(XmlDocument xml, params string[] ruta)
        {
            XmlElement elemento = xml?.DocumentElement;
            foreach (var nombre in ruta)
            {
                elemento = elemento?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == nombre);
            }
            return elemento?.InnerText.Trim();
        }

        static string Nombre(string cedula)
        {
            return (string)datos["hacienda"]?[cedula ?? ""]?["nombre"] ?? (string)datos["gometa"]?[cedula ?? ""]?["fullname"];
        }

        // Tipo de identificación: del JSON recibido o del archivo de datos; si no, por la cantidad de dígitos.
        static string TipoIdentificacion(string cedula, JObject recibido)
        {
            foreach (var parte in new[] { recibido["emisor"], recibido["receptor"] }.OfType<JObject>())
            {
                if ((string)parte["numeroIdentificacion"] == cedula)
                {
                    return (string)parte["tipoIdentificacion"];
                }
            }
            return (string)datos["hacienda"]?[cedula]?["tipoIdentificacion"]
                ?? (cedula.Length == 9 ? "01" : cedula.Length == 10 ? "02" : cedula.Length <= 12 ? "03" : "04");
        }

        // GoMeta: las personas de su padrón; con lo que Hacienda sabe del contribuyente, si lo conoce.
        static Respuesta Gometa(string cedula)
        {
            var persona = datos["gometa"]?[cedula] as JObject;
            if (persona == null)
            {
                return Json(404, new JObject { ["results"] = new JArray(), ["resultcount"] = 0, ["cedula"] = cedula });
            }
            var respuesta = new JObject
            {
                ["results"] = new JArray(persona),
                ["resultcount"] = 1,
                ["nombre"] = persona["fullname"],
                ["cedula"] = cedula
            };
            if (datos["hacienda"]?[cedula] is JObject contribuyente)
            {
                foreach (var campo in new[] { "nombre", "tipoIdentificacion", "actividades" })
                {
                    respuesta[campo] = contribuyente[campo];
                }
            }
            return Json(200, respuesta);
        }

        static Respuesta Encontrado(JObject registro, string mensaje)
        {
            return registro != null ? Json(200, registro) : new Respuesta { Estado = 404, Cuerpo = Error(404, "NOT_FOUND", mensaje) };
        }

        static string Error(int codigo, string estado, string mensaje)
        {
            return new JObject { ["code"] = codigo, ["status"] = estado, ["message"] = mensaje }.ToString(Formatting.None);
        }

        static Respuesta Json(int estado, JObject cuerpo)
        {
            return new Respuesta { Estado = estado, Cuerpo = cuerpo.ToString(Formatting.None) };
        }

        static Respuesta Rechazo(string causa)
        {
            return new Respuesta { Estado = 400, Causa = causa };
        }

        // Sin convertir fechas: se devuelven tal como llegaron.
        static JObject LeerJson(string texto)
        {
            return JsonConvert.DeserializeObject<JObject>(texto, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                ?? throw new JsonException("Vacío");
        }

        static JObject LeerFormulario(string cuerpo)
        {
            var formulario = new JObject();
            foreach (var par in cuerpo.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = par.IndexOf('=');
                Func<string, string> decodificar = s => Uri.UnescapeDataString(s.Replace('+', ' '));
                formulario[decodificar(i < 0 ? par : par.Substring(0, i))] = i < 0 ? "" : decodificar(par.Substring(i + 1));
            }
            return formulario;
        }

        static string Aleatorio()
        {
            var bytes = new byte[32];
            using (var generador = RandomNumberGenerator.Create())
            {
                generador.GetBytes(bytes);
            }
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
