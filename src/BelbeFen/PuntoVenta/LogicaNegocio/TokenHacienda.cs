using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using BelbeFen.PuntoVenta.Entidades;
using Newtonsoft.Json.Linq;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Token de acceso a los servicios de Hacienda (concesión por contraseña del IdP): producción si el Parametro 3 es "1", si no pruebas
    /// </summary>
    public class TokenHacienda
    {
        public string accessToken;

        // Token de refresco de cada token de acceso entregado: el cierre de sesión del IdP lo pide
        private static readonly ConcurrentDictionary<string, string> refrescos = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// El token de refresco que vino con accessToken (null si no se conoce); lo olvida al devolverlo
        /// </summary>
        public static string ObtenerRefreshToken(string accessToken)
        {
            string refresco;
            return accessToken != null && refrescos.TryRemove(accessToken, out refresco) ? refresco : null;
        }

        /// <summary>
        /// Ambiente de producción de Hacienda si el Parametro 3 es "1"
        /// </summary>
        internal static bool Produccion()
        {
            Parametro servidor = new ParametroLogicaNegocio().Obtener(new Parametro { IdParametro = 3 });
            return servidor != null && servidor.Valor == "1";
        }

        /// <summary>
        /// Dirección del IdP para la acción (token, logout) y client_id del ambiente
        /// </summary>
        internal static string DireccionIdP(string accion, out string clienteId)
        {
            bool produccion = Produccion();
            clienteId = produccion ? "api-prod" : "api-stag";
            return "https://idp.comprobanteselectronicos.go.cr/auth/realms/" + (produccion ? "rut" : "rut-stag") + "/protocol/openid-connect/" + accion;
        }

        public void GetTokenHacienda(string usuario, string contrasenna)
        {
            accessToken = null;
            string clienteId;
            string direccion = DireccionIdP("token", out clienteId);
            FormUrlEncodedContent datos = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "client_id", clienteId },
                { "username", usuario },
                { "password", contrasenna }
            });
            try
            {
                using (HttpClient cliente = Comun.Utilidades.ObtenerHttpClient())
                using (HttpResponseMessage respuesta = cliente.PostAsync(direccion, datos).Result)
                {
                    if (respuesta.IsSuccessStatusCode)
                    {
                        JObject token = JObject.Parse(respuesta.Content.ReadAsStringAsync().Result);
                        accessToken = (string)token["access_token"];
                        if (accessToken != null && token["refresh_token"] != null)
                        {
                            refrescos[accessToken] = (string)token["refresh_token"];
                        }
                    }
                }
            }
            catch (AggregateException)
            {
                // Sin conexión con el servidor: el token queda nulo y quien llama lo trata como inválido
            }
        }
    }
}
