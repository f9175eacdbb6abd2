using System;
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

        public void GetTokenHacienda(string usuario, string contrasenna)
        {
            accessToken = null;
            Parametro servidor = new ParametroLogicaNegocio().Obtener(new Parametro { IdParametro = 3 });
            bool produccion = servidor != null && servidor.Valor == "1";
            FormUrlEncodedContent datos = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "client_id", produccion ? "api-prod" : "api-stag" },
                { "username", usuario },
                { "password", contrasenna }
            });
            try
            {
                using (HttpClient cliente = Comun.Utilidades.ObtenerHttpClient())
                using (HttpResponseMessage respuesta = cliente.PostAsync("https://idp.comprobanteselectronicos.go.cr/auth/realms/"
                    + (produccion ? "rut" : "rut-stag") + "/protocol/openid-connect/token", datos).Result)
                {
                    if (respuesta.IsSuccessStatusCode)
                    {
                        accessToken = (string)JObject.Parse(respuesta.Content.ReadAsStringAsync().Result)["access_token"];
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
