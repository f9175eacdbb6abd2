// Parte del sustituto de TheArtOfDev.HtmlRenderer.PdfSharp: PDFsharp necesita en Linux quien le dé las fuentes;
// toda familia se resuelve a DejaVu Sans (paquete fonts-dejavu-core de Debian).
using System.IO;
using PdfSharp.Fonts;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
    internal class ResolvedorFuentes : IFontResolver
    {
        private const string Carpeta = "/usr/share/fonts/truetype/dejavu/";

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return bold ? new FontResolverInfo("DejaVuSans-Bold", false, italic) : new FontResolverInfo("DejaVuSans", false, italic);
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(Carpeta + faceName + ".ttf");
    }
}
