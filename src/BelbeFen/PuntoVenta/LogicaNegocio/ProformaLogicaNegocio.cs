/*
 * Business logic for proformas, which are restaurant orders tied to a table. Plain reads and
 * writes go straight to ProformaAccesoDatos. RegistrarProforma coordinates the header, its items
 * and their recipe rows according to an action code, and most of those writes run inside
 * transactions. The printing methods turn a proforma into either a pre-bill with totals and a 10%
 * service charge or a kitchen order ticket; values read through ParametroLogicaNegocio choose the
 * ticket class, the printing path and the number of feed lines. The GDI printing path passes data
 * to its PrintPage handler through two public fields, and print failures are appended to a log
 * text file rather than thrown.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Data;
using System.Diagnostics;
using Comun;
using System.IO;
using System.Drawing.Printing;
using System.Windows.Forms;
using MonkeyPrint.Printer;
using Entidades.Ventas;
using Entidades.Restaurante;
using LogicaNegocios;
using LogicaNegocios.Ventas;
using LogicaNegocios.Restaurante;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Holds no connection or cache. Every method creates the data-access or business objects it
    /// needs per call, so instances can be created freely; only the two print fields below carry
    /// state between calls.
    /// </summary>
    public class ProformaLogicaNegocio
    {
        /// <summary>
        /// Shared state for pd_PrintPage. ImprimirComanda and ImprimirComandaNuevo assign both
        /// fields before calling PrintDocument.Print, because the PrintPage event handler has no
        /// other way to reach the proforma and the waiter being printed.
        /// </summary>
        public Proforma ProformaImprimir;
        public Usuario UsuarioImprimir;

        /// <summary>
        /// This method and the simple ones after it each build a fresh ProformaAccesoDatos and
        /// return its result unchanged, so any validation or null handling comes from the data
        /// layer.
        /// </summary>
        public Boolean Existe(Proforma proforma)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.Existe(proforma);
        }

        public int Insertar(Proforma proforma)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.Insertar(proforma);
        }

        public int Modificar(Proforma proforma)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.Modificar(proforma);
        }

        public int Eliminar(Proforma proforma)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.Eliminar(proforma);
        }

        public Proforma Obtener(Proforma proforma)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.Obtener(proforma);
        }

        public Proforma ObtenerDetalle(int idProforma)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.ObtenerDetalle(idProforma);
        }

        public Proforma ConsultarPorMesa(int idMesa, string estado)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.ConsultarPorMesa(idMesa, estado);
        }

        public List<Proforma> ConsultarPorTipoMesa(string tipoMesa, string estado, int idMesa)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.ConsultarPorTipoMesa(tipoMesa, estado, idMesa);
        }

        public List<Proforma> ObtenerTodos()
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.ObtenerTodos();
        }

        /// <summary>
        /// All five filters are forwarded untouched; top is passed as a string and the nullable
        /// flag keeps null distinct from false for the data layer.
        /// </summary>
        public List<Proforma> ObtenerPorEstado(string estados, string numero, string aNombreDe, string top, bool? soloMostrarSoloFacturadas)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.ObtenerPorEstado(estados, numero, aNombreDe, top, soloMostrarSoloFacturadas);
        }

        public List<Proforma> Consultar(Proforma proforma)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.Consultar(proforma);
        }

        /// <summary>
        /// Applies one action code to the proforma and returns the same instance, which now carries
        /// any assigned ids. "01"/"08" insert a full new proforma, "02" updates it and applies
        /// per-item actions, "03" deletes the header, and "07" marks items and header with
        /// cancellation states. Any other code falls through all branches and returns the proforma
        /// without touching storage.
        /// </summary>
        public Proforma RegistrarProforma(Proforma proforma, string accion)
        {
            ProformaAccesoDatos proformaAccesoDatos = new ProformaAccesoDatos();
            LocalLogicaNegocio localLogicaNegocio = new LocalLogicaNegocio();
            ProformaItemLogicaNegocio proformaItemLogicaNegocio = new ProformaItemLogicaNegocio();
            BodegaInventarioLogicaNegocio objBodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();
            UtilidadesLogicaNegocios utils;

            // The two codes share one insert path. Everything inside the scope commits only when
            // Complete is reached, so an exception anywhere rolls back the header, the items and
            // the recipe rows together.
            if (accion == "01" || accion == "08")
            {
                using (TransactionScope transaction = new TransactionScope())
                {
                    utils = new UtilidadesLogicaNegocios();
                    localLogicaNegocio.Obtener(new Local { IdLocal = 1 });
                    // Numero and IdProforma are both taken from ObtenerValorMaximo over the whole
                    // Proforma table. The "1 = 1" filter means the whole table is considered.
                    proforma.Numero = utils.ObtenerValorMaximo("Proforma", "Numero", "1 = 1");
                    proforma.IdProforma = utils.ObtenerValorMaximo("Proforma", "IdProforma", "1 = 1");

                    // Items must carry the new IdProforma before they are inserted, and it is also
                    // copied into each recipe row below as IdProformaPadre.
                    proforma.ListadoProformaItem.ForEach(x => x.IdProforma = proforma.IdProforma);
                    proformaAccesoDatos.Insertar(proforma);

                    // Item ids are scoped by proforma: the filter restricts ObtenerValorMaximo to
                    // rows of this IdProforma. The header is inserted first, so each item insert
                    // can see the header row and the items inserted before it.
                    foreach (ProformaItem item in proforma.ListadoProformaItem)
                    {
                        item.IdProformaItem = utils.ObtenerValorMaximo("ProformaItem", "IdProformaItem", "IdProforma = " + proforma.IdProforma);
                        proformaItemLogicaNegocio.Insertar(item);
                    }

                    ProformaItemRecetaLogicaNegocios proformaItemRecetaLogicaNegocio = new ProformaItemRecetaLogicaNegocios();
                    // Recipe rows are handled in a second pass after all items exist, because each
                    // recipe copies IdProformaItem, IdItem and NumeroLinea from the parent item
                    // assigned in the previous loop.
                    foreach (ProformaItem proformaItem in proforma.ListadoProformaItem)
                    {
                        foreach (ProformaItemReceta proformaRecetaItem in proformaItem.ListadoProformaItemReceta)
                        {
                            // Unlike item ids, recipe ids are drawn across the whole
                            // ProformaItemReceta table ("1 = 1"), not per proforma.
                            proformaRecetaItem.IdProformaItemReceta = utils.ObtenerValorMaximo("ProformaItemReceta", "IdProformaItemReceta", "1 = 1");
                            proformaRecetaItem.IdItemPadre = proformaItem.IdItem;
                            proformaRecetaItem.IdProformaItem = proformaItem.IdProformaItem;
                            proformaRecetaItem.IdProformaPadre = proformaItem.IdProforma;
                            proformaRecetaItem.NumeroLineaPadre = proformaItem.NumeroLinea;

                            proformaItemRecetaLogicaNegocio.Insertar(proformaRecetaItem);
                        }
                    }

                    transaction.Complete();
                }
            }
            else if (accion == "02")
            {
                ProformaItemRecetaLogicaNegocios proformaItemRecetaLogicaNegocios = new ProformaItemRecetaLogicaNegocios();
                utils = new UtilidadesLogicaNegocios();

                // The header update and all item changes share this scope; if any step throws,
                // Complete is skipped and nothing is committed.
                using (TransactionScope transaction2 = new TransactionScope())
                {
                    proforma.ListadoProformaItem.ForEach(x => x.IdProforma = proforma.IdProforma);
                    proformaAccesoDatos.Modificar(proforma);

                    // When VieneDeProforma is set, every stored item of this proforma is deleted
                    // and every item in memory is re-marked "01", so the loop below reinserts the
                    // full list instead of applying individual changes. In that case
                    // listadoProformaItemAEliminar is ignored.
                    if (proforma.VieneDeProforma)
                    {
                        proformaItemLogicaNegocio.EliminarPorIdProforma(proforma.IdProforma.Value);
                        proforma.ListadoProformaItem.ForEach(x => x.accion = "01");
                    }

                    // A copy of the list is enumerated, so a change to ListadoProformaItem during
                    // the loop cannot invalidate the enumerator. Items whose accion is not "01",
                    // "02" or "03" are left as they are.
                    foreach (ProformaItem item in proforma.ListadoProformaItem.ToList())
                    {
                        // New items get an id scoped to this proforma and are inserted before
                        // their recipe rows, which need that id.
                        if (item.accion == "01")
                        {
                            item.IdProformaItem = utils.ObtenerValorMaximo("ProformaItem", "IdProformaItem", "IdProforma = " + proforma.IdProforma);
                            proformaItemLogicaNegocio.Insertar(item);

                            // Si el producto trae ingredientes en product bundle
                            foreach (var proformaItemReceta in item.ListadoProformaItemReceta)
                            {
                                proformaItemReceta.IdProformaItemReceta = utils.ObtenerValorMaximo("ProformaItemReceta", "IdProformaItemReceta", "1 = 1");
                                proformaItemReceta.IdItemPadre = item.IdItem;
                                proformaItemReceta.IdProformaItem = item.IdProformaItem;
                                proformaItemReceta.IdProformaPadre = item.IdProforma;
                                proformaItemReceta.NumeroLineaPadre = item.NumeroLinea;
                                proformaItemRecetaLogicaNegocios.Insertar(proformaItemReceta);
                            }
                        }
                        else
                        {
                            if (item.accion == "02")
                            {
                                proformaItemLogicaNegocio.Modificar(item);
                            }

                            else
                            {
                                if (item.accion == "03")
                                {
                                    // Recipe rows of the item are deleted before the item itself,
                                    // keeping no child rows that point to a removed item.
                                    proformaItemRecetaLogicaNegocios.Eliminar(item.IdProformaItem.Value, item.IdProforma.Value);
                                    proformaItemLogicaNegocio.Eliminar(item);
                                }

                            }
                        }
                    }

                    // Removed items are not deleted here. They are updated in place to Estado '05'
                    // with the item's own RazonAnulacion, so the rows stay stored with that state.
                    if (!proforma.VieneDeProforma)
                    {
                        foreach (ProformaItem proformaItem in proforma.listadoProformaItemAEliminar)
                        {
                            // An IdProformaItem of null or 0 means the item was never stored, so
                            // there is no row to update.
                            if (proformaItem.IdProformaItem != null && proformaItem.IdProformaItem != 0)
                            {
                                // Single quotes are doubled because the reason is placed inside a
                                // quoted SQL literal in the update text. For example, a reason of
                                // "no quiso" stays as is, while "it's cold" becomes "it''s cold".
                                string razonAnulacion = (proformaItem.RazonAnulacion == null ? "" : proformaItem.RazonAnulacion.Replace("'", "''"));
                                utils.ActualizarCampo("ProformaItem", "Estado = '05', RazonAnulacion = '" + razonAnulacion + "'",
                                        "IdProforma = " + proforma.IdProforma + " and IdProformaItem=" + proformaItem.IdProformaItem);
                            }
                        }
                    }

                    transaction2.Complete();
                }
            }
            else if (accion == "03")
            {
                // Only the header is passed to the data layer here. No item or recipe handling
                // happens in this method and no transaction scope is opened.
                proformaAccesoDatos.Eliminar(proforma);
            }
            else if (accion == "07")
            {

                #region Anulacion
                // Every stored item in both the active list and the removal list is set to Estado
                // '05'. Each item takes proforma.Observaciones as its reason instead of its own
                // RazonAnulacion.
                UtilidadesLogicaNegocios objUtilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                foreach (ProformaItem item in proforma.ListadoProformaItem)
                {
                    if (item.IdProformaItem != null && item.IdProformaItem != 0)
                    {
                        string razonAnulacion = (proforma.Observaciones == null ? "" : proforma.Observaciones.Replace("'", "''"));
                        objUtilidadesLogicaNegocios.ActualizarCampo("ProformaItem", "Estado = '05', RazonAnulacion = '" + razonAnulacion + "'",
                                "IdProforma = " + proforma.IdProforma + " and IdProformaItem=" + item.IdProformaItem);
                    }
                }

                foreach (ProformaItem item in proforma.listadoProformaItemAEliminar)
                {
                    if (item.IdProformaItem != null && item.IdProformaItem != 0)
                    {
                        string razonAnulacion = (proforma.Observaciones == null ? "" : proforma.Observaciones.Replace("'", "''"));
                        objUtilidadesLogicaNegocios.ActualizarCampo("ProformaItem", "Estado = '05', RazonAnulacion = '" + razonAnulacion + "'",
                                "IdProforma = " + proforma.IdProforma + " and IdProformaItem=" + item.IdProformaItem);
                    }
                }

                // IsNull turns a NULL Observaciones into an empty string, so the appended text is
                // kept instead of the concatenation becoming NULL. For example, a stored "mesa 4"
                // plus "cliente se fue" yields "mesa 4cliente se fue", with no separator. Single
                // quotes are doubled the same way as for the item reasons.
                objUtilidadesLogicaNegocios.ActualizarCampo("Proforma", "Estado = '06', Observaciones= IsNull(Observaciones, '')+ '" + (proforma.Observaciones ?? "").Replace("'", "''") + "'", "IdProforma = " + proforma.IdProforma);
                #endregion
            }
            // In the "01"/"08" branch the returned object carries the newly assigned Numero,
            // IdProforma and item ids.
            return proforma;
        }

        /// <summary>
        /// A null idProforma is passed through to the data layer unchanged.
        /// </summary>
        public DataSet ReporteProforma(int? idProforma)
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.ReporteProforma(idProforma);
        }

        /// <summary>
        /// Prints a pre-bill ticket with the order lines, subtotal, service and total. reeimpreso
        /// is not read. Any exception is caught and logged to the log file, so callers never see a
        /// print failure.
        /// </summary>
        public void ImprimirPedidoRestaurantePrefactura(Proforma proforma, bool reeimpreso = false)
        {
            try
            {
                ParametroLogicaNegocio objParametroLogicaNegocio = new ParametroLogicaNegocio();
                Parametro parametro;
                bool conDecimales = false;

                // Only a parameter value of exactly "1" enables decimals in the totals. A missing
                // parameter, an empty value or any other value leaves conDecimales false.
                parametro = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 28 });
                if (parametro != null && !string.IsNullOrEmpty(parametro.Valor))
                {
                    if (parametro.Valor == "1")
                    {
                        conDecimales = true;
                    }
                }

                // This parameter selects the ticket class below: "1" uses CrearTicket58, anything
                // else, including a missing parameter, uses CrearTicket.
                parametro = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 11 });

				#region Agregar * a impuesto ventas

				// Items with taxes greater than zero get a "*" appended to their name, or to their
				// comment when the name is empty. This changes the caller's objects, so the mark
				// stays after printing, and a second call on the same proforma appends another
				// "*".
				foreach (var item in proforma.ListadoProformaItem)
				{
					if (item.TotalImpuestos != null)
					{
						if (item.TotalImpuestos > 0)
						{
							if (string.IsNullOrEmpty(item.Item.Nombre))
								item.Comentario += "*";
							else
								item.Item.Nombre += "*";
						}
					}
				}

				#endregion

                // The two branches differ only in the ticket class and in the header lines: this
                // one prints the table id and a bare date, the other prints a "Fecha:" label and
                // no table.
                if (parametro != null && parametro.Valor == "1")
                {
                    CrearTicket58 crearTicket = new CrearTicket58();
                    LocalLogicaNegocio localLogicaNegocio = new LocalLogicaNegocio();
                    // A missing local is replaced by an empty Local so the header lines do not
                    // dereference null. Its name and address are then printed as whatever the
                    // empty object holds.
                    Local local = localLogicaNegocio.Obtener(new Local { IdLocal = 1 });
                    local = (local == null ? new Local() : local);

                    crearTicket.TextoCentro("Informe de Orden");
                    crearTicket.TextoCentro("Mesa " + proforma.IdMesa);
                    crearTicket.TextoCentro(local.Nombre);
                    crearTicket.TextoCentro(local.Direccion);
                    crearTicket.TextoCentro(proforma.FechaRegsitro.ToString());
                    crearTicket.TextoIzquierda("");
                    crearTicket.TextoIzquierda("");
                    crearTicket.EncabezadoVenta();
                    crearTicket.lineasPunto();

                    string fila = "";
                    // The line text is the item name, or the comment when the name is empty.
                    // Item.Item must be non-null, and Cantidad and PrecioConImpuesto must have
                    // values, or .Value throws; that throw is caught by the outer handler, so
                    // nothing is printed.
                    foreach (ProformaItem item in proforma.ListadoProformaItem)
                    {
                        if (string.IsNullOrEmpty(item.Item.Nombre))
                            fila = item.Comentario;
                        else
                            fila = item.Item.Nombre;

                        // Quantity, unit price and line total are rounded to whole numbers on each
                        // line regardless of conDecimales. That flag affects only the totals
                        // below.
                        crearTicket.AgregaArticulo(fila, Math.Round(item.Cantidad.Value, 0), Math.Round(item.PrecioConImpuesto.Value, 0), Math.Round((decimal)item.Total, 0));
                    }

                    crearTicket.TextoIzquierda("");
                    // The subtotal sums item Total values. The service charge is 10% of SubTotal
                    // plus TotalImpuestos, counted only for items with CobrarServicio. For
                    // example, items with Total 1130 (served) and 565 (not served), where the
                    // first has SubTotal 1000 and taxes 130, give subtotal 1695, service 113 and
                    // total 1808.
                    decimal subtotal = (decimal)proforma.ListadoProformaItem.Sum(y => y.Total);
                    decimal servicio = (decimal)proforma.ListadoProformaItem.Where(x => x.CobrarServicio).Sum(y => y.TotalImpuestos + y.SubTotal) * (decimal)0.1;
                    decimal total = subtotal + servicio;

                    crearTicket.AgregarTotales("Subtotal......", Convert.ToDecimal(subtotal), conDecimales);
                    crearTicket.AgregarTotales("Servicio......", Convert.ToDecimal(servicio), conDecimales);
                    crearTicket.AgregarTotales("Total.........", Convert.ToDecimal(total), conDecimales);
                    // The feed loop runs from 0 through the parsed value inclusive, so a value of
                    // 3 adds 4 blank lines. A value that does not parse adds none.
                    parametro = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 5 });
                    if (parametro != null)
                    {
                        int lineasEnfeedDelPapel = 0;
                        if (int.TryParse(parametro.Valor, out lineasEnfeedDelPapel))
                        {
                            for (int i = 0; i <= lineasEnfeedDelPapel; i++)
                            {
                                crearTicket.TextoIzquierda("");
                            }
                        }
                    }
                    UtilidadesLogicaNegocios objUtilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                    // The billing-printer file is passed first and the kitchen file second, the
                    // reverse of the order used for kitchen tickets.
                    string impresora = objUtilidadesLogicaNegocios.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraFacturar.txt", @"C:\MIRILIX_System\ImpresoraCocina.txt");
                    crearTicket.CortaTicket();
                    crearTicket.ImprimirTicket(impresora);
                }

                else
                {
                    // Same ticket content as the branch above, built with CrearTicket instead of
                    // CrearTicket58.
                    CrearTicket crearTicket = new CrearTicket();
                    LocalLogicaNegocio localLogicaNegocio = new LocalLogicaNegocio();
                    Local local = localLogicaNegocio.Obtener(new Local { IdLocal = 1 });
                    local = (local == null ? new Local() : local);

                    crearTicket.TextoCentro("Informe de Orden");
                    crearTicket.TextoCentro(local.Nombre);
                    crearTicket.TextoCentro(local.Direccion);
                    crearTicket.TextoIzquierda("Fecha: " + proforma.FechaRegsitro.ToString());
                    crearTicket.TextoIzquierda("");
                    crearTicket.TextoIzquierda("");
                    crearTicket.EncabezadoVenta();
                    crearTicket.lineasPunto();

                    // Items
                    string fila = "";
                    foreach (ProformaItem item in proforma.ListadoProformaItem)
                    {
                        if (string.IsNullOrEmpty(item.Item.Nombre))
                            fila = item.Comentario;
                        else
                            fila = item.Item.Nombre;

                        crearTicket.AgregaArticulo(fila, Math.Round(item.Cantidad.Value, 0), Math.Round(item.PrecioConImpuesto.Value, 0), Math.Round((decimal)item.Total, 0));
                    }

                    crearTicket.TextoIzquierda("");
                    decimal subtotal = (decimal)proforma.ListadoProformaItem.Sum(y => y.Total);
                    decimal servicio = (decimal)proforma.ListadoProformaItem.Where(x => x.CobrarServicio).Sum(y => y.TotalImpuestos + y.SubTotal) * (decimal)0.1;
                    decimal total = subtotal + servicio;
                    crearTicket.AgregarTotales("Subtotal......", Convert.ToDecimal(subtotal), conDecimales);
                    crearTicket.AgregarTotales("Servicio......", Convert.ToDecimal(servicio), conDecimales);
                    crearTicket.AgregarTotales("Total.........", Convert.ToDecimal(total), conDecimales);
                    parametro = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 5 });
                    if (parametro != null)
                    {
                        int lineasEnfeedDelPapel = 0;
                        if (int.TryParse(parametro.Valor, out lineasEnfeedDelPapel))
                        {
                            for (int i = 0; i <= lineasEnfeedDelPapel; i++)
                            {
                                crearTicket.TextoIzquierda("");
                            }
                        }
                    }
                    UtilidadesLogicaNegocios objUtilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                    string impresora = objUtilidadesLogicaNegocios.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraFacturar.txt", @"C:\MIRILIX_System\ImpresoraCocina.txt");
                    crearTicket.CortaTicket();
                    crearTicket.ImprimirTicket(impresora);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // AppendText creates the log file if it is missing and adds an entry with the
                    // time, message and stack trace. A failure to write the log is swallowed, so
                    // the original exception is lost in that case.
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
                catch (Exception e) { }
            }
        }

        /// <summary>
        /// Returns the first line of the billing-printer file, or parameter 2 when that line is
        /// blank or the file is empty. If the file cannot be opened, the parameter value read just
        /// before is returned. If reading parameter 2 itself throws, the result is an empty string.
        /// </summary>
        public string ObtenerNombreImpresoraPrefactura()
        {
            string impresora = "";
            ParametroLogicaNegocio objParametroLogicaNegocio = new ParametroLogicaNegocio();
            StreamReader fileLeer = null;
            
            try
            {
                // A missing parameter 2 makes .Valor throw a NullReferenceException. It is caught
                // below, and impresora is still "".
                impresora = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 2 }).Valor.ToString();
                fileLeer = new StreamReader(@"C:\MIRILIX_System\ImpresoraFacturar.txt");
                string strFinal;
                while ((strFinal = fileLeer.ReadLine()) != null)
                {
                    // Only the first line is examined, because both paths return. A non-blank line
                    // is returned untrimmed, so surrounding spaces become part of the printer
                    // name. For example, the line "  Epson " is returned with its spaces.
                    if (string.IsNullOrEmpty(strFinal.Trim()))
                        return impresora;
                    else
                        return strFinal;
                }
                fileLeer.Close();
            }
            catch (Exception ex)
            { }
            finally
            {
                // The finally block closes the reader on every path, including the early returns
                // inside the loop, which skip the Close call above.
                if (fileLeer != null)
                    fileLeer.Close();
            }
            return impresora;
        }

        /// <summary>
        /// Prints a kitchen ticket for the items still to be printed. Either a GDI document is sent
        /// through a print dialog, or a text ticket is built with CrearTicket58 or CrearTicket.
        /// reeimpreso is not read, and exceptions are logged rather than thrown.
        /// </summary>
        public void ImprimirComanda(Proforma proforma, Usuario usuario, bool reeimpreso = false)
        {
            try
            {
                ParametroLogicaNegocio objParametroLogicaNegocio = new ParametroLogicaNegocio();

				// Parameter 33 with value "1" selects the GDI path, which draws the ticket in
				// pd_PrintPage.
				Parametro parametroNew = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 33 });
				if (parametroNew != null && parametroNew.Valor == "1")
				{
					#region cambio

					// These fields must be set before Print, because pd_PrintPage reads them when
					// the page is rendered.
					ProformaImprimir = proforma;
					UsuarioImprimir = usuario;

					PrintDocument pd = new PrintDocument();
					// PaperSize dimensions are in hundredths of an inch, so 475 x 550 is 4.75 by
					// 5.5 inches. The name is left empty.
					PaperSize ticketWidth = new PaperSize("", 475, 550);
					UtilidadesLogicaNegocios objUtilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
				
                    // The kitchen-printer file is passed first and the billing file second, the
                    // opposite of the pre-bill order.
                    string impresora = objUtilidadesLogicaNegocios.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraCocina.txt", @"C:\MIRILIX_System\ImpresoraFacturar.txt");
				
					pd.PrinterSettings.PrinterName = impresora;
					pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
					pd.PrintController = new StandardPrintController();
					pd.DefaultPageSettings.Margins.Left = 0;
					pd.DefaultPageSettings.Margins.Right = 0;
					pd.DefaultPageSettings.Margins.Top = 0;
					pd.DefaultPageSettings.Margins.Bottom = 0;
					pd.DefaultPageSettings.PaperSize = ticketWidth;

					PrintDialog printTextDialog = new PrintDialog();
					printTextDialog.Document = pd;
					// The document is printed only if the user confirms the dialog. Cancelling
					// prints nothing and gives no error.
					if (printTextDialog.ShowDialog() == DialogResult.OK)
					{
						// Print you document here
						pd.Print();
					}
					#endregion
				}

				else
				{
					Parametro parametro;
					// "1" chooses the CrearTicket58 ticket, any other value or a missing parameter
					// chooses CrearTicket.
					parametro = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 11 });
					MesaLogicaNegocios objMesaLogicaNegocios = new MesaLogicaNegocios();

					if (parametro != null && parametro.Valor == "1")
					{
						CrearTicket58 crearTicket = new CrearTicket58();
						crearTicket.AgrandarLetra();

                        // A non-blank ANombre prints "Barra", the table id and the client name.
                        // Otherwise the table is looked up and its Numero printed; if no table is
                        // found, no table line appears.
                        if (!string.IsNullOrEmpty((proforma.ANombre ?? "").Trim()))
                        {
                            crearTicket.TextoIzquierda("Barra " + proforma.IdMesa + " cliente " + proforma.ANombre);
                        }
                        else
                        {
                            List<Mesa> listaMesas = objMesaLogicaNegocios.Consultar(new Mesa { IdMesa = proforma.IdMesa });
                            if (listaMesas.Count > 0)
                            {
                                Mesa mesa = listaMesas[0];
                                crearTicket.TextoIzquierda("Mesa " + mesa.Numero);
                            }
                        }

                        crearTicket.TextoIzquierda("Fecha: " + DateTime.Now.ToString());
						crearTicket.TextoIzquierda("Mesero: " + usuario.Nombre);
						crearTicket.TextoIzquierda("");
						crearTicket.lineasPunto();

						string fila = "";
						// Only items from listaItemsAImprimir whose menu category allows printing
						// are kept. If none remain, the method returns before anything is sent to
						// the printer, although header lines have already been added to the ticket
						// object.
						List<ProformaItem> listadoProformaItem = ObtenerItemAImprimir(proforma.listaItemsAImprimir);
						if (listadoProformaItem.Count == 0)
							return;

						foreach (ProformaItem item in listadoProformaItem)
						{
							string categoriaModificador = "";
							if (item.EsParaLlevar)
								categoriaModificador = "llevar";

							if (string.IsNullOrEmpty(item.Item.Nombre))
								fila = item.Comentario;
							else
								fila = item.Item.Nombre;

							// Each line shows the rounded quantity, the name or comment, optional
							// observations and "llevar" for take-away items. For example, 2 of
							// "Casado" to take away prints "2 - Casado llevar".
							string subLinea = (string.IsNullOrWhiteSpace(item.Observaciones) ? 
								"" : " Observaciones: " + item.Observaciones);

							// este caso es para cuando contempla el modificador de llevar o no.

							crearTicket.TextoIzquierda("" + Math.Round(item.Cantidad.Value, 0) + " - " + (fila)
								+ subLinea + " " + categoriaModificador);
						}

						// Parameter 5 gives the feed count; the inclusive loop adds one more blank
						// line than the value.
						parametro = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 5 });
						if (parametro != null)
						{
							int lineasEnfeedDelPapel = 0;
							if (int.TryParse(parametro.Valor, out lineasEnfeedDelPapel))
							{
								for (int i = 0; i <= lineasEnfeedDelPapel; i++)
								{
									crearTicket.TextoIzquierda("");
								}
							}
						}

						UtilidadesLogicaNegocios objUtilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
						string impresora = objUtilidadesLogicaNegocios.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraCocina.txt", @"C:\MIRILIX_System\ImpresoraFacturar.txt");
						crearTicket.CortaTicket();
						crearTicket.ImprimirTicket(impresora);
					}
					else
					{
						// Same flow as the CrearTicket58 branch, but it starts with an "Informe de
						// Orden" line and uses the CrearTicket class.
						CrearTicket crearTicket = new CrearTicket();						
						crearTicket.TextoIzquierda("Informe de Orden");

                        if (!string.IsNullOrEmpty((proforma.ANombre ?? "").Trim()))
                        {
                            crearTicket.TextoIzquierda("Barra " + proforma.IdMesa + " cliente " + proforma.ANombre);
                        }
                        else
                        {
                            List<Mesa> listaMesas = objMesaLogicaNegocios.Consultar(new Mesa { IdMesa = proforma.IdMesa });
                            if (listaMesas.Count > 0)
                            {
                                Mesa mesa = listaMesas[0];
                                crearTicket.TextoIzquierda("Mesa " + mesa.Numero);
                            }
                        }

                        crearTicket.TextoIzquierda("Fecha: " + DateTime.Now.ToString());
						crearTicket.TextoIzquierda("Mesero: " + usuario.Nombre);
						crearTicket.TextoIzquierda("");
						crearTicket.lineasPunto();

						string fila = "";
						// An empty filtered list ends the method here without printing, as in the
						// other branch.
						List<ProformaItem> listadoProformaItem = ObtenerItemAImprimir(proforma.listaItemsAImprimir);
						if (listadoProformaItem.Count == 0)
							return;

						foreach (ProformaItem item in listadoProformaItem)
						{
							string categoriaModificador = "";
							if (item.EsParaLlevar)
								categoriaModificador = "llevar";

							if (string.IsNullOrEmpty(item.Item.Nombre))
								fila = item.Comentario;
							else
								fila = item.Item.Nombre;

							string subLinea = (string.IsNullOrWhiteSpace(item.Observaciones) ? 
								"" : " Observaciones: " + item.Observaciones);

							// este caso es para cuando contempla el modificador de llevar o no.

							crearTicket.TextoIzquierda("" + Math.Round(item.Cantidad.Value, 0) + " - " + (fila)
								+ subLinea + " " + categoriaModificador);
						}

						parametro = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 5 });
						if (parametro != null)
						{
							int lineasEnfeedDelPapel = 0;
							if (int.TryParse(parametro.Valor, out lineasEnfeedDelPapel))
							{
								for (int i = 0; i <= lineasEnfeedDelPapel; i++)
								{
									crearTicket.TextoIzquierda("");
								}
							}
						}

						UtilidadesLogicaNegocios objUtilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
						// The kitchen file is tried first, then the billing file, matching the
						// other kitchen branches.
						string impresora = objUtilidadesLogicaNegocios.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraCocina.txt", @"C:\MIRILIX_System\ImpresoraFacturar.txt");
						crearTicket.CortaTicket();
						crearTicket.ImprimirTicket(impresora);
					}
                }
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
                catch (Exception e) { }
            }
        }

        /// <summary>
        /// Variant of ImprimirComanda that accepts a printer name; an empty or null name falls back
        /// to the file lookup. The non-GDI path sends ESC/POS-style text through the Printer class.
        /// The feed count comes from parameter 124 instead of parameter 5.
        /// </summary>
        public void ImprimirComandaNuevo(Proforma proforma, Usuario usuario, string nombreImpresora)
        {
            try
            {
                ParametroLogicaNegocio objParametroLogicaNegocio = new ParametroLogicaNegocio();
                Parametro parametroImprime = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 33 });
                if (parametroImprime != null && parametroImprime.Valor == "1")
                {
                    #region cambio

                    ProformaImprimir = proforma;
                    UsuarioImprimir = usuario;

                    PrintDocument pd = new PrintDocument();
                    PaperSize ticketWidth = new PaperSize("", 475, 550);
                    UtilidadesLogicaNegocios objUtilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                    // A given nombreImpresora overrides the printer file lookup in both paths.
                    string impresora = String.IsNullOrEmpty(nombreImpresora) ? objUtilidadesLogicaNegocios.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraCocina.txt", @"C:\MIRILIX_System\ImpresoraFacturar.txt") : nombreImpresora;
                    pd.PrinterSettings.PrinterName = impresora;
                    pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
                    pd.PrintController = new StandardPrintController();
                    pd.DefaultPageSettings.Margins.Left = 0;
                    pd.DefaultPageSettings.Margins.Right = 0;
                    pd.DefaultPageSettings.Margins.Top = 0;
                    pd.DefaultPageSettings.Margins.Bottom = 0;
                    pd.DefaultPageSettings.PaperSize = ticketWidth;

                    PrintDialog printTextDialog = new PrintDialog();
                    printTextDialog.Document = pd;
                    if (printTextDialog.ShowDialog() == DialogResult.OK)
                    {
                        // Print you document here
                        pd.Print();
                    }

                    #endregion
                }

                else
                {
                    // Items are filtered before any printer is opened. An empty result returns
                    // without creating a Printer.
                    List<ProformaItem> listadoProformaItem = ObtenerItemAImprimir(proforma.listaItemsAImprimir);
                    if (listadoProformaItem.Count == 0)
                        return;
                    Parametro parametro =
                        objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 11 });
                    MesaLogicaNegocios objMesaLogicaNegocios =
                        new MesaLogicaNegocios();

                    UtilidadesLogicaNegocios objUtilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                    if (String.IsNullOrEmpty(nombreImpresora))
                    {
                        nombreImpresora = objUtilidadesLogicaNegocios.ObtenerNombreImpresoraRestaurente(
                            @"C:\MIRILIX_System\ImpresoraCocina.txt",
                            @"C:\MIRILIX_System\ImpresoraFacturar.txt");
                    }

                    // The printer is created with the "IBM860" encoding name, which governs how
                    // the accented text is turned into bytes.
                    Printer printer = new Printer(nombreImpresora, "IBM860");
                    printer.AlignCenter();
                    printer.DoubleWidth2();
                    printer.Append("Orden");
                    printer.AlignLeft();
                    

                    List<Mesa> listaMesas =
                        objMesaLogicaNegocios.Consultar(new Mesa { IdMesa = proforma.IdMesa });
                    if (listaMesas.Count > 0)
                    {
                        Mesa mesa = listaMesas[0];
                        // Tables with TipoMesa "02" or "03" are labeled "Barra", other types
                        // "Mesa", each with the table number. When no table is found, "Barra" and
                        // the raw IdMesa are printed instead.
                        if (mesa.TipoMesa == "02" || mesa.TipoMesa == "03")
                        {
                            printer.Append("Barra " + mesa.Numero);
                        }
                        else
                        {
                            printer.Append("Mesa " + mesa.Numero);
                        }
                    }
                    else
                    {
                        printer.Append("Barra " + proforma.IdMesa);
                    }

                    // The client line is always printed; with a null ANombre it reads just
                    // "Cliente ".
                    printer.Append("Cliente " + proforma.ANombre);
                    printer.NormalWidth();
                    printer.Append("Fecha: " + DateTime.Now.ToString());
                    printer.Append("Mesero: " + usuario.Nombre);
                    int ColsNomal = printer.ColsNomal;


                    String fila = "";
                    //vamos a ocupar un DoubleWidth2 porque sino se bugea el printer
                    printer.DoubleWidth2();
                    

                    // Each item is preceded by a new line and printed in double width, with "Para
                    // llevar" for take-away items.
                    foreach (ProformaItem item in listadoProformaItem)
                    {
                        printer.NewLine();
                        string categoriaModificador = "";
                        if (item.EsParaLlevar)
                            categoriaModificador = "Para llevar";

                        if (String.IsNullOrEmpty(item.Item.Nombre))
                            fila = item.Comentario;
                        else
                            fila = item.Item.Nombre;

                        // Observations are shortened to "Obs:" and end with a period, unlike the
                        // "Observaciones:" label in ImprimirComanda.
                        string subLinea = (String.IsNullOrWhiteSpace(item.Observaciones) ? 
                            "" : " Obs: " + item.Observaciones + ".");

                        // este caso es para cuando contempla el modificador de llevar o no.
                        printer.Append("" + Math.Round(item.Cantidad.Value, 0) + " - " + fila + subLinea + " " + categoriaModificador);
                    }
                    
                    // The value must be non-empty and parse as an integer; a value of n adds n + 1
                    // new lines.
                    parametro = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 124 });
                    if (parametro != null && !String.IsNullOrEmpty(parametro.Valor))
                    {
                        int lineasEnfeedDelPapel;
                        if (Int32.TryParse(parametro.Valor, out lineasEnfeedDelPapel))
                        {
                            for (int i = 0; i <= lineasEnfeedDelPapel; i++)
                            {
                                printer.NewLine();
                            }
                        }
                    }
                    printer.NormalWidth();
                    // Width is reset before the cut, then the buffered document is sent to the
                    // printer in one call.
                    printer.FullPaperCut();
                    printer.PrintDocument();
                }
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
                catch (Exception e) { }
            }
        }

		/// <summary>
		/// Draws the whole kitchen ticket on a single page from ProformaImprimir and
		/// UsuarioImprimir. HasMorePages is never set, so only one page is produced. Any exception
		/// is rethrown to PrintDocument.Print and ends up logged by the calling method's handler.
		/// </summary>
		private void pd_PrintPage(object sender, PrintPageEventArgs e)
		{
			try
			{
				// Vertical positions are in the page's graphics units. The header sits at y 10, 40
				// and 70, and the separator line at 90.
				int topMargin = 10;

				System.Drawing.Graphics g = e.Graphics;
				System.Drawing.Font printFont = new System.Drawing.Font("Arial", 15, System.Drawing.FontStyle.Bold);
				System.Drawing.Font cuerpo = new System.Drawing.Font("Arial", 15, System.Drawing.FontStyle.Regular);
				System.Drawing.Font modificadorFont = new System.Drawing.Font("Arial", 20, System.Drawing.FontStyle.Bold);
				System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

                // The header logic mirrors ImprimirComanda: client name when present, otherwise
                // the table number, otherwise nothing.
                if (!String.IsNullOrEmpty((ProformaImprimir.ANombre ?? "").Trim()))
                {
                    g.DrawString("Barra " + ProformaImprimir.IdMesa + " cliente " + ProformaImprimir.ANombre, printFont, drawBrush, 10, topMargin);
                }
                else
                {
                    MesaLogicaNegocios objMesaLogicaNegocios = new MesaLogicaNegocios();
                    List<Mesa> listaMesas = objMesaLogicaNegocios.Consultar(new Mesa { IdMesa = ProformaImprimir.IdMesa });
                    if (listaMesas.Count > 0)
                    {
                        Mesa mesa = listaMesas[0];
                        g.DrawString("Mesa " + mesa.Numero, printFont, drawBrush, 10, topMargin);
                    }
                }

                g.DrawString("Fecha: " + DateTime.Now.ToString(), printFont, drawBrush, 10, topMargin + 30);
				g.DrawString("Mesero: " + UsuarioImprimir.Nombre, printFont, drawBrush, 10, topMargin + 60);

				// The assignment inside the call sets topMargin to 90, the base from which the
				// item rows are placed.
				g.DrawString("-------------------------------", cuerpo, drawBrush, 10, topMargin = 90);

				string fila = "";
				// Unlike the text paths, this filters ListadoProformaItem rather than
				// listaItemsAImprimir, and then keeps only items whose accion is not null. An
				// empty result leaves a page with just the header.
				List<ProformaItem> listadoProformaItem =
					ObtenerItemAImprimir(ProformaImprimir.ListadoProformaItem).Where(y => y.accion != null).ToList();

				if (listadoProformaItem.Count == 0)
					return;

				foreach (ProformaItem item in listadoProformaItem)
				{
					// Each row is drawn 35 units below the previous one. For example, three items
					// land at y 125, 160 and 195, the footer at 225 and the blank feed string at
					// 255.
					topMargin = topMargin + 35;
					string categoriaModificador = "";
					if (item.EsParaLlevar)
						categoriaModificador = "llevar";

					if (string.IsNullOrEmpty(item.Item.Nombre))
						fila = item.Comentario;
					else
						fila = item.Item.Nombre;

					g.DrawString("" + Math.Round(item.Cantidad.Value, 0) + " - " + fila + " " + categoriaModificador,
							modificadorFont, drawBrush, 10, topMargin);
				}                                

				// The footer and the empty string both advance topMargin by 30. The empty string
				// draws nothing visible but extends the drawn area downward.
				g.DrawString("-------UL-----", cuerpo, drawBrush, 10, topMargin = topMargin + 30);
				g.DrawString("", cuerpo, drawBrush, 10, topMargin = topMargin + 30); // realiza el feed de papel

			}
			catch (Exception ex)
			{
				throw;
			}
		}

        /// <summary>
        /// Resolves a printer name from two files in order, falling back to parameter 2. The first
        /// file is used only if it exists and its first line is non-blank; otherwise the second
        /// file is tried the same way. For example, an empty first file and a second file starting
        /// "Caja" return "Caja".
        /// </summary>
        public string ObtenerNombreImpresoraRestaurente2(string impresora1, string impresora2)
        {
            string impresora = "";
            ParametroLogicaNegocio objParametroLogicaNegocio = new ParametroLogicaNegocio();
            StreamReader fileLeer = null;
            // This read sits outside the try, so a missing parameter 2 throws to the caller
            // instead of being swallowed.
            impresora = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 2 }).Valor.ToString();

            try
            {
                // Stream.Null stands in for a missing first file, so ReadLine returns null at once
                // and control falls through to the second file.
                fileLeer = File.Exists(impresora1) ? new StreamReader(impresora1) : new StreamReader(Stream.Null); //para cocina, en algunos casos en este caso la cocina es una impresora jp
                string strFinal;
                while ((strFinal = fileLeer.ReadLine()) != null)
                {
                    // A blank first line breaks out, so only the first line of each file is ever
                    // considered. A non-blank line is returned trimmed.
                    if (String.IsNullOrEmpty(strFinal.Trim()))
                        break;
                    return strFinal.Trim();
                }
                fileLeer.Close();

                //en caso que el filenombre este vacio entra aca
                fileLeer = new StreamReader(impresora2);//para venta de tiquete

                // The second file is opened without an existence check. If it is missing, the
                // exception is caught and the parameter 2 value read earlier is returned.
                while ((strFinal = fileLeer.ReadLine()) != null)
                {
                    if (String.IsNullOrEmpty(strFinal.Trim()))
                        break; 
                    return strFinal.Trim();
                }
                fileLeer.Close();

                // When both files have no usable line, parameter 2 is read again and returned.
                impresora = objParametroLogicaNegocio.Obtener(new Parametro { IdParametro = 2 }).Valor.ToString();
                return impresora;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // The finally block closes whichever reader is open, including after the early
                // returns inside either loop.
                if (fileLeer != null)
                    fileLeer.Close();
            }
            return impresora;
        }

        /// <summary>
        /// Filters items for the kitchen ticket by menu category. If an exception occurs, it is
        /// logged and the items collected so far are returned, so the result can be partial, or
        /// empty when the list itself is null.
        /// </summary>
        private List<ProformaItem> ObtenerItemAImprimir(List<ProformaItem> lista)
        {
            List<ProformaItem> listaItemAImprimir = new List<ProformaItem>();
            try
            {
                CategoriasMenuLogicaNegocios categoriasMenuLogicaNegocios = new CategoriasMenuLogicaNegocios();
                foreach (ProformaItem item in lista)
                {
                    // Items without a menu category are always printed.
                    if (!string.IsNullOrWhiteSpace(item.Item.CategoriaMenu))
                    {
                        CategoriasMenu categoria = categoriasMenuLogicaNegocios.Obtener(new CategoriasMenu
                        {
                            CategoriaMenu = item.Item.CategoriaMenu
                        });
                        // A found category with a non-null ImprimirEnPedido decides the item
                        // directly: it is printed only when the flag is true.
                        if (categoria != null && categoria.ImprimirEnPedido != null)
                        {
                            if (categoria.ImprimirEnPedido == true)
                            {
                                listaItemAImprimir.Add(item);
                            }
                        }
                        else
                        {
                            // When the category is not found or its flag is null, every category
                            // except "02" is printed.
                            if (item.Item.CategoriaMenu != "02")
                            {
                                listaItemAImprimir.Add(item);
                            }
                        }
                    }
                    else
                        listaItemAImprimir.Add(item);
                }
            }
            catch (Exception ex)
            {
                // A null Item on any entry lands here as well, stopping the filter at that item.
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
                catch (Exception e) { }
            }

            return listaItemAImprimir;
        }

        /// <summary>
        /// Forwards to the data layer and returns its list as is.
        /// </summary>
        public List<Proforma> ObtenerPendienteImprimir()
        {
            ProformaAccesoDatos objProformaAccesoDatos = new ProformaAccesoDatos();
            return objProformaAccesoDatos.ObtenerPendienteImprimir();
        }

        /// <summary>
        /// Recomputes the proforma totals from the given item list and writes them onto the
        /// proforma; items with any other Estado, such as cancelled ones, are left out of every
        /// total. The proforma's own item list is not read.
        /// </summary>
        public void CalcularTotalesRestaurante(Proforma proforma, List<ProformaItem> listaProformaItem)
      {
         // Toma solo los activos nada mas
         List<ProformaItem> itemsActivos =
            listaProformaItem
            .Where(x =>
               // Items que no se han enviado a cocina
               string.IsNullOrEmpty(x.Estado) ||

               // Items enviados a cocina y que no se han pagado
               x.Estado == "01" ||

               // Items enviados a cocina y que se han pagado
               x.Estado == "02" ||

               // Items con las cantidades que se han servido de a poco
               x.Estado == "03")
            .ToList();

         // Enumerable.Sum over nullable decimals skips nulls and returns 0 for an empty sequence,
         // so SubTotal and TotalImpuestos always have values and the .Value calls below do not
         // throw.
         proforma.SubTotal = itemsActivos.Sum(y => y.SubTotal);
         // The percentage is reset to 0, while the amount is summed from the active items.
         proforma.DescuentoPorcentaje = 0;
         proforma.DescuentoMonto = itemsActivos.Sum(x => x.DescuentoMonto);
         proforma.TotalImpuestos = itemsActivos.Sum(x => x.TotalImpuestos);
         // Service is 10% of SubTotal plus taxes, counted only for items with CobrarServicio; the
         // same rule is used on the printed pre-bill.
         proforma.MontoServicio =
            itemsActivos.Where(x => x.CobrarServicio)
            .Sum(y => y.TotalImpuestos + y.SubTotal) * (decimal).1;
         // For example, active items with SubTotal 1000 and 500 and taxes 130 and 65, where only
         // the first is charged service, give service 113 and Total 1500 + 195 + 113 = 1808.
         // DescuentoMonto does not enter this sum.
         proforma.Total = proforma.SubTotal.Value + proforma.TotalImpuestos.Value + proforma.MontoServicio;
      }
    }
}
