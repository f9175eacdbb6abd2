// Sustituto de FirmaXadesNet.Signature.Parameters.SignaturePolicyInfo (FirmaXadesNet no se sirve en NuGet): la política de firma.
using FirmaXadesNet.Crypto;

namespace FirmaXadesNet.Signature.Parameters
{
    public class SignaturePolicyInfo
    {
        public string PolicyIdentifier { get; set; }

        public string PolicyHash { get; set; }

        public DigestMethod PolicyDigestAlgorithm { get; set; } = DigestMethod.SHA1;
    }
}
