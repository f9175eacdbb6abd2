// Sustituto de FirmaXadesNet.Signature.Parameters.DataFormat (FirmaXadesNet no se sirve en NuGet):
// presente, la firma declara el formato del documento (DataObjectFormat, text/xml).
namespace FirmaXadesNet.Signature.Parameters
{
    /// <summary>
    /// Empty, unlike FirmaXadesNet's, which has MimeType; XadesService here always writes text/xml.
    /// </summary>
    public class DataFormat
    {
    }
}
