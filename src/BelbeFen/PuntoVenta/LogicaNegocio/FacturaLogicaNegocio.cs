using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using AccesoDatos.Ventas;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using Entidades.Ventas;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class FacturaLogicaNegocio
    {
        public Factura Obtener(Factura factura)
        {
            return new FacturaAccesoDatos().Obtener(factura);
        }

        /// <summary>
        /// El encabezado de la factura; las líneas las carga (ConsultarConDetalle) o las arma quien llama sobre ListadoFacturaItem
        /// </summary>
        public Factura ObtenerFacturaConDetalle(Factura factura)
        {
            return Obtener(factura);
        }

        /// <summary>
        /// Montos de cada línea (descuento, subtotal, impuesto, exoneración, total) como los leen los XML de Hacienda; a la línea sin Item se le carga
        /// </summary>
        public void CarcularMontosFacturaEnviarHacienda(Factura factura)
        {
            ItemLogicaNegocio itemLogicaNegocio = new ItemLogicaNegocio();
            foreach (FacturaItem item in factura.ListadoFacturaItem)
            {
                // Missing values are written back as 0 so the later .Value reads cannot throw.
                item.Cantidad = item.Cantidad ?? 0;
                item.PrecioSinImpuesto = item.PrecioSinImpuesto ?? 0;
                item.ImpuestoPorcentaje = item.ImpuestoPorcentaje ?? 0;
                item.ExoneracionPorcentaje = item.ExoneracionPorcentaje ?? 0;
                // A nonzero DescuentoPorcentaje overrides any DescuentoMonto already on the line.
                // Only when the percentage is 0 or missing is the given amount kept.
                item.DescuentoMonto = (item.DescuentoPorcentaje ?? 0) == 0 ? (item.DescuentoMonto ?? 0)
                    : Math.Round(item.SubTotalSinDescuento() * item.DescuentoPorcentaje.Value / 100, 5);
                item.SubTotal = Math.Round(item.SubTotalSinDescuento() - item.DescuentoMonto.Value, 5);
                item.TotalImpuestos = Math.Round(item.SubTotal.Value * item.ImpuestoPorcentaje.Value / 100, 5);
                // La exoneración va en puntos de la tarifa (100 o más exonera todo el impuesto)
                item.ExoneracionMonto = item.ExoneracionPorcentaje == 0 ? item.ExoneracionMonto ?? 0 : item.ImpuestoPorcentaje == 0 ? 0
                    : Math.Round(item.TotalImpuestos.Value * Math.Min(item.ExoneracionPorcentaje.Value, item.ImpuestoPorcentaje.Value) / item.ImpuestoPorcentaje.Value, 5);
                // Example: subtotal before discount 10000 with 10% discount gives 1000 off and
                // SubTotal 9000. At 13% tax that is 1170. An exemption of 10 points gives
                // 1170*10/13 = 900, so Total = 9000+1170-900 = 9270.
                item.Total = Math.Round(item.SubTotal.Value + item.TotalImpuestos.Value - item.ExoneracionMonto.Value, 5);
                // After this the line always has an Item, an empty one if IdItem is null or the
                // lookup finds nothing.
                item.Item = item.Item ?? (item.IdItem == null ? null : itemLogicaNegocio.Obtener(new Item { IdItem = item.IdItem })) ?? new Item();
            }
        }

        /// <summary>
        /// "01" guarda la factura con sus líneas, recetas y medios de pago, rebaja el inventario y, si no es de contado, abre su cuenta por cobrar;
        /// "02" modifica el encabezado; "03" borra la factura y lo que cuelga de ella. Devuelve el IdFactura.
        /// </summary>
        public int RegistrarFactura(Factura factura, string accion)
        {
            FacturaAccesoDatos facturaAccesoDatos = new FacturaAccesoDatos();
            FacturaItemAccesoDatos facturaItemAccesoDatos = new FacturaItemAccesoDatos();
            FacturaMedioPagoAccesoDatos facturaMedioPagoAccesoDatos = new FacturaMedioPagoAccesoDatos();
            FacturaItemRecetaAccesoDatos facturaItemRecetaAccesoDatos = new FacturaItemRecetaAccesoDatos();
            CuentaPorCobrarAccesoDatos cuentaPorCobrarAccesoDatos = new CuentaPorCobrarAccesoDatos();

            using (TransactionScope scope = new TransactionScope())
            {
                UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();
                if (accion == "01")
                {
                    factura.IdFactura = utilidades.ObtenerValorMaximo("Factura", "IdFactura", "1 = 1");
                    factura.Numero = utilidades.ObtenerValorMaximo("Factura", "Numero", "1 = 1");
                    factura.FechaRegistro = factura.FechaRegistro ?? DateTime.Now;
                    facturaAccesoDatos.Insertar(factura);

                    Parametro parametro = new ParametroLogicaNegocio().Obtener(new Parametro { IdParametro = 36 });
                    bool inventarioFueraTransaccion = parametro != null && parametro.Valor == "1";
                    BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();
                    foreach (FacturaItem item in factura.ListadoFacturaItem)
                    {
                        item.IdFactura = factura.IdFactura;
                        // The filter limits line numbering to this invoice. It is read after the
                        // previous line's insert, so lines have to be inserted one by one in this
                        // order.
                        item.NumeroLinea = utilidades.ObtenerValorMaximo("FacturaItem", "NumeroLinea", "IdFactura = " + factura.IdFactura);
                        facturaItemAccesoDatos.Insertar(item);
                        foreach (FacturaItem hijo in item.ListadoFacturaItemHijos)
                        {
                            facturaItemRecetaAccesoDatos.Insertar(new FacturaItemReceta
                            {
                                IdFacturaItemReceta = utilidades.ObtenerValorMaximo("FacturaItemReceta", "IdFacturaItemReceta", "1 = 1"),
                                IdFactura = factura.IdFactura,
                                NumeroLineaPadre = item.NumeroLinea,
                                IdItemPadre = item.IdItem,
                                IdItemHijo = hijo.IdItem,
                                Cantidad = hijo.Cantidad
                            });
                        }
                        if (item.IdItem != null)
                        {
                            // With Parametro 36 at "1" the stock change runs outside the invoice
                            // transaction, so it stays applied even if a later step fails and the
                            // invoice rolls back. Otherwise the scope expression is null and the
                            // using block simply skips disposal.
                            using (inventarioFueraTransaccion ? new TransactionScope(TransactionScopeOption.Suppress) : null)
                            {
                                // Stock always comes off bodega 1. The quantity is negated so a
                                // sale reduces it, and a missing quantity changes nothing.
                                bodegaInventarioLogicaNegocio.RegistrarBodegaInventario(new BodegaInventario { IdBodega = 1, IdItem = item.IdItem }, -(item.Cantidad ?? 0), false);
                            }
                        }
                    }

                    // Several payments with the same medio are merged into one row with their
                    // summed Monto.
                    foreach (var medio in factura.ListadoFacturaMedioPago.GroupBy(x => x.IdMedioPago))
                    {
                        facturaMedioPagoAccesoDatos.Insertar(new FacturaMedioPago { IdFactura = factura.IdFactura, IdMedioPago = medio.Key, Monto = medio.Sum(x => x.Monto) });
                    }

                    // An empty ModoPago is treated like contado and opens no account. Any other
                    // code opens one whose Saldo starts at the full Total.
                    if (!string.IsNullOrEmpty(factura.ModoPago) && factura.ModoPago != "01")
                    {
                        cuentaPorCobrarAccesoDatos.Insertar(new CuentaPorCobrar
                        {
                            IdCuentaPorCobrar = utilidades.ObtenerValorMaximo("CuentaPorCobrar", "IdCuentaPorCobrar", "1 = 1"),
                            IdFactura = factura.IdFactura,
                            Saldo = factura.Total,
                            Estado = "01"
                        });
                    }
                }
                else if (accion == "02")
                {
                    facturaAccesoDatos.Modificar(factura);
                }
                else if (accion == "03")
                {
                    // Lines, recetas, payments and receivables are removed before the header row,
                    // which goes last.
                    facturaItemAccesoDatos.Consultar(new FacturaItem { IdFactura = factura.IdFactura }).ForEach(x => facturaItemAccesoDatos.Eliminar(x));
                    facturaItemRecetaAccesoDatos.Consultar(new FacturaItemReceta { IdFactura = factura.IdFactura }).ForEach(x => facturaItemRecetaAccesoDatos.Eliminar(x));
                    facturaMedioPagoAccesoDatos.Consultar(new FacturaMedioPago { IdFactura = factura.IdFactura }).ForEach(x => facturaMedioPagoAccesoDatos.Eliminar(x));
                    cuentaPorCobrarAccesoDatos.Consultar(new CuentaPorCobrar { IdFactura = factura.IdFactura }).ForEach(x => cuentaPorCobrarAccesoDatos.Eliminar(x));
                    facturaAccesoDatos.Eliminar(factura);
                }
                // If anything above throws, Complete is never reached and every write in the scope
                // rolls back.
                scope.Complete();
            }
            // For "02" and "03" the caller must supply IdFactura; only "01" assigns it here.
            return factura.IdFactura.Value;
        }

        /// <summary>
        /// Tiquete de la factura en la impresora de facturar (58 mm si el Parametro 11 es "1"); devuelve 1 si se imprimió, 0 si falló
        /// </summary>
        public int ImprimirFactura(Factura factura, bool reimpresion)
        {
            // Every failure while building or printing is logged and reported as 0, so no
            // exception reaches the caller.
            try
            {
                ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro { IdParametro = 28 });
                // Parametro 28 at "1" prints the totals with decimals.
                bool conDecimales = parametro != null && parametro.Valor == "1";
                Comun.CrearTicket ticket = NuevoTicket();
                Local local = new LocalLogicaNegocio().Obtener(new Local { IdLocal = 1 }) ?? new Local();
                EmisorFacturaElectronica emisor = new EmisorFacturaElectronicaLogicaNegocio().Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 }) ?? new EmisorFacturaElectronica();
                Cliente cliente = factura.IdCliente == null ? null : new ClienteLogicaNegocio().Obtener(new Cliente { IdCliente = factura.IdCliente });
                // Lines and payments already loaded on the invoice are used as they are. They are
                // read from the database only when those lists are empty.
                List<FacturaItem> lineas = factura.ListadoFacturaItem.Count > 0 ? factura.ListadoFacturaItem
                    : new FacturaItemLogicaNegocio().ConsultarConDetalle(new FacturaItem { IdFactura = factura.IdFactura });
                List<FacturaMedioPago> mediosPago = factura.ListadoFacturaMedioPago.Count > 0 ? factura.ListadoFacturaMedioPago
                    : new FacturaMedioPagoLogicaNegocio().Consultar(new FacturaMedioPago { IdFactura = factura.IdFactura });

                ticket.TextoCentro(local.Nombre);
                ticket.TextoCentro(local.Direccion);
                ticket.TextoCentro("Ced. " + emisor.Identificacion);
                ticket.TextoCentro("Tel  " + emisor.Telefono);
                ticket.TextoIzquierda("");
                ticket.TextoCentro(factura.TipoComprobanteElectronico == "01" ? "FACTURA ELECTRONICA" : factura.TipoComprobanteElectronico == "04" ? "TIQUETE ELECTRONICO" : "FACTURA");
                if (reimpresion)
                {
                    ticket.TextoCentro("REIMPRESION");
                }
                ticket.TextoIzquierda("Factura # " + NumeroFactura(factura));
                if (!string.IsNullOrEmpty(factura.Clave))
                {
                    ticket.TextoIzquierda("Clave: " + factura.Clave);
                }
                ticket.TextoIzquierda("Fecha: " + factura.FechaRegistro);
                ticket.TextoIzquierda("Cliente: " + (cliente != null ? cliente.Nombre : string.IsNullOrEmpty(factura.ANombreDe) ? "Cliente general" : factura.ANombreDe));
                ticket.TextoIzquierda("Condicion: " + (factura.ModoPago == "01" ? "Contado" : "Credito"));
                ticket.TextoIzquierda("");
                ticket.EncabezadoVenta();
                ticket.lineasPunto();
                ItemLogicaNegocio itemLogicaNegocio = new ItemLogicaNegocio();
                foreach (FacturaItem item in lineas)
                {
                    Item articulo = item.Item ?? (item.IdItem == null ? null : itemLogicaNegocio.Obtener(new Item { IdItem = item.IdItem }));
                    string nombre = articulo != null && !string.IsNullOrEmpty(articulo.Nombre) ? articulo.Nombre : item.DescripcionItem ?? item.Comentario;
                    // The asterisk marks lines with tax and matches the legend printed after the
                    // totals.
                    ticket.AgregaArticulo(nombre + ((item.TotalImpuestos ?? 0) > 0 ? "*" : ""), item.Cantidad ?? 0, item.PrecioConImpuesto ?? 0, item.Total ?? 0);
                }
                ticket.lineasPunto();
                ticket.AgregarTotales("Subtotal......", lineas.Sum(x => x.SubTotal ?? 0), conDecimales);
                ticket.AgregarTotales("Descuento.....", lineas.Sum(x => x.DescuentoMonto ?? 0), conDecimales);
                ticket.AgregarTotales("Impuestos.....", lineas.Sum(x => x.TotalImpuestos ?? 0), conDecimales);
                // The stored invoice Total wins over the sum of the line totals when present.
                ticket.AgregarTotales("Total.........", factura.Total ?? lineas.Sum(x => x.Total ?? 0), conDecimales);
                ticket.TextoIzquierda("");
                // Payments with a zero or missing Monto are not printed.
                foreach (FacturaMedioPago medioPago in mediosPago.Where(x => x.Monto > 0))
                {
                    string nombre = medioPago.IdMedioPago == "01" ? "Efectivo" : medioPago.IdMedioPago == "02" ? "Tarjeta" : medioPago.IdMedioPago == "03" ? "Cheque" : medioPago.IdMedioPago == "04" ? "Transferencia" : "Otro";
                    ticket.AgregarTotales(nombre + ":", medioPago.Monto.Value, conDecimales);
                }
                ticket.AgregarTotales("Vuelto........", factura.Vuelto ?? 0, conDecimales);
                ticket.TextoIzquierda("* Articulo gravado");
                ticket.TextoCentro("Gracias por su compra");
                LineasFinales(ticket);
                ticket.CortaTicket();
                // The cash drawer opens only on the first printing of a contado sale, never on a
                // reprint or a credit sale.
                if (!reimpresion && factura.ModoPago == "01")
                {
                    ticket.AbreCajon();
                }
                ticket.ImprimirTicket(ObtenerImpresora());
                return 1;
            }
            catch (Exception ex)
            {
                EscribirBitacora(ex);
                return 0;
            }
        }

        /// <summary>
        /// Tiquete de rifa de la compra: número de factura, fecha y monto, con espacio para los datos del cliente; 1 si se imprimió, 0 si falló
        /// </summary>
        public int ImprimirTiqueteRifa(Factura factura)
        {
            try
            {
                Comun.CrearTicket ticket = NuevoTicket();
                Local local = new LocalLogicaNegocio().Obtener(new Local { IdLocal = 1 }) ?? new Local();

                ticket.TextoCentro("TIQUETE DE RIFA");
                ticket.TextoCentro(local.Nombre);
                ticket.TextoIzquierda("");
                ticket.TextoIzquierda("Factura # " + NumeroFactura(factura));
                ticket.TextoIzquierda("Fecha: " + factura.FechaRegistro);
                // The raffle ticket always shows decimals, regardless of Parametro 28.
                ticket.AgregarTotales("Monto de la compra", factura.Total ?? 0, true);
                ticket.TextoIzquierda("");
                ticket.TextoIzquierda("Nombre: ______________________");
                ticket.TextoIzquierda("");
                ticket.TextoIzquierda("Telefono: ____________________");
                LineasFinales(ticket);
                ticket.CortaTicket();
                ticket.ImprimirTicket(ObtenerImpresora());
                return 1;
            }
            catch (Exception ex)
            {
                EscribirBitacora(ex);
                return 0;
            }
        }

        private static Comun.CrearTicket NuevoTicket()
        {
            Parametro parametro = new ParametroLogicaNegocio().Obtener(new Parametro { IdParametro = 11 });
            return parametro != null && parametro.Valor == "1" ? new Comun.CrearTicket58() : new Comun.CrearTicket();
        }

        private static string NumeroFactura(Factura factura)
        {
            // The electronic document number, when present, is shown instead of the internal
            // Numero.
            return string.IsNullOrEmpty(factura.NumeroComprobanteElectronico) ? factura.Numero.ToString() : factura.NumeroComprobanteElectronico;
        }

        private static string ObtenerImpresora()
        {
            return new UtilidadesLogicaNegocios().ObtenerNombreImpresoraRestaurente(@"C:\MIRILIX_System\ImpresoraFacturar.txt", @"C:\MIRILIX_System\ImpresoraCocina.txt");
        }

        // Líneas en blanco al final del tiquete según el Parametro 5 (se imprimen n+1)
        private static void LineasFinales(Comun.CrearTicket ticket)
        {
            Parametro parametro = new ParametroLogicaNegocio().Obtener(new Parametro { IdParametro = 5 });
            int lineas;
            // A missing or non-numeric Parametro 5 adds no trailing blank lines.
            if (parametro != null && int.TryParse(parametro.Valor, out lineas))
            {
                for (int i = 0; i <= lineas; i++)
                {
                    ticket.TextoIzquierda("");
                }
            }
        }

        private static void EscribirBitacora(Exception ex)
        {
            // A failure while writing the log is swallowed so it cannot replace the 0 that the
            // printing methods return.
            try
            {
                using (StreamWriter sw = File.AppendText(@"C:\MIRILIX_System\Bitacora.txt"))
                {
                    sw.WriteLine("---------------Evento----------------");
                    sw.WriteLine("Fecha: " + DateTime.Now.ToString("dd/MMM/yyyy HH:mm:ss"));
                    sw.WriteLine("Error: " + ex.Message);
                    sw.WriteLine("ToString: " + ex);
                    sw.WriteLine("----------------------------------------");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
