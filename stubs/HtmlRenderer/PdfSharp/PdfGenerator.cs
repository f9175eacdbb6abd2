// Sustituto de HtmlRenderer.PdfSharp (TheArtOfDev, no se sirve en NuGet): no dibuja el HTML; quita las etiquetas,
// decodifica las entidades y pone el texto en líneas sobre páginas del tamaño y margen dados.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
    public static class PdfGenerator
    {
        private static readonly object bloqueo = new object();

        public static PdfDocument GeneratePdf(string html, global::PdfSharp.PageSize pageSize, int margin)
        {
            lock (bloqueo)
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new ResolvedorFuentes();
                }
            }
            PdfDocument documento = new PdfDocument();
            // All text is drawn in black in one 10-point font, so the CSS fonts, sizes, colours
            // and images that HtmlRenderer lays out are ignored here.
            XFont fuente = new XFont("DejaVu Sans", 10);
            double alto = fuente.GetHeight();
            XGraphics grafico = NuevaPagina(documento, pageSize);
            double ancho = documento.Pages[0].Width.Point - 2 * margin, fondo = documento.Pages[0].Height.Point - margin, y = margin;
            foreach (string linea in Texto(html).Split('\n'))
            {
                foreach (string parte in Partir(grafico, fuente, linea, ancho))
                {
                    if (y + alto > fondo)
                    {
                        grafico.Dispose();
                        grafico = NuevaPagina(documento, pageSize);
                        y = margin;
                    }
                    grafico.DrawString(parte, fuente, XBrushes.Black, margin, y + alto * 0.8);
                    y += alto;
                }
            }
            grafico.Dispose();
            return documento;
        }

        private static XGraphics NuevaPagina(PdfDocument documento, global::PdfSharp.PageSize tamano)
        {
            PdfPage pagina = documento.AddPage();
            pagina.Size = tamano;
            return XGraphics.FromPdfPage(pagina);
        }

        private static string Texto(string html)
        {
            string texto = Regex.Replace(html ?? "", @"<(head|style|script)\b.*?</\1\s*>|<!--.*?-->", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, @"\s+", " ");
            // Tables lose their layout: each row becomes a line and cells are joined with spaces,
            // whereas HtmlRenderer draws them as a grid.
            texto = Regex.Replace(texto, @"<(br|/?p|/?div|/tr|/li|/?h[1-6]|/?table)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, @"</t[dh]\s*>", " ", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(texto, "<[^>]*>", ""));
        }

        private static IEnumerable<string> Partir(XGraphics grafico, XFont fuente, string linea, double ancho)
        {
            string actual = "";
            foreach (string palabra in linea.Replace('\u00A0', ' ').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string prueba = actual.Length == 0 ? palabra : actual + " " + palabra;
                if (actual.Length > 0 && grafico.MeasureString(prueba, fuente).Width > ancho)
                {
                    yield return actual;
                    actual = palabra;
                }
                else
                {
                    actual = prueba;
                }
            }
            if (actual.Length > 0)
            {
                yield return actual;
            }
        }
    }
}
