/*
 * Looks up three kinds of data: the open cash register for a login, a taxpayer's identification
 * type, name and activities by ID number, and an exemption by its authorization number. The two
 * remote lookups follow one pattern. They set the process-wide TLS protocols, send a GET and block
 * on its result, then deserialize the body as JSON. If that parse throws, they read the body again
 * as a GZip stream and deserialize the decompressed text. The taxpayer lookup asks a second
 * service only when the first one gives nothing usable.
 */
using ActiveUp.Net.Mail;
using Entidades;
using Entidades.Ventas;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using FirmaXadesNet;
using FirmaXadesNet.Crypto;
using System.Threading.Tasks;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using PdfSharp.Pdf;
using PdfSharp;
using System.Web.Script.Serialization;

namespace LogicaNegocios
{
    public partial class UtilidadesLogicaNegocios
    {
        /// <summary>
        /// Returns the first register from the detailed query for this login with state code "01",
        /// or null when the query returns no rows.
        /// </summary>
        public BelbeFen.PuntoVenta.Entidades.Caja ObtenerCajaAbierta(string login)
        {
            BelbeFen.PuntoVenta.Entidades.Caja caja = null;
            try
            {
                BelbeFen.PuntoVenta.LogicaNegocio.CajaLogicaNegocio cajaLogicaNegocio = new BelbeFen.PuntoVenta.LogicaNegocio.CajaLogicaNegocio();
                // The query object holds just the login and state, so those two values act as the
                // filter.
                List<BelbeFen.PuntoVenta.Entidades.Caja> lista = cajaLogicaNegocio.ConsultarConDetalle(new BelbeFen.PuntoVenta.Entidades.Caja { Login = login, Estado = "01" });
                if (lista.Count > 0)
                {
                    caja = lista.First();
                }
            }
            catch (Exception ex) { throw ex; }
            return caja;
        }

        /// <summary>
        /// Returns null when the first service fails or gives an incomplete record and the second
        /// service answers with a non-success status.
        /// </summary>
        public Entidades.RootActividades ExisteCliente(string cedula)
        {
            Entidades.RootActividades rootBusqueda = null;
            try
            {
                Entidades.RootCedulaGOMETA rootGometa = null;
                // Buscar en API GOMETA
                HttpClient client = Comun.Utilidades.ObtenerHttpClient();
                // ServicePointManager.SecurityProtocol is a static, process-wide setting, so it
                // changes every later connection in the application, not only this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // Every failure in the first lookup is swallowed, including network errors and a
                // body that fails both parses, so the fallback lookup still runs.
                try
                {
                    Task<HttpResponseMessage> response = client.GetAsync("http://apis.gometa.org/cedulas/" + cedula);
                    // Reading Result blocks the calling thread until the response arrives, which
                    // keeps this method synchronous.
                    if (response.Result.IsSuccessStatusCode)
                    {
                        var resultado = response.Result.Content.ReadAsStringAsync().Result;
                        try
                        {
                            rootGometa = JsonConvert.DeserializeObject<Entidades.RootCedulaGOMETA>(resultado);
                        }
                        catch (Exception)
                        {
                            using (var stream = response.Result.Content.ReadAsStreamAsync().Result)
                            {
                                using (var decompressionStream = new GZipStream(stream, CompressionMode.Decompress))
                                {
                                    using (var streamReader = new StreamReader(decompressionStream))
                                    {
                                        resultado = streamReader.ReadToEnd();
                                    }
                                }
                            }
                            rootGometa = JsonConvert.DeserializeObject<Entidades.RootCedulaGOMETA>(resultado);
                        }
                    }
                }
                catch (Exception)
                { }

                if (rootGometa != null)
                {
                    // A partial record is discarded: the type, name and activities must all be
                    // non-null, or the fallback service is asked instead.
                    if (rootGometa.tipoIdentificacion != null && rootGometa.nombre != null && rootGometa.actividades != null)
                    {
                        rootBusqueda = new Entidades.RootActividades();
                        rootBusqueda.tipoIdentificacion = rootGometa.tipoIdentificacion;
                        rootBusqueda.nombre = rootGometa.nombre;
                        // The activities are copied into a List because RootActividades holds them
                        // in that form.
                        rootBusqueda.actividades = rootGometa.actividades.ToList();
                    }
                }

                // Buscar en API de Hacienda si GOMETA no encurentra nada
                if (rootBusqueda == null)
                {
                    using (HttpClient client2 = Comun.Utilidades.ObtenerHttpClient())
                    {
                        // The 3-second timeout applies only to the fallback. Unlike the first
                        // lookup, a timeout or failed parse here is not swallowed; it reaches the
                        // outer catch and is rethrown to the caller.
                        client2.Timeout = TimeSpan.FromSeconds(3);
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        Task<HttpResponseMessage> response = client2.GetAsync("https://api.hacienda.go.cr/fe/ae?identificacion=" + cedula);
                        // A non-success status here does not throw; rootBusqueda stays null and
                        // null is returned.
                        if (response.Result.IsSuccessStatusCode)
                        {
                            var resultado = response.Result.Content.ReadAsStringAsync().Result;
                            try
                            {
                                // The second service's JSON maps straight onto RootActividades, so
                                // no field-by-field copy is needed as with the first service.
                                rootBusqueda = JsonConvert.DeserializeObject<Entidades.RootActividades>(resultado);
                            }
                            catch (Exception)
                            {
                                using (var stream = response.Result.Content.ReadAsStreamAsync().Result)
                                {
                                    using (var decompressionStream = new GZipStream(stream, CompressionMode.Decompress))
                                    {
                                        using (var streamReader = new StreamReader(decompressionStream))
                                        {
                                            resultado = streamReader.ReadToEnd();
                                        }
                                    }
                                }
                                rootBusqueda = JsonConvert.DeserializeObject<Entidades.RootActividades>(resultado);                                
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            return rootBusqueda;
        }

        /// <summary>
        /// Fetches exemption data for an authorization number. Unlike ExisteCliente, there is no
        /// fallback, and a non-success status is raised as an exception.
        /// </summary>
        public Entidades.RootExoneracion ConsultarExoneracion(string documento)
        {
            Entidades.RootExoneracion rootBusqueda = null;
            try
            {
                using (HttpClient client = Comun.Utilidades.ObtenerHttpClient())
                {
                    // This sets the same process-wide protocol list as ExisteCliente before the
                    // request goes out.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    Task<HttpResponseMessage> response = client.GetAsync("https://api.hacienda.go.cr/fe/ex?autorizacion=" + documento);
                    if (response.Result.IsSuccessStatusCode)
                    {
                        var resultado = response.Result.Content.ReadAsStringAsync().Result;
                        try
                        {
                            // The same compressed-body fallback used in ExisteCliente follows, but
                            // here a failure of the second parse is not swallowed and reaches the
                            // caller.
                            rootBusqueda = JsonConvert.DeserializeObject<Entidades.RootExoneracion>(resultado);
                        }
                        catch (Exception)
                        {
                            using (var stream = response.Result.Content.ReadAsStreamAsync().Result)
                            {
                                using (var decompressionStream = new GZipStream(stream, CompressionMode.Decompress))
                                {
                                    using (var streamReader = new StreamReader(decompressionStream))
                                    {
                                        resultado = streamReader.ReadToEnd();
                                    }
                                }
                            }
                            rootBusqueda = JsonConvert.DeserializeObject<Entidades.RootExoneracion>(resultado);
                        }
                    }
                    else
                    {
                        // The exception message is the HTTP reason phrase, so callers see text
                        // such as "Not Found" instead of the status code.
                        throw new Exception(response.Result.ReasonPhrase);
                    }

                }//Using
            }
            catch (Exception ex) { throw ex; }
            // Returns a value only when the request succeeded. The result is null only if
            // deserialization itself produced null, for example for a JSON body of null.
            return rootBusqueda;
        }

    }
}
