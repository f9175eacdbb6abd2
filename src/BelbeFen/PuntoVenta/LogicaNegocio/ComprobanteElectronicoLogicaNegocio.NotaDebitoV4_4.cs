/*
 * Builds the version 4.4 electronic debit note object (NotaDebitoElectronica) for a stored
 * electronic voucher, ready for XML serialization. It loads the customer note and its lines, plus
 * the referenced invoice when there is one, and assembles the invoice item list that the totals
 * are computed from. It then fills the issuer, the sale condition, the payment methods and the
 * currency. Next it fills the summary totals, split into services and merchandise, the tax
 * breakdown, the receiver and the reference to the original document. The detail lines are built
 * by HaciendaCRI_CrearXML_DetalleNotaDebitoV4_4. The summary tax totals are read back from those
 * lines, so they must be created before the summary is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Comun;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    { 
        /// <summary>
        /// Returns the filled debit note without serializing it. The voucher's IdEmitio holds the
        /// customer note id, and IdEmisorCE picks the issuer. Its Clave, NumeroConsecutivo and
        /// Fecha are copied unchanged, and Fecha must have a value because it is read with .Value.
        /// </summary>
        private FacturaElectronicaV_4_4.NotaDebitoElectronica HaciendaCRI_CrearXML_NotaDebitoElectronicaV4_4(Entidades.ComprobanteElectronico comprobanteElectronico)
        {
            FacturaElectronicaV_4_4.NotaDebitoElectronica ND = new FacturaElectronicaV_4_4.NotaDebitoElectronica();

            NotaClienteLogicaNegocio notaClienteLogica = new NotaClienteLogicaNegocio();
            // IdEmitio is converted to an int and used as the customer note key. All later lookups
            // start from this note.
            NotaCliente notaCliente = notaClienteLogica.Obtener(new NotaCliente() { IdNotaCliente = Convert.ToInt32(comprobanteElectronico.IdEmitio) });
            NotaClienteItemLogicaNegocio notaClienteItemLogica = new NotaClienteItemLogicaNegocio();
            // These are the note's own lines. In the "03" or empty-reference branch below they
            // become the invoice items that everything else is computed from.
            List<NotaClienteItem> detalleNota = notaClienteItemLogica.Consultar(new NotaClienteItem() { IdNotaCliente = notaCliente.IdNotaCliente });

            FacturaLogicaNegocio facturaLogica = new FacturaLogicaNegocio();
            Factura factura;

            // A note with no linked invoice gets an empty Factura, so the later checks on factura
            // fields (activity codes, ModoPago, Moneda, IdClienteSucursal) see default values and
            // their branches are skipped.
            if (notaCliente.IdFactura == null)
            {
                factura = new Factura();
            }
            else
            {
                factura = facturaLogica.ObtenerFacturaConDetalle(new Factura() { IdFactura = notaCliente.IdFactura });
            }

            FacturaItemLogicaNegocio itemsFacturaLogica = new FacturaItemLogicaNegocio();
            List<FacturaItem> itemFactura = new List<FacturaItem>();

            // Picks where the items come from. A reference type or code of "03", or an empty
            // reference type, rebuilds the items from the note lines. A reference type of "01"
            // loads the invoice's full item detail. Any other value keeps whatever
            // ObtenerFacturaConDetalle loaded.
            if (notaCliente.InformacionReferenciaTipoDocumento == "03" || notaCliente.InformacionReferenciaCodigo == "03" || string.IsNullOrEmpty(notaCliente.InformacionReferenciaTipoDocumento))
            {
                foreach (var item in detalleNota)
                {
                    FacturaItem pItemDetalle = new FacturaItem();
                    // A missing invoice id on the note line is set to 0 before it is used as a
                    // query key. When the query returns nothing, a blank FacturaItem is used
                    // instead.
                    if (item.IdFactura == null) { item.IdFactura = 0; }
                    // Finds the matching invoice line by invoice id and line number, so that
                    // fields the note line lacks come from the original line. The amounts and
                    // quantities set below always come from the note line and overwrite those
                    // values.
                    List<FacturaItem> itemsFacturaTemps = itemsFacturaLogica.Consultar(new FacturaItem() { IdFactura = item.IdFactura, NumeroLinea = item.NumeroLinea ?? 0 });
                    pItemDetalle = itemsFacturaTemps.Count == 0 ? new FacturaItem() : itemsFacturaTemps.First();
                    pItemDetalle.PrecioConImpuesto = item.PrecioConImpuesto;
                    pItemDetalle.PrecioSinImpuesto = item.PrecioSinImpuesto;
                    pItemDetalle.Total = item.Total;
                    pItemDetalle.Comentario = item.Comentario;
                    pItemDetalle.SubTotal = item.SubTotal;
                    pItemDetalle.DescuentoPorcentaje = item.DescuentoPorcentaje;
                    pItemDetalle.DescuentoMonto = item.DescuentoMonto;
                    pItemDetalle.TotalImpuestos = item.TotalImpuestos;
                    // The per-unit exoneration times the quantity gives back the note line's
                    // exoneration amount. A null exoneration amount becomes 0.
                    pItemDetalle.ExoneracionMonto = (item.ExoneracionMonto != null ? item.ExoneracionMonto / item.Cantidad : 0) * item.Cantidad;
                    pItemDetalle.Cantidad = item.Cantidad;
                    pItemDetalle.ImpuestoPorcentaje = item.ImpuestoPorcentaje;
                    // The CABYS code is trimmed, with null treated as an empty string, before it
                    // is normalized by LlenarCodigoCabys. The article type derived from it later
                    // decides whether the line counts as a service or as merchandise.
                    pItemDetalle.Cabys = LlenarCodigoCabys((item.Cabys ?? "").Trim());
                    factura.ListadoFacturaItem.Add(pItemDetalle);
                }
            }
            else if (notaCliente.InformacionReferenciaTipoDocumento == "01")
            {
                // In the "01" branch the list is replaced by the invoice's detailed items, so the
                // note lines are not used for the amounts.
                itemFactura = itemsFacturaLogica.ConsultarConDetalle(new FacturaItem() { IdFactura = factura.IdFactura });
                factura.ListadoFacturaItem = itemFactura;
            }


            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            // A voucher without an issuer id falls back to issuer 1.
            EmisorFacturaElectronica emisor = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = comprobanteElectronico.IdEmisorCE == null ? 1 : comprobanteElectronico.IdEmisorCE });
            ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
            parametroLogicaNegocio.ObtenerTodos();
            List<FacturaMedioPago> medioPago = new List<FacturaMedioPago>();

            ND.Clave = comprobanteElectronico.Clave;
            ND.NumeroConsecutivo = comprobanteElectronico.NumeroConsecutivo;
            ND.FechaEmision = comprobanteElectronico.Fecha.Value;
            ND.Emisor = new FacturaElectronicaV_4_4.EmisorTypeND();
            ND.Emisor.Nombre = emisor.NombreComercial;
            ND.Emisor.Identificacion = new FacturaElectronicaV_4_4.IdentificacionTypeND();
            ND.Emisor.Identificacion.Numero = emisor.Identificacion;
            ND.Emisor.Identificacion.Tipo = (FacturaElectronicaV_4_4.IdentificacionTypeTipoND)Enum.Parse(typeof(FacturaElectronicaV_4_3.IdentificacionTypeTipo), "Item" + emisor.TipoIdentificacion);
            ND.Emisor.NombreComercial = emisor.NombreComercial;
            ND.Emisor.Ubicacion = new FacturaElectronicaV_4_4.UbicacionTypeND();
            ND.Emisor.Ubicacion.Provincia = emisor.IdProvincia.ToString();
            // Canton and district are formatted as two digits, so 3 becomes "03". Both ids must
            // have values because .Value is read.
            ND.Emisor.Ubicacion.Canton = emisor.IdCanton.Value.ToString("00");
            ND.Emisor.Ubicacion.Distrito = emisor.IdDistrito.Value.ToString("00");
            ND.Emisor.Ubicacion.Barrio = "Barrio No indicado";
            ND.Emisor.Ubicacion.OtrasSenas = emisor.OtrasSennas;
            ND.Emisor.Telefono = new FacturaElectronicaV_4_4.TelefonoTypeND();
            ND.Emisor.Telefono.CodigoPais = "506";
            ND.Emisor.Telefono.NumTelefono = emisor.Telefono.ToString()??"";
            // A semicolon-separated address string becomes one array entry per address, so a
            // string with two addresses separated by ";" gives two entries.
            ND.Emisor.CorreoElectronico = emisor.CorreoElectronico.Split(';');
            ND.CodigoActividadEmisor = emisor.CodigoActividad;
            ND.ProveedorSistemas = Comun.Utilidades.ObtenerIdentificacionProveedorSistemas();
            // The activity codes stored on the invoice take precedence over the issuer's default
            // activity. For a note without an invoice they are empty, and the issuer's code stays.
            if (!string.IsNullOrEmpty(factura.CodigoActividad))
            {
                ND.CodigoActividadEmisor = factura.CodigoActividad;
            }
            if (!string.IsNullOrEmpty(factura.ActividadCliente))
            {
                ND.CodigoActividadReceptor = factura.ActividadCliente;
            }
            // The note's ModoPago must match an enum member named "Item" plus the code, otherwise
            // Enum.Parse throws.
            ND.CondicionVenta = (FacturaElectronicaV_4_4.NotaDebitoElectronicaCondicionVenta)Enum.Parse(typeof(FacturaElectronicaV_4_4.NotaDebitoElectronicaCondicionVenta), "Item" + notaCliente.ModoPago);
            if (factura.ModoPago == "02")
            {
                ND.PlazoCredito = "30";
            }

            ND.ResumenFactura = new FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFactura();
            // Payment methods are listed only when the invoice's ModoPago is "01". In every other
            // case medioPago stays empty, which also rules out the returned-VAT calculation
            // further down.
            if (factura.ModoPago == "01")
            {
                FacturaMedioPagoLogicaNegocio facturaMedioPagoLogicaNegocio = new FacturaMedioPagoLogicaNegocio();
                medioPago = facturaMedioPagoLogicaNegocio.Consultar(
                    new FacturaMedioPago() { IdFactura = factura.IdFactura }
                    ).ToList();
                List<FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPago> listaMedios = new List<FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPago>();
                bool esPrimerRespuesta = true;
                // A null change (Vuelto) is treated as 0 so that the subtraction below always
                // yields a value.
                factura.Vuelto = factura.Vuelto ?? 0;
                foreach (FacturaMedioPago item in medioPago)
                {
                    // Only payments with a positive amount produce a payment method entry. Zero or
                    // negative amounts are skipped.
                    if (item.Monto > 0)
                    {
                        FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPago medioRecuento = new FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPago();
                        // Card, transfer, cash and cheque codes are kept as they are. Any other
                        // payment code is reported as "01".
                        if (item.IdMedioPago == "04")//Tarjeta
                        {
                            medioRecuento.TipoMedioPago = (FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago), "Item04");
                        }
                        else if (item.IdMedioPago == "07")//Transferencia
                        {
                            medioRecuento.TipoMedioPago = (FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago), "Item07");
                        }
                        else if (item.IdMedioPago == "03")//Efectivo
                        {
                            medioRecuento.TipoMedioPago = (FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago), "Item03");
                        }
                        else if (item.IdMedioPago == "02")//Cheque
                        {
                            medioRecuento.TipoMedioPago = (FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago), "Item02");
                        }
                        else
                        {
                            medioRecuento.TipoMedioPago = (FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaMedioPagoTipoMedioPago), "Item01");
                        }

                        // The change is taken off only one payment: the first positive one that is
                        // larger than the change. For example, with cash of 10000 and change of
                        // 2000, the cash entry is reported as 8000. A payment that is not larger
                        // than the change keeps its full amount, and the next payment is tried.
                        if (esPrimerRespuesta)
                        {
                            if ((item.Monto - factura.Vuelto) > 0)
                            {
                                item.Monto = item.Monto - factura.Vuelto;
                                esPrimerRespuesta = false;
                            }
                        }

                        medioRecuento.TipoMedioPagoSpecified = true;
                        medioRecuento.TotalMedioPagoSpecified = true;
                        // The amount is rounded to five decimals, the precision used for every
                        // total in this method.
                        medioRecuento.TotalMedioPago = Math.Round(item.Monto.Value, 5);
                        listaMedios.Add(medioRecuento);
                    }
                }
                ND.ResumenFactura.MedioPago = listaMedios.ToArray();
            }
            // Runs on the invoice once its item list and payments are in place. It comes before
            // the per-item tax codes and the summary sums below are read from the items.
            facturaLogica.CarcularMontosFacturaEnviarHacienda(factura);
            foreach (FacturaItem fi in factura.ListadoFacturaItem)
            {
                // A null tax percentage is treated as 0 when choosing the default rate code.
                decimal itemImpuestoPorcentaje = fi.ImpuestoPorcentaje != null ? fi.ImpuestoPorcentaje.Value : 0;
                if (string.IsNullOrEmpty(fi.TarifaImpuesto))
                {
                    string tarifaImpuesto = "";
                    // An item with no rate code gets one derived from its tax percentage. For
                    // example, 13 gives "08", 8 gives "07" and 0 gives "01". An unlisted
                    // percentage such as 5 falls through to "01".
                    switch (itemImpuestoPorcentaje)
                    {
                        case 0:
                            tarifaImpuesto = "01";
                            break;
                        case 1:
                            tarifaImpuesto = "02";
                            break;
                        case 2:
                            tarifaImpuesto = "03";
                            break;
                        case 4:
                            tarifaImpuesto = "04";
                            break;
                        case 13:
                            tarifaImpuesto = "08";
                            break;
                        case 8:
                            tarifaImpuesto = "07";
                            break;
                        default:
                            tarifaImpuesto = "01";
                            break;
                    }
                    fi.TarifaImpuesto = tarifaImpuesto;
                }
                if (string.IsNullOrEmpty(fi.CodigoImpuesto))
                {
                    fi.CodigoImpuesto = "01";
                }

                // The article type is derived from the CABYS code and copied onto the nested Item
                // as well. The filters below read it through both paths, the services filter
                // through fi.TipoArticulo and the merchandise and health-service filters through
                // fi.Item.TipoArticulo.
                fi.TipoArticulo = Comun.Utilidades.ObtenerTipoArticulo(fi.Cabys);
                fi.Item.TipoArticulo = fi.TipoArticulo;

            }

            // Services are the items of article type "03". Each one is split between the taxed,
            // exempt, exonerated and not-subject totals according to its tax percentage, its
            // exoneration percentage and its rate code.
            var lisDet = factura.ListadoFacturaItem.Where(x => x.TipoArticulo == "03").ToList();
            // A taxed line counts only the part that is not exonerated. For example, a subtotal of
            // 100 at 13% tax with 4 points exonerated adds 100 × (13 − 4) / 13 ≈ 69.23077 here. A
            // line with 0% tax whose exoneration is above zero and whose rate code is in the list
            // adds 0.
            decimal servGravados = lisDet.Where(x => x.ImpuestoPorcentaje != 0 || (x.ExoneracionPorcentaje > 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09"))).Sum(y => y.SubTotalSinDescuento() * ((y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje))).Value;
            // Exempt means no tax and no exoneration with rate code "05" or "10". Lines at 0% with
            // other rate codes fall into the not-subject total or into neither total.
            decimal servExentos = lisDet.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10")).Sum(y => y.SubTotalSinDescuento());
            // This is the complement of the taxed share. In the same example, 100 × 4 / 13 ≈
            // 30.76923 is added here, so the two parts add up to the subtotal. When the tax
            // percentage is 0, the whole subtotal counts as exonerated.
            decimal servExonerado = lisDet.Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * ((y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje))).Value;
            decimal servNoSujeto = lisDet.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Sum(y => y.SubTotalSinDescuento());

            // Merchandise is article type "01", or any item whose nested Item has no article type.
            // It uses the same four formulas as services.
            lisDet = factura.ListadoFacturaItem.Where(x => x.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).ToList();
            decimal mercanciasGravadas = lisDet.Where(x => x.ImpuestoPorcentaje != 0 || (x.ExoneracionPorcentaje > 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09"))).Sum(y => y.SubTotalSinDescuento() * ((y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje))).Value;
            decimal mercanciasExentas = lisDet.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10")).Sum(y => y.SubTotalSinDescuento());
            decimal mercanciasExoneradas = lisDet.Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * ((y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje))).Value;
            decimal mercanciasNoSujetas = lisDet.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Sum(y => y.SubTotalSinDescuento());


            // Each category is rounded to five decimals before the sums, so the summary fields add
            // up to exactly the values that are reported.
            servGravados = Math.Round(servGravados, 5);
            servExentos = Math.Round(servExentos, 5);
            servExonerado = Math.Round(servExonerado, 5);
            mercanciasGravadas = Math.Round(mercanciasGravadas, 5);
            mercanciasExentas = Math.Round(mercanciasExentas, 5);
            mercanciasExoneradas = Math.Round(mercanciasExoneradas, 5);
            servNoSujeto = Math.Round(servNoSujeto, 5);
            mercanciasNoSujetas = Math.Round(mercanciasNoSujetas, 5);

            decimal totalVenta = Math.Round(servExentos + servGravados + mercanciasGravadas + mercanciasExentas + mercanciasExoneradas + servExonerado + servNoSujeto + mercanciasNoSujetas, 5);
            // Discounts are summed over all items, whatever their category, and then subtracted to
            // get the net sale.
            decimal totalDescuentos = Math.Round(factura.ListadoFacturaItem.Sum(y => y.DescuentoMonto).Value, 5);
            decimal totalVentaNeta = Math.Round(totalVenta - totalDescuentos, 5);

            // The detail lines must exist before this point because the tax totals and the tax
            // breakdown below are read from them.
            ND.DetalleServicio = HaciendaCRI_CrearXML_DetalleNotaDebitoV4_4(factura.ListadoFacturaItem).ToArray();

            decimal totalImpuestos = 0;
            decimal totalImpuestoAsumido = 0;
            foreach (FacturaElectronicaV_4_4.NotaDebitoElectronicaLineaDetalle item in ND.DetalleServicio)
            {
                totalImpuestos += item.ImpuestoNeto;
                totalImpuestoAsumido += item.ImpuestoAsumidoEmisorFabrica;
            }

            // The invoice total is the net sale plus the net tax of the detail lines. Tax assumed
            // by the issuer is reported separately and is not added.
            decimal totalFactura = Math.Round(totalVentaNeta + totalImpuestos, 5);

            // Code "02" is sent as USD at the invoice's purchase exchange rate, which must have a
            // value. Every other currency code, including an empty one, is sent as CRC at rate 1.
            if (!string.IsNullOrEmpty(factura.Moneda) && factura.Moneda == "02")
            {
                ND.ResumenFactura.CodigoTipoMoneda = new FacturaElectronicaV_4_4.CodigoMonedaTypeND();
                ND.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaND)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaND), "USD");
                ND.ResumenFactura.CodigoTipoMoneda.TipoCambio = factura.TipoCambioCompra.Value;
            }
            else
            {
                ND.ResumenFactura.CodigoTipoMoneda = new FacturaElectronicaV_4_4.CodigoMonedaTypeND();
                ND.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaND)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaND), "CRC");
                ND.ResumenFactura.CodigoTipoMoneda.TipoCambio = 1;
            }
            ND.ResumenFactura.TotalServGravados = servGravados;
            ND.ResumenFactura.TotalServGravadosSpecified = true;
            ND.ResumenFactura.TotalServExentos = servExentos;
            ND.ResumenFactura.TotalServExentosSpecified = true;
            ND.ResumenFactura.TotalServExonerado = servExonerado;
            // Under the XmlSerializer *Specified convention, an element is written only when its
            // flag is true. Exonerated, discount and not-subject totals are left out when they are
            // zero, while the taxed and exempt totals are always written.
            ND.ResumenFactura.TotalServExoneradoSpecified = servExonerado == 0 ? false : true;
            ND.ResumenFactura.TotalMercanciasGravadas = mercanciasGravadas;
            ND.ResumenFactura.TotalMercanciasGravadasSpecified = true;
            ND.ResumenFactura.TotalMercanciasExentas = mercanciasExentas;
            ND.ResumenFactura.TotalMercanciasExentasSpecified = true;
            ND.ResumenFactura.TotalMercExonerada = mercanciasExoneradas;
            ND.ResumenFactura.TotalMercExoneradaSpecified = mercanciasExoneradas == 0 ? false : true;
            ND.ResumenFactura.TotalGravado = servGravados + mercanciasGravadas;
            ND.ResumenFactura.TotalGravadoSpecified = true;
            ND.ResumenFactura.TotalExento = servExentos + mercanciasExentas;
            ND.ResumenFactura.TotalExentoSpecified = true;
            ND.ResumenFactura.TotalExonerado = servExonerado + mercanciasExoneradas;
            ND.ResumenFactura.TotalExoneradoSpecified = (servExonerado + mercanciasExoneradas) == 0 ? false : true;
            ND.ResumenFactura.TotalVenta = totalVenta;
            ND.ResumenFactura.TotalDescuentos = totalDescuentos;
            ND.ResumenFactura.TotalDescuentosSpecified = totalDescuentos == 0 ? false : true;
            ND.ResumenFactura.TotalVentaNeta = totalVentaNeta;
            ND.ResumenFactura.TotalImpuesto = totalImpuestos;
            ND.ResumenFactura.TotalImpuestoSpecified = true;
            ND.ResumenFactura.TotalImpAsumEmisorFabrica = totalImpuestoAsumido;
            ND.ResumenFactura.TotalImpAsumEmisorFabricaSpecified = true;
            ND.ResumenFactura.TotalServNoSujeto = servNoSujeto;
            ND.ResumenFactura.TotalServNoSujetoSpecified = servNoSujeto == 0 ? false : true;
            ND.ResumenFactura.TotalMercNoSujeta = mercanciasNoSujetas;
            ND.ResumenFactura.TotalMercNoSujetaSpecified = mercanciasNoSujetas == 0 ? false : true;
            ND.ResumenFactura.TotalNoSujeto = servNoSujeto + mercanciasNoSujetas;
            ND.ResumenFactura.TotalNoSujetoSpecified = (servNoSujeto + mercanciasNoSujetas) == 0 ? false : true;
            ND.ResumenFactura.TotalIVADevuelto = 0;
            ND.ResumenFactura.TotalIVADevueltoSpecified = false;
            ND.ResumenFactura.TotalOtrosCargos = 0;
            ND.ResumenFactura.TotalOtrosCargosSpecified = false;
            // Other charges and returned VAT are both 0 at this point. Returned VAT is worked out
            // below and subtracted afterwards, so this line must stay before that subtraction.
            ND.ResumenFactura.TotalComprobante = totalFactura + ND.ResumenFactura.TotalOtrosCargos - ND.ResumenFactura.TotalIVADevuelto;

            // Returned VAT is calculated only when a cheque-coded ("02") payment was collected.
            // That can only happen in the ModoPago "01" branch above.
            if (medioPago.Exists(x => x.IdMedioPago == "02"))
            {
                if (factura.ListadoFacturaItem.Exists(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud.HasValue ? x.Item.EsServicioDeSalud.Value : false))
                {
                    // With a single payment method, the whole tax of the selected lines is
                    // reported as returned.
                    if (medioPago.Count == 1)
                    {
                        ND.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem
                            .Where(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud.HasValue ? x.Item.EsServicioDeSalud.Value : false)
                            .Sum(y => y.TotalImpuestos.Value);
                    }
                    else
                    {
                        // With several payment methods, the tax is prorated by that payment
                        // method's share of the invoice total. For example, 40000 paid that way on
                        // a total of 100000 gives 0.4, so 13000 of tax becomes 5200 returned.
                        var prorrateo = medioPago.Where(x => x.IdMedioPago == "02").Sum(y => y.Monto.Value) / factura.Total.Value;
                        ND.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem
                            .Where(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud.HasValue ? x.Item.EsServicioDeSalud.Value : false)
                            .Sum(y => y.TotalImpuestos.Value) * prorrateo;
                    }
                }
            }
            ND.ResumenFactura.TotalIVADevueltoSpecified = ND.ResumenFactura.TotalIVADevuelto != 0;
            // The returned VAT lowers the voucher total, and its element is written only when it
            // is not zero.
            ND.ResumenFactura.TotalComprobante -= ND.ResumenFactura.TotalIVADevuelto;

            List<FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto> desgloseImpuesto = new List<FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto>();
            // Every tax entry on every detail line contributes its amount minus its exoneration
            // amount. Lines without taxes are skipped.
            foreach (FacturaElectronicaV_4_4.NotaDebitoElectronicaLineaDetalle item in ND.DetalleServicio)
            {
                if (item.Impuesto != null)
                {
                    decimal montoExo = 0;
                    foreach (FacturaElectronicaV_4_4.ImpuestoTypeND imp in item.Impuesto)
                    {
                        montoExo = imp.Exoneracion != null ? imp.Exoneracion.MontoExoneracion : 0;
                        FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto tot = new FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto();
                        tot.Codigo = imp.Codigo;
                        tot.CodigoTarifaIVA = imp.CodigoTarifaIVA;
                        tot.TotalMontoImpuesto = imp.Monto - montoExo;
                        desgloseImpuesto.Add(tot);
                    }
                }
            }

            // The entries are grouped by tax code and rate code. For example, two lines with code
            // "01" and rate "08" and net taxes of 1300 and 650 become one breakdown entry of 1950.
            var impuestosAgrupados = from item in desgloseImpuesto
                    group item by new
                    {
                        X1 = item.Codigo,
                        X2 = item.CodigoTarifaIVA
                    } into y
                    select new Comun.TotalDesgloseImpuestoND { Codigo = y.Key.X1, CodigoTarifaIVA = y.Key.X2, lista = y.ToList() };

            List<FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto> desgloseAgrupado = new List<FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto>();
            foreach (var item in impuestosAgrupados)
            {
                FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto imp = new FacturaElectronicaV_4_4.NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto();
                imp.Codigo = item.Codigo;
                imp.CodigoTarifaIVA = item.CodigoTarifaIVA;
                imp.CodigoTarifaIVASpecified = true;
                // A group whose net sum is negative is reported as 0.
                imp.TotalMontoImpuesto = item.lista.Sum(y => y.TotalMontoImpuesto) < 0 ? 0 : item.lista.Sum(y => y.TotalMontoImpuesto);
                desgloseAgrupado.Add(imp);
            }

            ND.ResumenFactura.TotalDesgloseImpuesto = desgloseAgrupado.ToArray();

            ND.Otros = new FacturaElectronicaV_4_4.NotaDebitoElectronicaOtros();

            ClienteLogicaNegocio clienteLogicaNegocio = new ClienteLogicaNegocio();
            Cliente cliente = null;

            // The note's own customer takes precedence, and the invoice's customer is used only
            // when the note has none. When neither lookup finds a customer, the receiver is left
            // unset.
            if (notaCliente.IdCliente != null)
                cliente = clienteLogicaNegocio.Obtener(new Cliente() { IdCliente = notaCliente.IdCliente });
            else
                cliente = clienteLogicaNegocio.Obtener(new Cliente() { IdCliente = factura.IdCliente });

            if (cliente != null)
            {
                ND.Receptor = new FacturaElectronicaV_4_4.ReceptorTypeND();
                ND.Receptor.Nombre = cliente.Nombre;
                // Identification type "05" is not written as a structured identification. The raw
                // identification goes into OtrasSenasExtranjero instead.
                if (cliente.TipoIdentificacion != "05")
                {
                    ND.Receptor.Identificacion = new FacturaElectronicaV_4_4.IdentificacionTypeND();
                    ND.Receptor.Identificacion.Numero = cliente.Identificacion;
                    ND.Receptor.Identificacion.Tipo = (FacturaElectronicaV_4_4.IdentificacionTypeTipoND)Enum.Parse(typeof(FacturaElectronicaV_4_4.IdentificacionTypeTipoND), "Item" + cliente.TipoIdentificacion);
                }
                else
                {
                    ND.Receptor.OtrasSenasExtranjero = cliente.Identificacion;
                }
                ND.Receptor.NombreComercial = cliente.Nombre;
                ND.Receptor.CorreoElectronico = cliente.CorreoElectronico;
                if (factura != null)
                {
                    // When the invoice names a customer branch, the branch's name replaces the
                    // trade name. Its email replaces the customer's only when the branch email is
                    // not empty.
                    if (factura.IdClienteSucursal != null)
                    {
                        LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios clienteSucursalLogs = new LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios();
                        int? nulo = null;
                        var clienteSucursal = clienteSucursalLogs.Obtener(nulo, null, factura.IdClienteSucursal).FirstOrDefault();
                        if (clienteSucursal != null)
                        {
                            ND.Receptor.NombreComercial = clienteSucursal.Nombre;
                            ND.Receptor.CorreoElectronico = !string.IsNullOrEmpty(clienteSucursal.CorreoElectronico) ? clienteSucursal.CorreoElectronico : cliente.CorreoElectronico;
                        }
                    }
                }
            }


            // The reference block is added only for notes linked to an invoice. For a standalone
            // note, InformacionReferencia stays unset.
            if (notaCliente.IdFactura != null)
            {
                string tipoDocumento = "";
                string razon = "";
                // "0" + 1 concatenates to the string "01". An electronic invoice is referenced
                // with document type "01", and any other voucher type with "04".
                if (factura.TipoComprobanteElectronico == "0" + 1)
                {
                    tipoDocumento = "01";
                    razon = notaCliente.Observaciones;
                }
                else
                {
                    tipoDocumento = "04";
                    razon = notaCliente.Observaciones;
                }

                // An empty reference type defaults to "01" before it is used as the reference code
                // below.
                notaCliente.InformacionReferenciaTipoDocumento = string.IsNullOrEmpty(notaCliente.InformacionReferenciaTipoDocumento) ? "01" : notaCliente.InformacionReferenciaTipoDocumento;

                // Numero carries the invoice's key and FechaEmisionIR its registration date, which
                // must have a value. Empty observations give the reason "Devolución.".
                ND.InformacionReferencia = new FacturaElectronicaV_4_4.NotaDebitoElectronicaInformacionReferencia[]
                {
                    new FacturaElectronicaV_4_4.NotaDebitoElectronicaInformacionReferencia()
                    {
                        TipoDocIR = (FacturaElectronicaV_4_4.TipoDocReferenciaTypeND)Enum.Parse(typeof(FacturaElectronicaV_4_4.TipoDocReferenciaTypeND), "Item" + tipoDocumento),//01 fe, 04 te
                        Numero = factura.Clave,
                        FechaEmisionIR = factura.FechaRegistro.Value,
                        Codigo = (FacturaElectronicaV_4_4.CodigoReferenciaTypeND)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoReferenciaTypeND), "Item" + notaCliente.InformacionReferenciaTipoDocumento),
                        CodigoSpecified = true,
                        Razon = string.IsNullOrEmpty(razon) ? "Devolución." : razon
                    }
                };
            }

            return ND;
        }
    }
}
