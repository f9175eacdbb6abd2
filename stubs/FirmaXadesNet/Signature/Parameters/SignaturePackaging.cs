// Sustituto de FirmaXadesNet.Signature.Parameters.SignaturePackaging (FirmaXadesNet no está en NuGet).
namespace FirmaXadesNet.Signature.Parameters
{
    public enum SignaturePackaging
    {
        ENVELOPED
    }
}
