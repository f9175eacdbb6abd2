// Sustituto de la cola de impresión de Windows: los datos crudos para una impresora se añaden al archivo
// con su nombre en la carpeta del appSetting "CarpetaColaImpresion" (por defecto "ColaImpresion").
using System.Configuration;
using System.IO;

namespace Spooler
{
    public static class ColaImpresion
    {
        private static readonly object bloqueo = new object();

        public static void Enviar(string impresora, byte[] datos)
        {
            string carpeta = ConfigurationManager.AppSettings["CarpetaColaImpresion"];
            if (string.IsNullOrEmpty(carpeta))
            {
                carpeta = "ColaImpresion";
            }
            string nombre = string.IsNullOrEmpty(impresora) ? "Predeterminada" : impresora;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                nombre = nombre.Replace(c, '_');
            }
            lock (bloqueo)
            {
                Directory.CreateDirectory(carpeta);
                using (FileStream archivo = new FileStream(Path.Combine(carpeta, nombre.Replace('\\', '_')), FileMode.Append, FileAccess.Write))
                {
                    archivo.Write(datos, 0, datos.Length);
                }
            }
        }
    }
}
