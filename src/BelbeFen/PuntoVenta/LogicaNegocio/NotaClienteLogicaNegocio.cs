/*
 * Registers a customer note with its lines, an optional electronic voucher, and its effect on the
 * referenced invoice, receivable and stock, all inside one TransactionScope; the CRUD methods
 * simply forward to a new NotaClienteAccesoDatos. RegistraNotaCliente reads local 1 to decide
 * whether a voucher is needed. If it is, the method fills in missing CABYS codes from the items,
 * obtains a consecutive number and a key, and inserts a ComprobanteElectronico before the note
 * itself. It then saves the note and its lines. One of three branches, chosen by the flags and the
 * reference document type, adjusts invoice states, the receivable balance or stock in warehouse 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;
using System.Transactions;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class NotaClienteLogicaNegocio
    {
        #region Métodos CRUD

        public Boolean Existe(NotaCliente notaCliente) 
        {
            return new NotaClienteAccesoDatos().Existe(notaCliente);
        }

        public int Insertar(NotaCliente notaCliente)
        {
            return new NotaClienteAccesoDatos().Insertar(notaCliente);
        }

        public int Modificar(NotaCliente notaCliente)
        {
            return new NotaClienteAccesoDatos().Modificar(notaCliente);
        }

        public int Eliminar(NotaCliente notaCliente)
        {
            return new NotaClienteAccesoDatos().Eliminar(notaCliente);
        }

        public NotaCliente Obtener(NotaCliente notaCliente) 
        {
            return new NotaClienteAccesoDatos().Obtener(notaCliente);
        }

        public List<NotaCliente> ObtenerTodos()
        {
            return new NotaClienteAccesoDatos().ObtenerTodos();
        }

        public List<NotaCliente> Consultar(NotaCliente notaCliente)
        {
            return new NotaClienteAccesoDatos().Consultar(notaCliente);
        }

        public List<NotaCliente> ConsultarConDetalle(NotaCliente notaCliente)
        {
            return new NotaClienteAccesoDatos().ConsultarConDetalle(notaCliente);
        }

        #endregion Métodos CRUD


        #region Métodos Especiales

        /// <summary>
        /// Local 1 must exist with EmiteFacturaElectronica set, because .Value on a null flag
        /// throws. ListaNotaClienteItem must not be null, and factura is read only in the first two
        /// branches below. Any exception before scope.Complete rolls back the enlisted inserts and
        /// updates.
        /// </summary>
        public void RegistraNotaCliente(NotaCliente notaCliente, Factura factura, string condicion, bool rebajarInventario = true , bool rebajarSaldoCuentaPorCobrar = true)
        {
            using (TransactionScope scope = new TransactionScope())
            {
                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();

                LocalLogicaNegocio localLogicaNegocio = new LocalLogicaNegocio();
                Local local = localLogicaNegocio.Obtener(new Local() { IdLocal = 1 });

                // The id replaces any id the caller set. It is assigned first because the voucher
                // below records it in IdEmitio.
                notaCliente.IdNotaCliente = utilidadesLogicaNegocios.ObtenerValorMaximo("NotaCliente", "IdNotaCliente", "1 = 1");
                notaCliente.Estado = "02";//APLICADO
                // These states stay as they are when no voucher is created; the electronic path
                // moves EstadoHacienda to "02" after inserting the voucher.
                notaCliente.EstadoHacienda = "01";//IMPRESO



                NotaClienteItemLogicaNegocio notaClienteItemLogicaNegocio;

                if (local.EmiteFacturaElectronica.Value)
                {//EMITE FACTURA ELECTRONICA
                    ComprobanteElectronicoLogicaNegocio comprobanteElectronicoLogicaNegocio = new ComprobanteElectronicoLogicaNegocio();

                    int tipoComprobante = -1;
                    // Any TipoComprobanteElectronico other than "02", including null, yields type
                    // 3.
                    if (notaCliente.TipoComprobanteElectronico == "02")
                    {
                        tipoComprobante = 2;//APLICADO NOTA DE DEBITO A HACIENDO
                    }
                    else {
                        tipoComprobante = 3;//APLICADO NOTA DE CREDITO A HACIENDO
                    }


                    ItemLogicaNegocio itemLogicaNegocio = new ItemLogicaNegocio();

                    string errorCabys = "";
                    bool haveError = false;
                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    // Read once for the whole CABYS loop, whereas the stock loops below read it
                    // again for each line.
                    Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                    // Every line is checked before failing, so the message lists all items without
                    // a code at once.
                    foreach(NotaClienteItem nca in notaCliente.ListaNotaClienteItem)
                    {
                        if (String.IsNullOrEmpty(nca.Cabys))
                        {//SI NO TIENE EL CABYS DE LA LINEA EN LA DE NOTA CLIENTE ITEM, SE LO PONEMOS CON EL QUE ESTA EN EL ITEM
                            Item item;
                            if (parametro != null && parametro.Valor == "1")
                            {
                                using (TransactionScope sinTransaccion = new TransactionScope(TransactionScopeOption.Suppress))
                                {
                                    item = itemLogicaNegocio.Obtener(new Item() { IdItem = nca.IdItem });
                                    sinTransaccion.Complete();
                                }
                            }
                            else {
                                item = itemLogicaNegocio.Obtener(new Item() { IdItem = nca.IdItem });
                            }
                            
                            if (item == null || String.IsNullOrEmpty(item.Cabys))
                            {
                                // An item that is not found is listed by its id, and one found
                                // without a code by its name. For example, missing id 12 followed
                                // by item "Cafe" gives "12\nCafe\n".
                                errorCabys = errorCabys + (item == null ? nca.IdItem.ToString() : item.Nombre) + "\n";
                                haveError = true;
                            }
                            else
                            {
                                nca.Cabys = item.Cabys;
                            }
                        }
                    }

                    if (haveError)
                    {
                        // Thrown before ConsecutivoCE and before any insert in this method. CABYS
                        // codes already copied onto lines stay on the caller's objects.
                        throw new Exception("No se puede crear la nota porque existen ítem sin código CABYS, favor asignar los códigos a los items:" + "\n" + errorCabys);
                    }


                    // The consecutive depends on the voucher type and notaCliente.Caja.IdTerminal,
                    // so both must be set; the current clock time is passed, not FechaRegistro.
                    string consecutivo = utilidadesLogicaNegocios.ConsecutivoCE(tipoComprobante, (int)notaCliente.Caja.IdTerminal, System.DateTime.Now);

                    EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
                    // Without IdEmisorCE, emitter 1 supplies the identification for the key, yet
                    // the voucher stores the note's IdEmisorCE as it is, null included.
                    int idEmisor = notaCliente.IdEmisorCE.HasValue ? (int)notaCliente.IdEmisorCE : 1;
                    EmisorFacturaElectronica eFE = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = idEmisor });

                    ComprobanteElectronico comprobanteElectronico = new ComprobanteElectronico();
                    comprobanteElectronico.IdComprobanteElectronico = utilidadesLogicaNegocios.ObtenerValorMaximo("ComprobanteElectronico", "IdComprobanteElectronico", "1=1");
                    comprobanteElectronico.TipoComprobante = tipoComprobante.ToString("00");
                    comprobanteElectronico.IdEmitio = Convert.ToString(notaCliente.IdNotaCliente);
                    comprobanteElectronico.Fecha = notaCliente.FechaRegistro;
                    comprobanteElectronico.Estado = "05";//APLICADO XML GENERADO (ACA SE CREA EL XML, PENDIENTE ENVIARLO)

                    // FechaRegistro must not be null because of the cast. The key and the
                    // consecutive are copied onto the note so the note row stores them when it is
                    // inserted.
                    comprobanteElectronico.Clave = utilidadesLogicaNegocios.ClaveCE(consecutivo, (DateTime)notaCliente.FechaRegistro, eFE.Identificacion);
                    comprobanteElectronico.NumeroConsecutivo = consecutivo;
                    notaCliente.NumeroComprobanteElectronico = comprobanteElectronico.NumeroConsecutivo;
                    notaCliente.Clave = comprobanteElectronico.Clave;
                    comprobanteElectronico.IdEmisorCE = notaCliente.IdEmisorCE;
                    comprobanteElectronicoLogicaNegocio.Insertar(comprobanteElectronico);

                    notaCliente.EstadoHacienda = "02";//APLICADO

                }

                // The note is saved after the voucher, and its lines after the note, so every line
                // can carry the new IdNotaCliente.
                Insertar(notaCliente);//APLICADO GUARDAR NOTA CLIENTE

                notaClienteItemLogicaNegocio = new NotaClienteItemLogicaNegocio();

                foreach (NotaClienteItem nci in notaCliente.ListaNotaClienteItem)
                {
                    nci.IdNotaCliente = notaCliente.IdNotaCliente;
                    // Lines are always stored against warehouse 1, overwriting any IdBodega from
                    // the caller.
                    nci.IdBodega = 1;
                    notaClienteItemLogicaNegocio.Insertar(nci);           //APLICADO GUARDAR LINEAS QUE ESTAN EN LA NOTA
                }

                // rebajarInventario true with reference type "01" takes this branch; any other
                // type goes to the next test. With rebajarInventario false and
                // rebajarSaldoCuentaPorCobrar true, the balance drops but stock is untouched. With
                // both flags false, nothing further changes.
                if (rebajarInventario && notaCliente.InformacionReferenciaTipoDocumento == "01")
                {
                    FacturaItemLogicaNegocio facturaItemLogicaNegocio = new FacturaItemLogicaNegocio();
                    BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();

                    utilidadesLogicaNegocios.ActualizarCampo("CuentaPorCobrar", "Estado = '03'", "IdFactura = " + factura.IdFactura.ToString());

                    utilidadesLogicaNegocios.ActualizarCampo("Factura", "Estado = '03'", "IdFactura = " + factura.IdFactura.ToString());

                    // Invoice lines are reloaded, so stock moves by the full quantity of every
                    // invoice line rather than by the note lines.
                    factura.ListadoFacturaItem = facturaItemLogicaNegocio.ConsultarConDetalle(new FacturaItem() { IdFactura = factura.IdFactura });

                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                    foreach (FacturaItem facturaItem in factura.ListadoFacturaItem)
                    {
                        if (facturaItem.IdItem != null)
                        {
                            // Read again for each line, so each warehouse call uses the value at
                            // that moment. When it is "1", the update runs outside the ambient
                            // transaction and is not undone if the note rolls back.
                            parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                            if (parametro != null && parametro.Valor == "1")
                            {
                                using (TransactionScope sinTransaccion = new TransactionScope(TransactionScopeOption.Suppress))
                                {
                                    bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario() { IdBodega = 1, IdItem = facturaItem.IdItem }, (decimal)facturaItem.Cantidad, false);
                                }
                            }
                            else {
                                bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario() { IdBodega = 1, IdItem = facturaItem.IdItem }, (decimal)facturaItem.Cantidad, false);
                            }

                        }
                    }
                }
                else if (rebajarSaldoCuentaPorCobrar)
                {

                    CuentaPorCobrarLogicaNegocio cuentaPorCobrarLogicaNegocio = new CuentaPorCobrarLogicaNegocio();
                    List<CuentaPorCobrar> cuentasPorCobrar = cuentaPorCobrarLogicaNegocio.ConsultarConDetalle(new CuentaPorCobrar() { IdFactura = factura.IdFactura });

                    if (cuentasPorCobrar.Count > 0)
                    {
                        CuentaPorCobrar cuentaPorCobrar = cuentasPorCobrar.First();
                        // Only the first receivable found for the invoice is reduced. Example:
                        // Saldo 10000 minus Total 2500 gives 7500, and if the subtraction yields
                        // null, 0 is written.
                        cuentaPorCobrar.Saldo = cuentaPorCobrar.Saldo - notaCliente.Total;

                        decimal saldo = cuentaPorCobrar.Saldo == null ? 0 : (decimal)cuentaPorCobrar.Saldo;
                        // Invariant culture writes the value with a decimal point, e.g. 7500.5
                        // rather than 7500,5, whatever the machine's locale, because it is placed
                        // in the update text.
                        utilidadesLogicaNegocios.ActualizarCampo("CuentaPorCobrar", "Saldo = " + saldo.ToString(System.Globalization.CultureInfo.InvariantCulture), " IdCuentaPorCobrar = " + cuentaPorCobrar.IdCuentaPorCobrar.ToString());
                    }

                    BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();

                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                    foreach (NotaClienteItem nci in notaCliente.ListaNotaClienteItem)
                    {

                        // Here stock follows each note line's own quantity, and only when
                        // rebajarInventario is true.
                        if (nci.IdItem != null && rebajarInventario)
                        {
                            parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                            if (parametro != null && parametro.Valor == "1")
                            {
                                using (TransactionScope sinTransaccion = new TransactionScope(TransactionScopeOption.Suppress))
                                {
                                    bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario() { IdBodega = 1 , IdItem = nci.IdItem }, (decimal)nci.Cantidad, false);
                                }
                            }
                            else {
                                bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario() { IdBodega = 1, IdItem = nci.IdItem }, (decimal)nci.Cantidad, false);
                            }

                        }//APLICADO AJUSTAR INVENTARIO
                    }

                }
                else
                {
                    // Reached when the first branch was not taken and rebajarSaldoCuentaPorCobrar
                    // is false. The receivable is left alone, and stock changes only if
                    // rebajarInventario is true.
                    BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();

                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                    foreach (NotaClienteItem nci in notaCliente.ListaNotaClienteItem)
                    {

                        if (nci.IdItem != null && rebajarInventario)
                        {
                            parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 36 });
                            if (parametro != null && parametro.Valor == "1")
                            {
                                using (TransactionScope sinTransaccion = new TransactionScope(TransactionScopeOption.Suppress))
                                {
                                    bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario() { IdBodega = 1, IdItem = nci.IdItem }, (decimal)nci.Cantidad, false);
                                }
                            }
                            else {
                                bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario() { IdBodega = 1, IdItem = nci.IdItem }, (decimal)nci.Cantidad, false);
                            }
                            
                        }//APLICADO AJUSTAR INVENTARIO
                    }
                }

                // Commits the note, its lines, the voucher and all updates that were not
                // suppressed together; an exception above skips this call and rolls them back.
                scope.Complete();
            }
        }

        #endregion Métodos Especiales



    }
}
