/*
 * Records customer payments against receivables and prints their receipts. The simple create,
 * read, query and report methods each pass straight to a new CobroAccesoDatos. RegistrarCobro runs
 * one action code inside a TransactionScope. For "01" it inserts the payment, its applied
 * receivable lines and its payment-method lines, lowers each receivable balance, then prints a
 * ticket or only opens the cash drawer. For "07" it restores those balances and sets the payment's
 * Estado to '03'. ImprimirCobro and AbrirCajon discard any exception, so a printing failure never
 * reaches RegistrarCobro.
 */
namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    using BelbeFen.PuntoVenta.AccesoDatos;
    using BelbeFen.PuntoVenta.Entidades;
    using LogicaNegocios;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Transactions;
    using System.Windows.Forms;

    /// <summary>
    /// Holds no state; every method builds the collaborators it needs on each call.
    /// </summary>
    public class CobroLogicaNegocio
    {
        public bool Existe(Cobro cobro)
        {
            return new CobroAccesoDatos().Existe(cobro);
        }

        public int Insertar(Cobro cobro)
        {
            return new CobroAccesoDatos().Insertar(cobro);
        }

        public int Modificar(Cobro cobro)
        {
            return new CobroAccesoDatos().Modificar(cobro);
        }

        public int Eliminar(Cobro cobro)
        {
            return new CobroAccesoDatos().Eliminar(cobro);
        }

        public Cobro Obtener(Cobro cobro)
        {
            return new CobroAccesoDatos().Obtener(cobro);
        }

        public List<Cobro> ObtenerTodos()
        {
            return new CobroAccesoDatos().ObtenerTodos();
        }

        public List<Cobro> Consultar(Cobro cobro)
        {
            return new CobroAccesoDatos().Consultar(cobro);
        }

        public List<Cobro> ConsultarConDetalla(Cobro cobro)
        {
            return new CobroAccesoDatos().ConsultarConDetalla(cobro);
        }

        /// <summary>
        /// The action codes are tested one by one, so an unmatched code writes nothing but still
        /// completes the scope and returns the id. Writes that enlist in the ambient transaction
        /// commit only at ts.Complete; an exception before that leaves them uncommitted and
        /// propagates to the caller.
        /// </summary>
        public int RegistrarCobro(Cobro cobro, string accion, bool imprimeTiquete)
        {
            CobroAccesoDatos ad = new CobroAccesoDatos();
            CobroCuentaPorCobrarLogicaNegocio cobroCuentaPorCobrarLogicaNegocio = new CobroCuentaPorCobrarLogicaNegocio();
            CobroMedioPagoLogicaNegocio cobroMedioPagoLogicaNegocio = new CobroMedioPagoLogicaNegocio();
            CuentaPorCobrarLogicaNegocio cuentaPorCobrarLogicaNegocio = new CuentaPorCobrarLogicaNegocio();
            BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();
            UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();

            using (TransactionScope ts = new TransactionScope())
            {
                if (accion == "01")
                {
                    // The id is assigned before the insert so the child rows below can carry it.
                    cobro.IdCobro = utilidades.ObtenerValorMaximo("Cobro", "IdCobro", "1 = 1");
                    ad.Insertar(cobro);

                    // Every receivable line gets the id, but only lines with MontoCobrado above
                    // zero are stored; null or zero amounts are skipped.
                    cobro.listaCobroCuentaPorCobrar.ForEach(x => { x.IdCobro = cobro.IdCobro; });
                    foreach (var cxc in cobro.listaCobroCuentaPorCobrar.Where(x => x.MontoCobrado > 0).ToList())
                    {
                        // A fresh id is requested for each row just before that row is inserted.
                        cxc.IdCobroCuentaPorCobrar = utilidades.ObtenerValorMaximo("CobroCuentaPorCobrar", "IdCobroCuentaPorCobrar", "1 = 1");
                        cobroCuentaPorCobrarLogicaNegocio.Insertar(cxc);

                        //Actualizo saldo de la cuenta por cobrar
                        CuentaPorCobrar cuenta = cuentaPorCobrarLogicaNegocio.Obtener(new CuentaPorCobrar { IdCuentaPorCobrar = cxc.IdCuentaPorCobrar });
                        // Example: Saldo 1500.6 less MontoCobrado 200.2 gives 1300.4, stored as
                        // 1300. Math.Round with no mode rounds halves to even, so 1300.5 stores
                        // 1300.
                        cuenta.Saldo = cuenta.Saldo - cxc.MontoCobrado;
                        utilidades.ActualizarCampo("CuentaPorCobrar", "Saldo=" + Math.Round(cuenta.Saldo.Value, 0).ToString(), "IdCuentaPorCobrar = " + cuenta.IdCuentaPorCobrar.ToString());
                    }

                    // Unlike receivable lines, every payment-method line is inserted, including
                    // zero amounts; the ticket later lists only positive ones.
                    cobro.listaCobroMedioPago.ForEach(x => { x.IdCobro = cobro.IdCobro; });
                    foreach (var medioPago in cobro.listaCobroMedioPago)
                    {
                        medioPago.IdCobroMedioPago = utilidades.ObtenerValorMaximo("CobroMedioPago", "IdCobroMedioPago", "1 = 1");
                        // Each payment method takes the payment's FechaRegistro as its payment
                        // date.
                        medioPago.FechaPago = cobro.FechaRegistro;
                        cobroMedioPagoLogicaNegocio.Insertar(medioPago);
                    }

                    // Printing runs inside the scope, before Complete. The ticket also opens the
                    // drawer, so the drawer opens on both paths.
                    if (imprimeTiquete)
                        ImprimirCobro(cobro);
                    else
                    {
                        AbrirCajon();
                    }
                }

                if (accion == "02")
                {
                    ad.Modificar(cobro);
                }

                if (accion == "03")
                {
                    ad.Eliminar(cobro);
                }

                // The receivable lines are re-read from storage rather than taken from the
                // caller's object. Each stored MontoCobrado is added back: balance 1300 with 200
                // collected returns to 1500. Lines and payment methods stay in place.
                if (accion == "07")
                {
                    var cXcs = cobroCuentaPorCobrarLogicaNegocio.Consultar(new CobroCuentaPorCobrar { IdCobro = cobro.IdCobro });
                    foreach (var cxc in cXcs)
                    {
                        CuentaPorCobrar cuenta = cuentaPorCobrarLogicaNegocio.Obtener(new CuentaPorCobrar { IdCuentaPorCobrar = cxc.IdCuentaPorCobrar });
                        cuenta.Saldo = cuenta.Saldo + cxc.MontoCobrado;
                        utilidades.ActualizarCampo("CuentaPorCobrar", "Saldo=" + Math.Round(cuenta.Saldo.Value, 0).ToString(), "IdCuentaPorCobrar = " + cuenta.IdCuentaPorCobrar.ToString());
                    }
                    // ImprimirCobro prints a cancellation notice for Estado '03'.
                    utilidades.ActualizarCampo("Cobro", "Estado= '03'", "IdCobro = " + cobro.IdCobro.ToString());
                }

                ts.Complete();
            }

            // For "01" this is the newly assigned id; for other codes the caller must have set
            // IdCobro, or reading Value throws.
            return cobro.IdCobro.Value;
        }


        /// <summary>
        /// The header comes from emisor 1 and local 1. Both the applied receivable lines and the
        /// invoice data are read from storage. Payment methods come from the in-memory cobro.
        /// </summary>
        public void ImprimirCobro(Cobro cobro)
        {
            try
            {
                    EmisorFacturaElectronicaLogicaNegocio emisorLN = new EmisorFacturaElectronicaLogicaNegocio();
                    EmisorFacturaElectronica emisor = emisorLN.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });

                    CobroCuentaPorCobrarLogicaNegocio cobroCuentaPorCobrarLogicaNegocio = new CobroCuentaPorCobrarLogicaNegocio();
                    CuentaPorCobrarLogicaNegocio cuentaPorCobrarLogicaNegocio = new CuentaPorCobrarLogicaNegocio();
                    FacturaLogicaNegocio facturaLogicaNegocio = new FacturaLogicaNegocio();

                    LocalLogicaNegocio localLogicaNegocio = new LocalLogicaNegocio();
                    Local local = localLogicaNegocio.Obtener(new Local { IdLocal = 1 });
                    // A missing local is replaced by an empty one, so its name and address lines
                    // print blank. The emisor is not replaced the same way.
                    local = local == null ? new Local() : local;

                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    Boolean conDecimales = false;
                    Parametro parametroDecimales = parametroLogicaNegocio.Obtener(new Parametro { IdParametro = 28 });
                    // conDecimales is true only when parameter 28 holds exactly "1". It is passed
                    // to every AgregarTotales call.
                    if ((parametroDecimales != null) && (!string.IsNullOrEmpty(parametroDecimales.Valor)) && (parametroDecimales.Valor == "1"))
                    {
                        conDecimales = true;
                    }

                    //Se obtiene la ruta de la impresora en la que se imprimira el cobro
                    UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();

                    // The printer name is read through utilidades from a fixed local file path,
                    // not from a parameter as in AbrirCajon.
                    string strImpresora = utilidades.ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraLocal.txt", null);

                    Parametro ticket58 = parametroLogicaNegocio.Obtener(new Parametro { IdParametro = 11 });
                    // dynamic lets either ticket class be used as long as it has the methods
                    // called below. A missing member fails only at run time and is absorbed by the
                    // catch.
                    dynamic ct;
                    if ((ticket58 != null) && (!string.IsNullOrEmpty(ticket58.Valor)) && (ticket58.Valor == "1"))
                    {
                        ct = new Comun.CrearTicket58();
                    }
                    else
                    {
                        ct = new Comun.CrearTicket();
                    }

                    // The client's name is used only when IdCliente is non-null, non-zero and the
                    // Cliente object is loaded.
                    string nombreCliente = cobro.IdCliente != null && cobro.IdCliente != 0 && cobro.Cliente != null ? cobro.Cliente.Nombre : "Cliente general";

                    ct.TextoCentro(local.Nombre);
                    ct.TextoCentro(local.Direccion);
                    ct.TextoCentro("Ced. " + emisor.Identificacion);
                    ct.TextoCentro("Tel  " + emisor.Telefono);
                    ct.TextoIzquierda("");
                    ct.TextoIzquierda("Cobro # " + cobro.IdCobro);
                    ct.TextoIzquierda("Caja # " + cobro.IdCaja);
                    ct.TextoIzquierda("Fecha: " + cobro.FechaRegistro);
                    ct.TextoIzquierda("Cliente: " + nombreCliente);
                    ct.TextoIzquierda("Email : " + emisor.CorreoElectronico);
                    // Requires cobro.Caja and its Usuario to be loaded; otherwise the catch ends
                    // printing silently.
                    ct.TextoIzquierda("Cajero: " + cobro.Caja.Usuario.Login);
                    ct.TextoIzquierda(""); ct.lineasAsteriscos();

                    // Only stored lines appear, so lines skipped for a zero amount do not print.
                    var lista = cobroCuentaPorCobrarLogicaNegocio.Consultar(new CobroCuentaPorCobrar { IdCobro = cobro.IdCobro });
                    foreach (var x in lista)
                    {
                        CuentaPorCobrar cuenta = cuentaPorCobrarLogicaNegocio.Obtener(new CuentaPorCobrar { IdCuentaPorCobrar = x.IdCuentaPorCobrar });
                        Factura factura = facturaLogicaNegocio.Obtener(new Factura { IdFactura = cuenta.IdFactura });
                        // Lines whose invoice cannot be found are left off the ticket.
                        if (factura != null)
                        {
                            // An electronic number prints as ".." plus its last 8 characters.
                            // Otherwise Numero is zero-padded to nine digits, so 1234 prints as
                            // 000001234.
                            ct.AgregarTotales("Fact " + (!string.IsNullOrEmpty(factura.NumeroComprobanteElectronico) ? ".." + factura.NumeroComprobanteElectronico.Substring(factura.NumeroComprobanteElectronico.Length - 8) : factura.Numero.Value.ToString("000000000")) + " ", Math.Round(factura.Total.Value, 2), conDecimales);
                            ct.AgregarTotales(" Saldo anterior..", Math.Round(x.SaldoInicial.Value, 2), conDecimales);
                            ct.AgregarTotales(" Abonó...........", Math.Round(x.MontoCobrado.Value, 2), conDecimales);
                            ct.AgregarTotales(" Saldo actual....", Math.Round(x.SaldoFinal.Value, 2), conDecimales);
                            ct.TextoIzquierda("");
                        }
                    }

                    ct.TextoIzquierda("");
                    // Monto, Vuelto and SaldoTotal come from the caller's object, not from
                    // storage.
                    ct.AgregarTotales(" Total abonado...", Math.Round(cobro.Monto.Value, 2), conDecimales);
                    ct.AgregarTotales(" Vuelto..........", Math.Round(cobro.Vuelto.Value, 2), conDecimales);
                    ct.TextoIzquierda("");
                    ct.AgregarTotales("SALDO TOTAL A HOY....", Math.Round(cobro.SaldoTotal.Value, 2), conDecimales);
                    ct.TextoIzquierda("");

                    if (cobro.Estado == "03")
                    {
                        ct.TextoIzquierda("IMPORTANTE: ESTE COBRO FUE ANULADO");
                    }

                    ct.TextoCentro("PAGO CON:");
                    string nombreMdioPago = "";
                    // Codes map to labels: "01" cash, "02" card with last four digits, "03" check
                    // with number, "04" transfer with voucher. Any other code prints "Otro".
                    foreach (var item in cobro.listaCobroMedioPago.Where(x => x.Monto > 0))
                    {
                        nombreMdioPago = item.IdMedioPago == "01" ? "Efectivo" :
                                                item.IdMedioPago == "03" ? "Cheq (Núm: " + item.NumeroCheque + ")" :
                                                        item.IdMedioPago == "02" ? "Tarj (Ult 4 dig: " + item.Ultimos4Digitos + ")" :
                                                                item.IdMedioPago == "04" ? "Transf (Comp: " + item.Comprobante + ")" :
                                                                        "Otro";
                        ct.AgregarTotales(nombreMdioPago + ":", Math.Round(item.Monto.Value, 2), conDecimales);
                    }

                    ct.TextoIzquierda("");
                    ct.TextoIzquierda("");
                    ct.TextoCentro("¡Gracias por su pago!");
                    ct.TextoIzquierda("");
                    ct.TextoIzquierda("");
                    ct.TextoIzquierda("");
                    ct.TextoIzquierda("");

                    // The cut and drawer-open commands are added to the ticket and then sent
                    // together to the printer in one call.
                    ct.CortaTicket();
                    ct.AbreCajon();
                    ct.ImprimirTicket(strImpresora);
                }

            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Always uses the standard ticket class, and sends it only a drawer-open command. The
        /// printer name comes from parameter 2. A missing parameter or null Valor throws inside the
        /// try and is discarded.
        /// </summary>
        public void AbrirCajon()
        {
            try
            {
                ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                string strImpresora = parametroLogicaNegocio.Obtener(new Parametro { IdParametro = 2 }).Valor.ToString();
                Comun.CrearTicket ct = new Comun.CrearTicket();
                ct.AbreCajon();
                ct.ImprimirTicket(strImpresora);

            }

            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Filters are passed through unchanged; interpreting null or empty values is left to the
        /// data layer.
        /// </summary>
        public DataSet ReporteCobros(int? idCliente, string numeroFactura, string tipoMedioPago, string tajeta, string cheque, string comprobante, int? idCobro)
        {
            return new CobroAccesoDatos().ReporteCobros(idCliente, numeroFactura, tipoMedioPago, tajeta, cheque, comprobante, idCobro);
        }

        /// <summary>
        /// The date range, document, login and register filters go to the data layer as given.
        /// </summary>
        public DataSet ReporteMediosPago(DateTime fechaInicio, DateTime fechaFin, string documento, string login, int? idCaja)
        {
            return new CobroAccesoDatos().ReporteMediosPago(fechaInicio, fechaFin, documento, login, idCaja);
        }

    }
}
