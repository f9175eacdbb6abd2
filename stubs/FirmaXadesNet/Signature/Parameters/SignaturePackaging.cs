// Sustituto de FirmaXadesNet.Signature.Parameters.SignaturePackaging (FirmaXadesNet no se sirve en NuGet).
namespace FirmaXadesNet.Signature.Parameters
{
    public enum SignaturePackaging
    {
        /// <summary>
        /// Only ENVELOPED here; FirmaXadesNet also has detached and enveloping values.
        /// </summary>
        ENVELOPED
    }
}
