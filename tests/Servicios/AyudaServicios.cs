using System;
using System.Configuration;
using System.IO;

namespace PuntoVenta.Tests
{
    // Ayudas de las pruebas de servicios: ajustes de tests/App.config y rutas relativas a la carpeta de las pruebas.
    static class AyudaServicios
    {
        public static string Ajuste(string clave) => ConfigurationManager.AppSettings[clave];

        /// <summary>
        /// Resolved against the base directory of the test binaries, not the current working
        /// directory.
        /// </summary>
        public static string Ruta(string relativa) => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativa));
    }
}
