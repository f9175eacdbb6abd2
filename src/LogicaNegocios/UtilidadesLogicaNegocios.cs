/*
 * Holds shared business helpers for a restaurant point of sale: it looks up exemptions from the
 * public Hacienda API, prints kitchen and cancellation tickets, runs invoice printing and
 * registration on background tasks, tests an IMAP mailbox, and builds the numbers used for
 * electronic receipts. The printing methods share ObtenerNombreImpresoraRestaurente to pick the
 * printer name. It reads text files first, then falls back to parameter 2. ConsecutivoCE reserves
 * the next stored sequence number, and ClaveCE wraps a consecutive number into the longer key. The
 * pending-receipt methods get a Hacienda token from the emitter with id 1 before they query or
 * send receipts.
 */
using ActiveUp.Net.Mail;
using AccesoDatos;
using Comun;
using Entidades;
using Entidades.Restaurante;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios.Restaurante;
using MonkeyPrint.Printer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace LogicaNegocios
{
    public partial class UtilidadesLogicaNegocios
    {
        /// <summary>
        /// Returns null when the HTTP status is not a success. A JSON body is deserialized
        /// directly. If that throws, the body is read again as a stream, decompressed as GZip and
        /// deserialized a second time. Any exception from the second attempt goes to the caller.
        /// </summary>
        public RootExoneracion ObtenerExoneracion(string autorizacion)
        {
            var client = Utilidades.ObtenerHttpClient();

            // ServicePointManager is process-wide, so this protocol setting also applies to every
            // later HttpWebRequest-based connection in the process, not just this call.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // The authorization value is appended to the query string as given, with no escaping.
            // Every later .Result blocks the calling thread until the request completes.
            var get = client.GetAsync("https://api.hacienda.go.cr/fe/ex?autorizacion=" + autorizacion);
            RootExoneracion exoneracion = null;


            if (get.Result.IsSuccessStatusCode)
            {
                var rJson = get.Result.Content.ReadAsStringAsync().Result;
                try
                {
                    exoneracion = JsonConvert.DeserializeObject<RootExoneracion>(rJson);
                }

                catch (Exception error)
                {
                    // Reached when the text could not be parsed as JSON. Here the response is
                    // treated as a GZip-compressed payload.
                    using (Stream responseStream = get.Result.Content.ReadAsStreamAsync().Result)
                    {
                        using (Stream decompressedFileStream = new GZipStream(responseStream, CompressionMode.Decompress))
                        {
                            using (StreamReader textReader = new StreamReader(decompressedFileStream))
                            {
                                rJson = textReader.ReadToEnd();
                            }
                        }
                    }

                    exoneracion = JsonConvert.DeserializeObject<RootExoneracion>(rJson);
                }
            }

            return exoneracion;
        }

        #region Impresora

        /// <summary>
        /// Prints a one-page cancellation notice on the printer chosen by
        /// ObtenerNombreImpresoraRestaurente. Any failure, including a missing printer, is written
        /// to the log file and not rethrown, so callers never see printing errors.
        /// </summary>
        public void ImprimirAnulacionFactura(Factura factura, string usuario, string justificacion)
        {
            try
            {
                UtilidadesLogicaNegocios uln = new UtilidadesLogicaNegocios();
                Printer printer = new Printer(uln.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraCocina.txt", @"C:\MIRILIX_System\ImpresoraFacturar.txt"), "IBM860");
                printer.AlignCenter();
                // Uses the electronic receipt number when one is set, otherwise the internal
                // invoice number.
                printer.Append("Anulación factura " + (!string.IsNullOrEmpty(factura.NumeroComprobanteElectronico) ? factura.NumeroComprobanteElectronico : factura.Numero.ToString() ?? ""));
                printer.AlignLeft();
                printer.Append("Num:" + factura.NumeroOrden);
                printer.Append("Cliente " + factura.ANombreDe);
                printer.Append("Hora anulación " + System.DateTime.Now.ToString());
                printer.Append("Usuario: " + usuario);
                printer.NormalWidth();
                printer.Append("Justificación: " + justificacion);
                printer.NormalWidth();
                printer.FullPaperCut();
                printer.PrintDocument();
            }
            catch (Exception ex)
            {
                try
                {
                    // A failure while logging is swallowed by the inner catch, so a locked or
                    // missing log folder cannot raise from here.
                    using (StreamWriter sw = File.AppendText(@"C:\MIRILIX_System\Bitacora.txt"))
                    {
                        sw.WriteLine("---------------Evento----------------");
                        sw.WriteLine("Fecha: " + DateTime.Now.ToString("dd/MMM/yyyy HH:mm:ss"));
                        sw.WriteLine("Error: " + ex.Message);
                        sw.WriteLine("StackTrace: " + ex.StackTrace);
                        sw.WriteLine("ToString: " + ex.ToString());
                        sw.WriteLine("----------------------------------------");
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (Exception)
                {


                }
            }
        }

        /// <summary>
        /// Prints one kitchen ticket per distinct TipoCocina among the invoice items. Items with a
        /// null TipoCocina are never printed. The outer catch surrounds the whole ForEach, so an
        /// exception in one group stops any groups not yet printed, and the error is only logged.
        /// </summary>
        public void ImprimirComanda(Factura factura, string usuario)
        {
            string nombreImpresora;
            try
            {
                UtilidadesLogicaNegocios uln = new UtilidadesLogicaNegocios();
                // The printer is resolved once and reused for every kitchen-type ticket in this
                // call.
                nombreImpresora = uln.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraCocina.txt", @"C:\MIRILIX_System\ImpresoraFacturar.txt");
                factura.ListadoFacturaItem.GroupBy(r => r.TipoCocina).ToList().ForEach(r =>
                {
                    if (r.Key != null)
                    {
                        CategoriasMenuLogicaNegocios categoriasMenuLogicaNegocios = new CategoriasMenuLogicaNegocios();
                        #region Imprime
                        var tipoCocina = "";

                        // Codes outside the three listed cases leave the title as just "Orden ",
                        // but the ticket is still printed.
                        switch (r.Key)
                        {
                            case "02":
                                tipoCocina = "Heladería";
                                break;
                            case "01":
                                tipoCocina = "Cocina";
                                break;
                            case "03":
                                tipoCocina = "Pollos";
                                break;
                        }

                        Printer printer = new Printer(nombreImpresora, "IBM860");
                        printer.AlignCenter();
                        printer.DoubleWidth2();
                        printer.Append("Orden " + tipoCocina);
                        printer.AlignLeft();
                        printer.Append("Num:" + factura.NumeroOrden);
                        printer.Append(factura.Orden?.PrioridadDescripcion != null ? factura.Orden.PrioridadDescripcion : "");
                        printer.Append("Cliente " + factura.ANombreDe);
                        printer.Append("Hora pedido " + factura.FechaRegistro.ToString());
                        printer.Append("Cajero: " + usuario);
                        printer.NormalWidth();
                        int maxLeft = printer.ColsNomal;
                        var comanda = "";
                        var extra = "";
                        var ingredientesExtra = "";
                        printer.DoubleWidth2();
                        // Items are filtered again by the group key rather than iterating the
                        // group, so each ticket holds exactly the items whose TipoCocina equals
                        // r.Key.
                        foreach (var itemOrden in factura.ListadoFacturaItem.Where(x => x.TipoCocina == r.Key).ToList())
                        {
                            categoriasMenuLogicaNegocios.Obtener(new CategoriasMenu() { CategoriaMenu = itemOrden.CategoriaMenu });
                            #region Itemes Ordenes
                            printer.NewLine();
                            // Prefers the catalogue item name and falls back to the free-text
                            // description. Asterisks are stripped from either. DescripcionItem
                            // must be non-null when Item or its name is missing.
                            comanda = itemOrden.Item != null && !string.IsNullOrEmpty(itemOrden.Item.Nombre) ? itemOrden.Item.Nombre.Replace("*", "") : itemOrden.DescripcionItem.Replace("*", "");
                            extra = string.IsNullOrWhiteSpace(itemOrden.Obaservaciones) ? "" : " Obs: " + itemOrden.Obaservaciones +".";
                            // Quantity is rounded to whole units with Math.Round's default to-even
                            // rule, so 2.5 prints as 2, 3.5 prints as 4, and 1.4 prints as 1.
                            printer.Append(Math.Round((decimal)itemOrden.Cantidad, 0).ToString() + " - " + comanda + extra);

                            #region Recetas
                            foreach (var receta in itemOrden.ListadoFacturaItemHijos)
                            {
                                // Recipe lines whose ingredient has an interchangeable option are
                                // marked with a leading "--", and all recipe lines are indented
                                // four spaces. ListadoFacturaItemHijos is iterated without a null
                                // check.
                                ingredientesExtra = receta.ItemReceta != null && receta.ItemReceta.ItemRecetaIntercambiable != null ? "--" : "";
                                ingredientesExtra += receta.DescripcionItem;
                                printer.Append("    " + ingredientesExtra);
                            }
                            #endregion

                            #region Extras
                            // When there are no extras, an empty line is still appended in place
                            // of the "Extras:" header. A null extras list is treated as empty by
                            // the loop below.
                            extra = itemOrden.ListadoFacturaItemExtras != null && itemOrden.ListadoFacturaItemExtras.Count > 0 ? "Extras:" : "";
                            printer.Append(extra);
                            ingredientesExtra = "";
                            foreach (var extra2 in itemOrden.ListadoFacturaItemExtras ?? new List<FacturaItem>())
                            {
                                ingredientesExtra = extra2.DescripcionItem;
                                printer.Append("    Cantidad: " + extra2.Cantidad + " - " + ingredientesExtra);
                            }
                            #endregion
                            #endregion

                        }
                        var parametroLogicaNegocio = new ParametroLogicaNegocio();
                        // Parameter 124 holds the number of blank lines fed before the cut. The
                        // loop runs from 0 to that value inclusive, so a value of "3" emits 4 new
                        // lines. A missing, empty or non-numeric value adds none.
                        var parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 124 });
                        if (parametro != null && !string.IsNullOrEmpty(parametro.Valor))
                        {
                            int lineas = 0;
                            if (int.TryParse(parametro.Valor, out lineas))
                            {
                                for (int i = 0; i <= lineas; i++)
                                {
                                    printer.NewLine();
                                }
                            }
                        }
                        printer.NormalWidth();
                        // Each kitchen type gets its own cut and its own PrintDocument call,
                        // producing separate paper slips.
                        printer.FullPaperCut();
                        printer.PrintDocument();
                        #endregion
                    }

                });
            }
            catch (Exception ex)
            {
                try
                {
                    using (StreamWriter sw = File.AppendText(@"C:\MIRILIX_System\Bitacora.txt"))
                    {
                        sw.WriteLine("---------------Evento----------------");
                        sw.WriteLine("Fecha: " + DateTime.Now.ToString("dd/MMM/yyyy HH:mm:ss"));
                        sw.WriteLine("Error: " + ex.Message);
                        sw.WriteLine("StackTrace: " + ex.StackTrace);
                        sw.WriteLine("ToString: " + ex.ToString());
                        sw.WriteLine("----------------------------------------");
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (Exception)
                {


                }
            }
        }

        /// <summary>
        /// Hilo de Imprimir
        /// </summary>
        public static Task<int> ImprimirAsinc(Factura factura)
        {
            FacturaLogicaNegocio lnNegocio = new FacturaLogicaNegocio();
            // Printing runs on a thread-pool task that is returned without being awaited, so
            // exceptions surface only when the caller observes the task. The result adds the two
            // print calls' return values. The invoice print is evaluated before the raffle ticket
            // print.
            Task<int> task1 = Task.Factory.StartNew<int>(() =>
            {
                return lnNegocio.ImprimirFactura(factura, false) + lnNegocio.ImprimirTiqueteRifa(factura);
            });
            return task1;
        }
        #endregion

        #region Antigua DBMovimientos
        public static Task<int> RegistrarFactura(Factura factura, string accion)
        {
            FacturaLogicaNegocio lnNegocio = new FacturaLogicaNegocio();
            // Same pattern as ImprimirAsinc: registration runs on a background task and the caller
            // must observe the task to get the count or any exception.
            Task<int> task1 = Task.Factory.StartNew<int>(() =>
            {
                return lnNegocio.RegistrarFactura(factura ,accion);
            });

            return task1;
        }
        #endregion

        #region Descarga CE
        /// <summary>
        /// Returns true only if both connecting (with or without SSL) and logging in succeed. Any
        /// exception, such as a bad host, port or credentials, yields false. The finally block
        /// disconnects whenever a connection was opened, including after a successful test.
        /// </summary>
        public bool ProbarConeccionDescargarCE(bool enableSslBajarCE, string hostBajarCE, int puertoBajarCE,
            string cuentaCorreoBajarCE, string credencialesBajarCE)
        {
            Imap4Client imap = new Imap4Client();
            try
            {
                if (enableSslBajarCE)
                {
                    imap.ConnectSsl(hostBajarCE, puertoBajarCE);
                }
                else
                {
                    imap.Connect(hostBajarCE, puertoBajarCE);
                }
                imap.Login(cuentaCorreoBajarCE, credencialesBajarCE);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (imap.IsConnected)
                {
                    imap.Disconnect();
                }
            }
        }
        #endregion

        #region Configuración del Local
        /// <summary>
        /// impresora1 vendría siendo la impresora de la cocina, la impresora2 siendo la impresora de la caja
        /// </summary>
        public string ObtenerNombreImpresoraRestaurente(string impresora1, string impresora2)
        {
            string nombreImpresora = "";
            ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
            StreamReader lector = null;
            // Parameter 2 is read before anything else, so a missing parameter row throws here,
            // outside the try, and reaches the caller.
            nombreImpresora = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 2 }).Valor.ToString();
            try
            {
                //Intenta obtener el nombre de la impresora desde el txt
                lector = File.Exists(impresora1) ? new StreamReader(impresora1) : new StreamReader(Stream.Null);
                string linea;
                while ((linea = lector.ReadLine()) != null)
                {
                    if (string.IsNullOrEmpty(linea.Trim()))
                    {
                        break;
                    }
                    else
                    {
                        return linea.Trim();
                    }
                }
                lector.Close();

                if (!string.IsNullOrEmpty(impresora2))
                {
                    // Unlike the first path, this file is opened without an existence check. A
                    // missing file throws, the empty catch absorbs it, and the method returns the
                    // parameter-2 value read at the start.
                    lector = new StreamReader(impresora2);
                    while ((linea = lector.ReadLine()) != null)
                    {
                        if (string.IsNullOrEmpty(linea.Trim()))
                        {
                            break;
                        }
                        else
                        {
                            return linea.Trim();
                        }
                    }
                    lector.Close();
                }
                //Obtiene el nombre de la impresora de los parametros
                nombreImpresora = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 2 }).Valor.ToString();
                return nombreImpresora;
            }
            catch (Exception)
            {}
            finally
            {
                // Closes whichever reader is still open on every exit path, including the early
                // returns inside the loops.
                try
                {
                    if (lector!=null)
                    {
                        lector.Close();
                    }
                }catch (Exception) { }
            }
            return nombreImpresora;
        }

        #endregion

        #region Configuración
        /// <summary>
        /// Passes the table, field and where text straight to the data layer and returns its result
        /// unchanged.
        /// </summary>
        public int ObtenerValorMaximo(string tabla, string campo, string where)
        {
            UtilidadesAccesoDatos utilidadesAccesoDatos = new UtilidadesAccesoDatos();
            return utilidadesAccesoDatos.ObtenerValorMaximo(tabla, campo, where);
        }

        /// <summary>
        /// Same pass-through as ObtenerValorMaximo, but the data layer's Nube variant is called.
        /// </summary>
        public int ObtenerValorMaximoNube(string tabla, string campo, string where)
        {
            UtilidadesAccesoDatos utilidadesAccesoDatos = new UtilidadesAccesoDatos();
            return utilidadesAccesoDatos.ObtenerValorMaximoNube(tabla, campo, where);
        }

        /// <summary>
        /// Pass-through to the data layer's ActualizarCampo, returning its integer result.
        /// </summary>
        public int ActualizarCampo(string tabla, string campo, string where)
        {
            UtilidadesAccesoDatos utilidadesAccesoDatos = new UtilidadesAccesoDatos();
            return utilidadesAccesoDatos.ActualizarCampo(tabla, campo, where);
        }
        #endregion

        #region Comprobante Electrónico
        /// <summary>
        /// Crea el consecutivo del comprobante electrónico
        /// </summary>
        public string ConsecutivoCE(int tipoComprabante, int terminal, System.DateTime fecha)
        {
            // Each call reserves a number: the counter stored for the local, terminal and
            // receipt-type combination is read and saved back before the string is built. A first
            // call for a combination inserts the counter with the value 1. Later calls add 1 to
            // the stored value and update the record.
            ConsecutivoComprobanteElectronicoLogicaNegocio consecutivoLogicaNegocio = new ConsecutivoComprobanteElectronicoLogicaNegocio();
            ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
            var emisorLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            var emisor = emisorLogicaNegocio.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = 1 });
            string dia = fecha.Day.ToString("00");
            string mes = fecha.Month.ToString("00");
            string año = fecha.Year.ToString().Substring(2, 2);
            // The emitter identification must be numeric. It is left-padded to twelve digits.
            string identificacion = Convert.ToDecimal(emisor.Identificacion).ToString("000000000000");
            // Parameter 1 must hold an integer. It becomes the three-digit local part of the
            // number.
            var idLocal = int.Parse(parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 1 }).Valor);
            ConsecutivoComprobanteElectronico consecutivoComprobanteElectronico = consecutivoLogicaNegocio.Obtener(new ConsecutivoComprobanteElectronico()
            { IdLocal = idLocal, IdTerminal = terminal, TipoComprobante = tipoComprabante });
            if (consecutivoComprobanteElectronico == null)
            {
                consecutivoComprobanteElectronico = new ConsecutivoComprobanteElectronico()
                { IdLocal = idLocal, IdTerminal = terminal, TipoComprobante = tipoComprabante, Consecutivo = 1 };
                consecutivoLogicaNegocio.Insertar(consecutivoComprobanteElectronico);
            }
            else
            {
                consecutivoComprobanteElectronico.Consecutivo = consecutivoComprobanteElectronico.Consecutivo + 1;
                consecutivoLogicaNegocio.Modificar(consecutivoComprobanteElectronico);
            }
            int NumeroConsecutivo = (int)consecutivoComprobanteElectronico.Consecutivo;
            // Builds a 20-digit number: 3 digits of local, 5 of terminal, 2 of type and 10 of
            // sequence. For local 1, terminal 2, type 1 and sequence 57 this gives
            // 00100002010000000057.
            string consecutivo = idLocal.ToString("000") + terminal.ToString("00000") + tipoComprabante.ToString("00") + NumeroConsecutivo.ToString("0000000000");
            string cedulaCorrecta = "506" + dia + mes + año + identificacion + consecutivo + 3 + consecutivo.Substring(12, 8);
            return consecutivo;
        }

        /// <summary>
        /// Builds the 50-character key. The parts are "506", then day, month and the last two
        /// digits of a four-digit year, then the identification padded to 12 digits. Next come the
        /// 20-digit consecutive and a literal 1, then the 8 characters starting at index 12 of the
        /// consecutive. For a 20-digit consecutive from ConsecutivoCE with sequence 57, that tail
        /// is 00000057. An identification of 123456789 becomes 000123456789.
        /// </summary>
        public string ClaveCE(string numeroConscutivo, System.DateTime fecha, string identificacion)
        {
            string dia = fecha.Day.ToString("00");
            string mes = fecha.Month.ToString("00");
            string año = fecha.Year.ToString().Substring(2, 2);
            // Int64.Parse throws on non-numeric or empty identification. The consecutive must have
            // at least 20 characters, or Substring throws.
            identificacion = Int64.Parse(identificacion).ToString("000000000000");
            string cedulaCorrecta = "506" + dia + mes + año + identificacion + numeroConscutivo + 1 + numeroConscutivo.Substring(12, 8);
            return cedulaCorrecta;

        }

        /// <summary>
        /// Does nothing without internet access. A token is requested only when at least one
        /// receipt has Estado "01". Each such receipt's status is then queried with that token.
        /// Nothing is queried when no token is obtained.
        /// </summary>
        public void ConsultarComprobantesPendiente()
        {
            if (Utilidades.HayConeccionInternet())
            {
                ComprobanteElectronicoLogicaNegocio lnNegocio = new ComprobanteElectronicoLogicaNegocio();
                var lstComprobantes = lnNegocio.ConsultarPorIds(new ComprobanteElectronico() { Estado = "01" });
                if (lstComprobantes.Count > 0)
                {

                    var emisorLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
                    var emisor = emisorLogicaNegocio.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = 1 });
                    TokenHacienda hacienda = new TokenHacienda();
                    // Emitter 1's ATV user and password are trimmed before the token request. Null
                    // values would throw here.
                    hacienda.GetTokenHacienda(emisor.UsuarioATV.Trim(), emisor.Contrasenna.Trim());
                    string accessToken = hacienda.accessToken;
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        foreach (var item in lstComprobantes)
                        {
                            lnNegocio.CosultarEstadoComprobanteEletronico(accessToken, item, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests the token whenever internet is available, even if no receipts have Estado "05".
        /// Every such receipt is sent individually. A failure on one is swallowed, so the remaining
        /// receipts are still attempted.
        /// </summary>
        public void EnviarFacturasPendientesHacienda()
        {
            if (Utilidades.HayConeccionInternet())
            {
                var emisorLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
                var emisor = emisorLogicaNegocio.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = 1 });
                TokenHacienda hacienda = new TokenHacienda();
                hacienda.GetTokenHacienda(emisor.UsuarioATV.Trim(), emisor.Contrasenna.Trim());
                string accessToken = hacienda.accessToken;
                ComprobanteElectronicoLogicaNegocio lnNegocio = new ComprobanteElectronicoLogicaNegocio();
                // Receipts are loaded before the token check, but they are sent only when a
                // non-empty access token was obtained.
                var lstComprobantes = lnNegocio.ConsultarPorIds(new ComprobanteElectronico() { Estado = "05" });
                if (!string.IsNullOrEmpty(accessToken))
                {
                    foreach (var item in lstComprobantes)
                    {
                        try
                        {
                            lnNegocio.EnviarComprobanteElectrinico(item, accessToken);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        #endregion
    }
}
