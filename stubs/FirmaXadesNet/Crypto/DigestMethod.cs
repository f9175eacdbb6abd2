// Sustituto de FirmaXadesNet.Crypto.DigestMethod (FirmaXadesNet no se sirve en NuGet): algoritmo de resumen y su URI.
using System.Security.Cryptography;

namespace FirmaXadesNet.Crypto
{
    public class DigestMethod
    {
        public static readonly DigestMethod SHA1 = new DigestMethod("SHA1", "http://www.w3.org/2000/09/xmldsig#sha1");
        public static readonly DigestMethod SHA256 = new DigestMethod("SHA256", "http://www.w3.org/2001/04/xmlenc#sha256");

        private readonly string nombre;

        private DigestMethod(string nombre, string uri)
        {
            this.nombre = nombre;
            URI = uri;
        }

        public string URI { get; }

        internal byte[] Calcular(byte[] datos)
        {
            using (HashAlgorithm algoritmo = HashAlgorithm.Create(nombre))
            {
                return algoritmo.ComputeHash(datos);
            }
        }
    }
}
