/*
 * Business-layer utilities that pass database backup, restore-style runs and database-name lookups
 * straight to the data-access class, and add two helpers of their own. EnviarCorreos builds an
 * HTML email whose SMTP account comes from either the stored local or a fixed account, chosen by
 * parameter 12. PdfSharpConvert turns HTML into PDF bytes. ObtenerHTML loads HTML text from a
 * fixed disk file. The HTML and PDF helpers can be chained with EnviarCorreos to attach a rendered
 * document.
 */
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using PdfSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using TheArtOfDev.HtmlRenderer.PdfSharp;

namespace LogicaNegocios
{
    public partial class UtilidadesLogicaNegocios
    {
        public int RespaldarBD(string unidad)
        {
            return new AccesoDatos.UtilidadesAccesoDatos().RespaldarBD(unidad);
        }

        public void RespaldarBDNuevo()
        {
            new AccesoDatos.UtilidadesAccesoDatos().RespaldarBDNuevo();
        }

        /// <summary>
        /// Two data-access runs happen in this order: first with the caller's number, which may be
        /// null, then always with 100.
        /// </summary>
        public void Correr(int? numero)
        {
            var objUtilidadesAccesoDatos = new AccesoDatos.UtilidadesAccesoDatos();
            objUtilidadesAccesoDatos.Correr(numero);
            objUtilidadesAccesoDatos.Correr(100);
        }

        /// <summary>
        /// Sends one message to every address in destinatario, with the emitter's address as CC.
        /// Any failure is thrown back to the caller.
        /// </summary>
        public void EnviarCorreos(List<System.Net.Mail.Attachment> listaAttachment, string destinatario, string encabezado, string body)
        {
            try
            {
                EmisorFacturaElectronicaLogicaNegocio objetoLogica = new EmisorFacturaElectronicaLogicaNegocio();
                // The emitter with id 1 supplies the CC address used further down.
                EmisorFacturaElectronica objetoEntidad = objetoLogica.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
                MailMessage objMenssage = new MailMessage();

                SmtpClient smtpClient = new SmtpClient();
                smtpClient.UseDefaultCredentials = false;

                ParametroLogicaNegocio objLogicaParametro = new ParametroLogicaNegocio();
                // A parameter 12 value of "2" selects the local's own SMTP settings. "1", any
                // other value or a missing parameter all take the same fixed account on port 587
                // with SSL.
                Parametro objEntidadParametro = objLogicaParametro.Obtener(new Parametro { IdParametro = 12 });

                LocalLogicaNegocio objLogicaLocal = new LocalLogicaNegocio();
                Local objEntidadLocal = objLogicaLocal.Obtener(new Local { IdLocal = 1 });

                // A missing local becomes an empty Local, so its properties can be read without a
                // null reference.
                objEntidadLocal = (objEntidadLocal == null) ? new Local() : objEntidadLocal;

                string correo = "";

                // This sets the allowed protocols for the whole process, so every later connection
                // is affected, not only this send.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                                                       | System.Net.SecurityProtocolType.Tls11
                                                       | System.Net.SecurityProtocolType.Tls12;

                if (objEntidadParametro != null && objEntidadParametro.Valor == "2")
                {
                    correo = objEntidadLocal.CuentaCorreo;
                    smtpClient.Credentials = new System.Net.NetworkCredential(correo, objEntidadLocal.Credenciales);
                    // Puerto and EnableSsl are nullable, so the "2" path needs both stored for the
                    // local.
                    smtpClient.Port = objEntidadLocal.Puerto.Value;
                    smtpClient.Host = objEntidadLocal.Host;
                    smtpClient.EnableSsl = objEntidadLocal.EnableSsl.Value;

                }
                else
                if (objEntidadParametro != null && objEntidadParametro.Valor == "1")
                {
                    correo = "facturacion@correo.example";

                    smtpClient.Credentials = new System.Net.NetworkCredential(correo, Comun.Utilidades.ObtenerContrasennaCorreo());
                    smtpClient.Port = 587;
                    smtpClient.Host = "smtp.gmail.com";
                    smtpClient.EnableSsl = true;

                }
                else
                {
                    correo = "facturacion@correo.example";

                    smtpClient.Credentials = new System.Net.NetworkCredential(correo, Comun.Utilidades.ObtenerContrasennaCorreo());
                    smtpClient.Port = 587;
                    smtpClient.Host = "smtp.gmail.com";
                    smtpClient.EnableSsl = true;
                }
                objMenssage = new MailMessage();
                string[] correosDestino = destinatario.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in listaAttachment)
                {
                    objMenssage.Attachments.Add(item);
                }

                // The subject text doubles as the sender's display name, encoded as UTF-8.
                objMenssage.From = new MailAddress(correo, encabezado, System.Text.Encoding.UTF8);

                for (int i = 0; i < correosDestino.Length; i++)
                {
                    objMenssage.To.Add(correosDestino[i]);
                }
                objMenssage.CC.Add(objetoEntidad.CorreoElectronico);

                objMenssage.Subject = encabezado;
                objMenssage.Body = body;
                objMenssage.IsBodyHtml = true;
                smtpClient.Send(objMenssage);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<string> ObtenerNombresDB()
        {
            return new AccesoDatos.UtilidadesAccesoDatos().ObtenerNombresDB();
        }

        /// <summary>
        /// Renders the HTML onto A4 pages with a margin of 20, saves the document into memory and
        /// returns its bytes.
        /// </summary>
        public byte[] PdfSharpConvert(string html)
        {
            byte[] pdf = null;

            using (MemoryStream ms = new MemoryStream())
            {
                var configuracion = TheArtOfDev.HtmlRenderer.PdfSharp.PdfGenerator.GeneratePdf(html, PdfSharp.PageSize.A4, 20);
                configuracion.Save(ms);
                pdf = ms.ToArray();
            };

            return pdf;
        }

        /// <summary>
        /// Returns the whole file's text, or an empty string when the file does not exist.
        /// </summary>
        public static string ObtenerHTML()
        {
            string path = @"C:\MIRILIX_System\html.txt";
            string textoHtmlRetorno = "";

            if (System.IO.File.Exists(path))
            {
                using (System.IO.StreamReader sr = System.IO.File.OpenText(path))
                {
                    textoHtmlRetorno = sr.ReadToEnd();
                }
            }

            return textoHtmlRetorno;
        }
    }
}
