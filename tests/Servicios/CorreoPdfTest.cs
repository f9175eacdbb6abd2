using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using MimeKit;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;

namespace PuntoVenta.Tests
{
    public class CorreoPdfTest
    {
        /// <summary>
        /// ObtenerHTML reads this file; the test writes it first and deletes it afterwards.
        /// </summary>
        const string ArchivoHtml = @"C:\MIRILIX_System\html.txt";

        // Texto de cada línea que el PDF dibuja, leído con el lector de contenido de PDFsharp
        static string[] TextoPdf(byte[] pdf)
        {
            var documento = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            // Only Tj operators are collected; text drawn with other operators would not show up
            // here.
            return documento.Pages.Cast<PdfPage>().SelectMany(p => ContentReader.ReadContent(p).OfType<COperator>())
                .Where(o => o.OpCode.OpCodeName == OpCodeName.Tj).Select(o => ((CString)o.Operands[0]).Value).ToArray();
        }

        [Fact]
        public void PlantillaHtmlPasaAPdfYSeEnviaPorElSmtpDelLocal()
        {
            string marca = Guid.NewGuid().ToString("N").Substring(0, 8);
            File.WriteAllText(ArchivoHtml, "<html><head><style>p { color: red }</style></head><body><h1>Factura " + marca
                + "</h1><table><tr><td>Pollo &amp; papas</td><td>1500</td></tr></table></body></html>");
            var utilidades = new UtilidadesLogicaNegocios();
            byte[] pdf = utilidades.PdfSharpConvert(UtilidadesLogicaNegocios.ObtenerHTML());
            // The style block yields no text, &amp; comes out as "&", and the two cells of the row
            // are drawn as one line.
            Assert.Equal(new[] { "Factura " + marca, "Pollo & papas 1500" }, TextoPdf(pdf));
            File.Delete(ArchivoHtml);
            // With the file gone, ObtenerHTML returns an empty string instead of throwing.
            Assert.Equal("", UtilidadesLogicaNegocios.ObtenerHTML());

            // Parametro 12 = "2": el servidor SMTP del Local 1 (aquí el de test.sh), con el emisor 1 en copia
            var parametros = new ParametroLogicaNegocio();
            var locales = new LocalLogicaNegocio();
            var emisores = new EmisorFacturaElectronicaAccesoDatos();
            // Originals are read before any change so the finally block can put them back.
            var p12 = parametros.Obtener(new Parametro { IdParametro = 12 });
            var local = locales.Obtener(new Local { IdLocal = 1 });
            var emisor = emisores.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
            // Read a second time to be edited, keeping local with the stored values for restoring.
            var cambio = locales.Obtener(new Local { IdLocal = 1 });
            cambio.Host = "127.0.0.1";
            cambio.Puerto = int.Parse(AyudaServicios.Ajuste("SmtpPuerto"));
            cambio.EnableSsl = false;
            string copia = "emisor-" + marca + "@localhost";
            try
            {
                parametros.Modificar(new Parametro { IdParametro = 12, Valor = "2" });
                locales.Modificar(cambio);
                // Emisor 1 may not exist; if this test inserts it, the finally block deletes it
                // again.
                if (emisor == null)
                    emisores.Insertar(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1, CorreoElectronico = copia });
                else
                    emisores.Modificar(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1, CorreoElectronico = copia });
                var adjunto = new Attachment(new MemoryStream(pdf), "factura-" + marca + ".pdf", "application/pdf");
                // The ";"-separated list must turn into two To addresses.
                utilidades.EnviarCorreos(new List<Attachment> { adjunto }, "a-" + marca + "@localhost;b-" + marca + "@localhost",
                    "Factura " + marca, "<p>Adjuntamos la factura " + marca + "</p>");
            }
            finally
            {
                parametros.Modificar(p12);
                locales.Modificar(local);
                if (emisor == null)
                    emisores.Eliminar(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
                else
                    emisores.Modificar(emisor);
            }

            // The test SMTP server writes each message as a file under the "new" subfolder; the
            // folder also holds other runs' mail, so the subject with marca picks this one.
            var mensaje = Directory.GetFiles(AyudaServicios.Ruta(Path.Combine(AyudaServicios.Ajuste("CarpetaCorreo"), "new"))).Select(f => MimeMessage.Load(f))
                .Single(m => m.Subject == "Factura " + marca);
            Assert.Equal(local.CuentaCorreo, mensaje.From.Mailboxes.Single().Address);
            Assert.Equal(new[] { "a-" + marca + "@localhost", "b-" + marca + "@localhost" }, mensaje.To.Mailboxes.Select(m => m.Address));
            Assert.Equal(copia, mensaje.Cc.Mailboxes.Single().Address);
            // The copy address must also be among the envelope recipients, not only in the Cc
            // header.
            Assert.Contains(copia, mensaje.Headers["X-RcptTo"]);
            Assert.Contains("Adjuntamos la factura " + marca, mensaje.HtmlBody);
            var parte = (MimePart)mensaje.Attachments.Single();
            Assert.Equal("factura-" + marca + ".pdf", parte.FileName);
            var recibido = new MemoryStream();
            parte.Content.DecodeTo(recibido);
            // The attachment must arrive byte for byte as the generated PDF.
            Assert.Equal(pdf, recibido.ToArray());
        }
    }
}
