// Sustituto de FirmaXadesNet.Signature.Parameters.SignatureParameters (FirmaXadesNet no se sirve en NuGet).
using FirmaXadesNet.Crypto;

namespace FirmaXadesNet.Signature.Parameters
{
    public class SignatureParameters
    {
        public SignaturePolicyInfo SignaturePolicyInfo { get; set; }

        /// <summary>
        /// Ignored here; always signed enveloped.
        /// </summary>
        public SignaturePackaging SignaturePackaging { get; set; }

        public DataFormat DataFormat { get; set; }

        public Signer Signer { get; set; }

        public SignatureMethod SignatureMethod { get; set; } = SignatureMethod.RSAwithSHA256;

        public DigestMethod DigestMethod { get; set; } = DigestMethod.SHA256;
    }
}
