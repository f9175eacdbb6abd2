using System;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Comun
{
    public static class Utilidades
    {
        /// <summary>
        /// Cambia la dirección real por la configurada: cada appSetting cuya clave empieza con "http" es una dirección base real y su valor la que la sustituye
        /// </summary>
        private static string Direccion(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            string clave = ConfigurationManager.AppSettings.AllKeys
                .Where(x => x.StartsWith("http", StringComparison.OrdinalIgnoreCase) && url.StartsWith(x, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(x => x.Length)
                .FirstOrDefault();
            return clave == null ? url : ConfigurationManager.AppSettings[clave] + url.Substring(clave.Length);
        }

        public static HttpClient ObtenerHttpClient()
        {
            return new HttpClient(new ManejadorDireccion());
        }

        public static bool HayConeccionInternet()
        {
            try
            {
                using (HttpClient cliente = ObtenerHttpClient())
                {
                    cliente.Timeout = TimeSpan.FromSeconds(5);
                    using (cliente.GetAsync("https://api.hacienda.go.cr/", HttpCompletionOption.ResponseHeadersRead).Result)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Forma CIIU 4 (cuatro dígitos, punto y uno más) de un código de actividad de seis dígitos sin punto: "552005" -> "5520.0"
        /// </summary>
        public static string ObtenerActividad_CIIU_4(string codigo)
        {
            string digitos = new string((codigo ?? "").Where(char.IsDigit).ToArray());
            if (digitos.Length == 0 || digitos.Length > 6)
            {
                return null;
            }
            digitos = digitos.PadLeft(6, '0');
            return digitos.Substring(0, 4) + "." + digitos.Substring(4, 1);
        }

        public static string ObtenerContrasennaCorreo()
        {
            return ConfigurationManager.AppSettings["ContrasennaCorreo"] ?? "";
        }

        public static string ObtenerIdentificacionProveedorSistemas()
        {
            string identificacion = ConfigurationManager.AppSettings["IdentificacionProveedorSistemas"];
            return string.IsNullOrEmpty(identificacion) ? "000000000" : identificacion;
        }

        /// <summary>
        /// Tipo de artículo según el CABYS: primer dígito 5 a 9 es servicio ("03"), 0 a 4 mercancía ("01")
        /// </summary>
        public static string ObtenerTipoArticulo(string cabys)
        {
            return !string.IsNullOrEmpty(cabys) && cabys[0] >= '5' && cabys[0] <= '9' ? "03" : "01";
        }

        private class ManejadorDireccion : HttpClientHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.RequestUri = new Uri(Direccion(request.RequestUri.AbsoluteUri));
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
