// Sustituto de FirmaXadesNet.Crypto.SignatureMethod (FirmaXadesNet no se sirve en NuGet): algoritmo de firma y su URI.
namespace FirmaXadesNet.Crypto
{
    public class SignatureMethod
    {
        public static readonly SignatureMethod RSAwithSHA256 = new SignatureMethod("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");

        private SignatureMethod(string uri)
        {
            URI = uri;
        }

        public string URI { get; }
    }
}
