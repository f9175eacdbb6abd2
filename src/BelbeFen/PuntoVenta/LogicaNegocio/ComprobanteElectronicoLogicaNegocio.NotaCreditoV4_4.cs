/*
 * Builds an electronic credit note (FacturaElectronicaV_4_4.NotaCreditoElectronica) from a stored
 * ComprobanteElectronico. It loads the customer note, its lines and, when linked, the original
 * invoice, then gathers the lines into factura.ListadoFacturaItem. That list is passed through
 * CarcularMontosFacturaEnviarHacienda, given per-line tax and article-type defaults, summed into
 * goods and services categories, and turned into detail lines whose tax amounts feed the grand
 * total and the tax breakdown. Emitter, sale condition, payment method, currency, receptor and the
 * reference to the original document are filled along the way. The note and invoice entities are
 * changed in memory only and are never saved here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Comun;
using System.IO.Compression;
using System.Xml.Serialization;
using MonkeyPrint;
using Newtonsoft.Json;
using System.Net.Cache;
using System.Security.Cryptography;


namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Takes the comprobante whose IdEmitio holds the customer note id, and returns the filled
        /// credit note object without serializing or sending it. Lookups run in sequence and later
        /// steps read what earlier ones set: factura.ModoPago, ListadoFacturaItem and TipoArticulo
        /// in particular.
        /// </summary>
        private FacturaElectronicaV_4_4.NotaCreditoElectronica HaciendaCRI_CrearXML_NotaCreditoElectronicaV4_4(BelbeFen.PuntoVenta.Entidades.ComprobanteElectronico comprobanteElectronico)
        {
            FacturaElectronicaV_4_4.NotaCreditoElectronica notaCredito = new FacturaElectronicaV_4_4.NotaCreditoElectronica();

            NotaClienteLogicaNegocio notaClienteLogicaNegocio = new NotaClienteLogicaNegocio();
            // IdEmitio is converted to int, so a comprobante whose IdEmitio cannot be read as a
            // number fails here, before anything is built.
            BelbeFen.PuntoVenta.Entidades.NotaCliente notaCliente = notaClienteLogicaNegocio.Obtener(new BelbeFen.PuntoVenta.Entidades.NotaCliente()
            {
                IdNotaCliente = Convert.ToInt32(comprobanteElectronico.IdEmitio)
            });

            NotaClienteItemLogicaNegocio notaClienteItemLogicaNegocio = new NotaClienteItemLogicaNegocio();
            List<BelbeFen.PuntoVenta.Entidades.NotaClienteItem> notaClienteItems = notaClienteItemLogicaNegocio.Consultar(new BelbeFen.PuntoVenta.Entidades.NotaClienteItem()
            {
                IdNotaCliente = notaCliente.IdNotaCliente
            });

            FacturaLogicaNegocio facturaLogicaNegocio = new FacturaLogicaNegocio();
            BelbeFen.PuntoVenta.Entidades.Factura factura;
            // A note linked to an invoice loads that invoice with its detail and takes its payment
            // mode, which later picks the sale condition and the payment method block. Without a
            // link, an empty Factura stands in, so later reads of its fields see default values
            // instead of a null reference.
            if (notaCliente.IdFactura != null)
            {
                factura = facturaLogicaNegocio.ObtenerFacturaConDetalle(new BelbeFen.PuntoVenta.Entidades.Factura()
                {
                    IdFactura = notaCliente.IdFactura,
                });
                notaCliente.ModoPago = factura.ModoPago;
            }
            else
            {
                factura = new BelbeFen.PuntoVenta.Entidades.Factura();
            }


            FacturaItemLogicaNegocio facturaItemLogicaNegocio = new FacturaItemLogicaNegocio();
            List<BelbeFen.PuntoVenta.Entidades.FacturaItem> facturaItems = new List<BelbeFen.PuntoVenta.Entidades.FacturaItem>();


            // Picks where the credit lines come from. A reference type or code of "03", or an
            // empty reference type, builds lines from the note's own items. A type of "01" copies
            // every line of the original invoice. Any other type leaves the list as the invoice
            // load produced it.
            if (notaCliente.InformacionReferenciaTipoDocumento == "03" || notaCliente.InformacionReferenciaCodigo == "03" || string.IsNullOrEmpty(notaCliente.InformacionReferenciaTipoDocumento))
            {
                foreach (BelbeFen.PuntoVenta.Entidades.NotaClienteItem item in notaClienteItems)
                {
                    BelbeFen.PuntoVenta.Entidades.FacturaItem facturaItem = new BelbeFen.PuntoVenta.Entidades.FacturaItem();

                    // A missing invoice id becomes 0 so the lookup always receives a value. With
                    // id 0 the query is expected to find nothing, and a blank FacturaItem is used
                    // instead.
                    if (item.IdFactura == null)
                        item.IdFactura = 0;


                    // Matches the note line to the invoice line with the same invoice id and line
                    // number, so fields the note does not carry (product, tax codes, exoneration
                    // data) come from the original sale.
                    List<BelbeFen.PuntoVenta.Entidades.FacturaItem> lstFacturaItems = facturaItemLogicaNegocio.Consultar(new BelbeFen.PuntoVenta.Entidades.FacturaItem
                    {
                        IdFactura = item.IdFactura,
                        NumeroLinea = item.NumeroLinea ?? 0,
                    });

                    facturaItem = lstFacturaItems.Count == 0 ? new BelbeFen.PuntoVenta.Entidades.FacturaItem() : lstFacturaItems.First();

                    // The note's amounts overwrite the invoice line's, so the credit reflects what
                    // is being returned and not what was originally billed.
                    facturaItem.PrecioConImpuesto = item.PrecioConImpuesto;
                    facturaItem.PrecioSinImpuesto = item.PrecioSinImpuesto;
                    facturaItem.Total = item.Total;
                    facturaItem.Comentario = item.Comentario;
                    facturaItem.SubTotal = item.SubTotal;
                    facturaItem.DescuentoPorcentaje = item.DescuentoPorcentaje;
                    facturaItem.DescuentoMonto = item.DescuentoMonto;
                    facturaItem.TotalImpuestos = item.TotalImpuestos;

                    // Dividing by the quantity and multiplying back returns the note's exoneration
                    // amount up to decimal rounding. For example, 30 with quantity 3 gives 10 × 3
                    // = 30. A null amount counts as 0.
                    facturaItem.ExoneracionMonto = (item.ExoneracionMonto ?? 0) / item.Cantidad * item.Cantidad;
                    facturaItem.Cantidad = item.Cantidad;
                    facturaItem.ImpuestoPorcentaje = item.ImpuestoPorcentaje;

                    // The CABYS code is trimmed and passed to LlenarCodigoCabys. A null code is
                    // treated as an empty string.
                    facturaItem.Cabys = LlenarCodigoCabys((item.Cabys ?? "").Trim());

                    factura.ListadoFacturaItem.Add(facturaItem);
                }
            }
            else if (notaCliente.InformacionReferenciaTipoDocumento == "01")
            {
                // Here the whole original invoice is credited: all of its lines replace the list,
                // and nothing from the note's own items is used.
                facturaItems = facturaItemLogicaNegocio.ConsultarConDetalle(new BelbeFen.PuntoVenta.Entidades.FacturaItem
                {
                    IdFactura = factura.IdFactura
                });
                factura.ListadoFacturaItem = facturaItems;
            }


            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            // A comprobante without an emitter id uses emitter 1.
            BelbeFen.PuntoVenta.Entidades.EmisorFacturaElectronica emisor = emisorFacturaElectronicaLogicaNegocio.Obtener(new BelbeFen.PuntoVenta.Entidades.EmisorFacturaElectronica()
            {
                IdEmisorFacturaElectronica = comprobanteElectronico.IdEmisorCE == null ? 1 : comprobanteElectronico.IdEmisorCE
            });

            ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
            List<BelbeFen.PuntoVenta.Entidades.Parametro> parametros = parametroLogicaNegocio.ObtenerTodos();

            List<BelbeFen.PuntoVenta.Entidades.FacturaMedioPago> facturaMedioPagos = new List<BelbeFen.PuntoVenta.Entidades.FacturaMedioPago>();


            //INFORMACION EMISOR
            notaCredito.Clave = comprobanteElectronico.Clave;
            notaCredito.NumeroConsecutivo = comprobanteElectronico.NumeroConsecutivo;
            notaCredito.FechaEmision = (DateTime)comprobanteElectronico.Fecha;

            notaCredito.Emisor = new FacturaElectronicaV_4_4.EmisorTypeNC();
            notaCredito.Emisor.Nombre = emisor.NombreComercial;

            notaCredito.Emisor.Identificacion = new FacturaElectronicaV_4_4.IdentificacionTypeNC();
            notaCredito.Emisor.Identificacion.Numero = emisor.Identificacion;
            // The identification type is built by prefixing "Item" to the stored code, so a code
            // of "01" parses as Item01. A code with no matching enum member makes Enum.Parse
            // throw.
            notaCredito.Emisor.Identificacion.Tipo = (FacturaElectronicaV_4_4.IdentificacionTypeTipoNC)Enum.Parse(typeof(FacturaElectronicaV_4_3.IdentificacionTypeTipo), "Item" + emisor.TipoIdentificacion);

            notaCredito.Emisor.NombreComercial = emisor.NombreComercial;

            notaCredito.Emisor.Ubicacion = new FacturaElectronicaV_4_4.UbicacionTypeNC();

            notaCredito.Emisor.Ubicacion.Provincia = emisor.IdProvincia.ToString();
            // Canton and district are padded to two digits, for example 3 becomes "03". Province
            // is written without padding. Both Value calls require the ids to be set.
            notaCredito.Emisor.Ubicacion.Canton = emisor.IdCanton.Value.ToString("00");
            notaCredito.Emisor.Ubicacion.Distrito = emisor.IdDistrito.Value.ToString("00");
            // The barrio is a fixed text, and the country code at the next step is fixed at 506,
            // whatever the emitter record holds.
            notaCredito.Emisor.Ubicacion.Barrio = "Barrio No indicado";
            notaCredito.Emisor.Ubicacion.OtrasSenas = emisor.OtrasSennas;

            notaCredito.Emisor.Telefono = new FacturaElectronicaV_4_4.TelefonoTypeNC();
            notaCredito.Emisor.Telefono.CodigoPais = "506";
            notaCredito.Emisor.Telefono.NumTelefono = emisor.Telefono.ToString() ?? "";

            notaCredito.Emisor.CorreoElectronico = emisor.CorreoElectronico.Split(';');

            notaCredito.CodigoActividadEmisor = emisor.CodigoActividad;

            notaCredito.ProveedorSistemas = Utilidades.ObtenerIdentificacionProveedorSistemas();


            //Codigo actividad
            if (!string.IsNullOrEmpty(factura.CodigoActividad))
            {
                notaCredito.CodigoActividadEmisor = factura.CodigoActividad;
            }
            //Codigo actividad cliente
            if (!string.IsNullOrEmpty(factura.ActividadCliente))
            {
                notaCredito.CodigoActividadReceptor = factura.ActividadCliente;
            }





            //INFORMACION SOBRE LOS MEDIOS DE PAGO Y CONDICIONES
            notaCredito.CondicionVenta = (FacturaElectronicaV_4_4.NotaCreditoElectronicaCondicionVenta)Enum.Parse(typeof(FacturaElectronicaV_4_4.NotaCreditoElectronicaCondicionVenta), "Item" + notaCliente.ModoPago);

            // Payment mode "02" gets a fixed credit term of 30.
            if (factura.ModoPago == "02")
            {
                notaCredito.PlazoCredito = "30";
            }



            //INFORMACION SOBRE EL TOTALES Y MEDIOS QUE SE REALIZO EL PAGO
            notaCredito.ResumenFactura = new FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFactura();

            // Only payment mode "01" produces a payment method block. The first payment record
            // stored for the invoice decides the type, and First throws when the invoice has none.
            if (factura.ModoPago == "01")
            {

                FacturaMedioPagoLogicaNegocio facturaMedioPagoLogicaNegocio = new FacturaMedioPagoLogicaNegocio();
                BelbeFen.PuntoVenta.Entidades.FacturaMedioPago medioPago = facturaMedioPagoLogicaNegocio.Consultar(new BelbeFen.PuntoVenta.Entidades.FacturaMedioPago
                {
                    IdFactura = factura.IdFactura,
                }).ToList().First();


                List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPago> mediosDePago = new List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPago>();
                FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPago itemMedioPago = new FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPago();

                // Codes 04, 07, 03 and 02 map to their own enum members. Any other code, including
                // null, is reported as 01.
                if (medioPago.IdMedioPago == "04")
                {
                    itemMedioPago.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item04;
                }
                else if (medioPago.IdMedioPago == "07")
                {
                    itemMedioPago.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item07;
                }
                else if (medioPago.IdMedioPago == "03")
                {
                    itemMedioPago.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item03;
                }
                else if (medioPago.IdMedioPago == "02")
                {
                    itemMedioPago.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item02;
                }
                else
                {
                    itemMedioPago.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item01;
                }

                // The payment amount is replaced by the note's total, so the single payment entry
                // covers the credited amount and not the original payment.
                medioPago.Monto = notaCliente.Total;


                // XmlSerializer writes an optional value element only when its matching Specified
                // flag is true. Without these flags the payment type and total would be left out
                // of the XML.
                itemMedioPago.TipoMedioPagoSpecified = true;
                itemMedioPago.TotalMedioPagoSpecified = true;
                itemMedioPago.TotalMedioPago = System.Math.Round((decimal)medioPago.Monto, 5);

                mediosDePago.Add(itemMedioPago);


                notaCredito.ResumenFactura.MedioPago = mediosDePago.ToArray();
            }


            //CALCULO DE LOS MONTOS
            facturaLogicaNegocio.CarcularMontosFacturaEnviarHacienda(factura);


            foreach (BelbeFen.PuntoVenta.Entidades.FacturaItem item in factura.ListadoFacturaItem)
            {
                // A missing tax percentage counts as 0, so such lines get tariff code "01".
                decimal impuesto = item.ImpuestoPorcentaje ?? 0;
                if (string.IsNullOrEmpty(item.TarifaImpuesto))
                {
                    //switch para extraer el tipo de impuesto de la linea respectiva -  en base la estructura 1.0
                    string codigoImpuesto = "";
                    // The switch compares the decimal percentage exactly. For example, 13 maps to
                    // "08". A percentage not in the list, such as 0.5 or 10, falls to the default
                    // "01".
                    switch (impuesto)//Tarifa procentual
                    {
                        case 0:
                            codigoImpuesto = "01";//0%
                            break;
                        case 1:
                            codigoImpuesto = "02";//reducida 1%
                            break;
                        case 2:
                            codigoImpuesto = "03";//reducida 2%
                            break;
                        case 4:
                            codigoImpuesto = "04";//reducida 4%
                            break;
                        case 13:
                            codigoImpuesto = "08";//general 13%
                            break;
                        case 8:
                            codigoImpuesto = "07";//8%
                            break;
                        default:
                            codigoImpuesto = "01";//0%
                            break;
                    }

                    // The derived tariff is stored on the line, because the category filters and
                    // the detail builder read TarifaImpuesto later.
                    item.TarifaImpuesto = codigoImpuesto;
                }

                if (string.IsNullOrEmpty(item.CodigoImpuesto))
                {
                    item.CodigoImpuesto = "01";//0%
                }

                // Tipo Articulo del Item
                item.TipoArticulo = Comun.Utilidades.ObtenerTipoArticulo(item.Cabys);
                item.Item.TipoArticulo = item.TipoArticulo;
            }


            //Gravadados
            List<BelbeFen.PuntoVenta.Entidades.FacturaItem> listaServicios = factura.ListadoFacturaItem.Where(x => x.TipoArticulo == "03").ToList();


            //Calculamos el total base imponibles, o mayor a 0
            decimal totalGravadosServicios = listaServicios.Where(x => x.ImpuestoPorcentaje != 0 || (x.ExoneracionPorcentaje > 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09")))
                                                    .Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Value;

            // Exempt lines need zero tax, zero exoneration and tariff "05" or "10". Their whole
            // subtotal before discount counts.
            decimal totalExentosServicios = listaServicios.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10"))
                .Sum(y => y.SubTotalSinDescuento());

            // The exonerated part is the rest of the same line: 1000 × 5/13 ≈ 384.61538, so
            // taxable plus exonerated gives back 1000. A line with exoneration but 0% tax counts
            // in full.
            decimal totalExoneradoServicios = listaServicios.Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Value;


            List<BelbeFen.PuntoVenta.Entidades.FacturaItem> listaMercancias = factura.ListadoFacturaItem.Where(x => x.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).ToList();

            decimal totalGravadosBienes = listaMercancias.Where(x => x.ImpuestoPorcentaje != 0 || (x.ExoneracionPorcentaje > 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09"))).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Value;

            decimal totalExentosBienes = listaMercancias.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10")).Sum(y => y.SubTotalSinDescuento());

            decimal totalExoneradoBienes = listaMercancias.Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Value;

            // Non-subject lines need zero tax, zero exoneration and tariff "01" or "11". This
            // includes lines whose tax percentage was missing and defaulted to "01" above.
            decimal totalServiciosNoSujetos = listaServicios.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Sum(y => y.SubTotalSinDescuento());

            decimal totalMercNOSujeta = listaMercancias.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Sum(y => y.SubTotalSinDescuento());


            //Redondear
            totalGravadosServicios = System.Math.Round(totalGravadosServicios, 5);
            totalExentosServicios = System.Math.Round(totalExentosServicios, 5);
            totalGravadosBienes = System.Math.Round(totalGravadosBienes, 5);
            totalExentosBienes = System.Math.Round(totalExentosBienes, 5);
            totalExoneradoServicios = System.Math.Round(totalExoneradoServicios, 5);
            totalExoneradoBienes = System.Math.Round(totalExoneradoBienes, 5);
            totalServiciosNoSujetos = System.Math.Round(totalServiciosNoSujetos, 5);
            totalMercNOSujeta = System.Math.Round(totalMercNOSujeta, 5);

            //Total Venta
            decimal totalVenta = System.Math.Round(totalGravadosServicios + totalExentosServicios + totalExentosBienes + totalExoneradoServicios + totalGravadosBienes + totalServiciosNoSujetos + totalExoneradoBienes + totalMercNOSujeta, 5);

            decimal totalDescuentos = factura.ListadoFacturaItem.Sum(y => y.DescuentoMonto) ?? 0;
            totalDescuentos = System.Math.Round(totalDescuentos, 5);

            //Total Venta Neta
            decimal totalVentaNeta = System.Math.Round(totalVenta - totalDescuentos, 5);

            // Detail lines are built from the same line list. Tax totals are taken from these
            // built lines, not from the line entities, so the summary matches the detail element.
            notaCredito.DetalleServicio = HaciendaCRI_CrearXML_DetalleNotaCreditoV4_4(factura.ListadoFacturaItem).ToArray();
            decimal totalImpuestos = 0;
            decimal totalAsumidoFabrica = 0;

            foreach (FacturaElectronicaV_4_4.NotaCreditoElectronicaLineaDetalle detalle in notaCredito.DetalleServicio)
            {
                totalImpuestos += detalle.ImpuestoNeto;
                totalAsumidoFabrica += detalle.ImpuestoAsumidoEmisorFabrica;
            }

            //Total Comprobante
            decimal totalComprobante = System.Math.Round(totalVentaNeta + totalImpuestos, 5);


            //Moneda
            if (!string.IsNullOrEmpty(factura.Moneda) && factura.Moneda == "02") //DOLAR
            {
                notaCredito.ResumenFactura.CodigoTipoMoneda = new FacturaElectronicaV_4_4.CodigoMonedaTypeNC();
                notaCredito.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaNC), "USD");
                notaCredito.ResumenFactura.CodigoTipoMoneda.TipoCambio = (decimal)factura.TipoCambioCompra;
            }
            else //COLON
            {
                notaCredito.ResumenFactura.CodigoTipoMoneda = new FacturaElectronicaV_4_4.CodigoMonedaTypeNC();
                notaCredito.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaNC), "CRC");
                notaCredito.ResumenFactura.CodigoTipoMoneda.TipoCambio = 1;
            }



            // Gravado, exento, tax and factory-assumed tax totals are always emitted, even at
            // zero. Exonerated, discount and non-subject totals are emitted only when nonzero,
            // through their Specified flags.
            notaCredito.ResumenFactura.TotalServGravados = totalGravadosServicios;
            notaCredito.ResumenFactura.TotalServGravadosSpecified = true;
            notaCredito.ResumenFactura.TotalServExentos = totalExentosServicios;
            notaCredito.ResumenFactura.TotalServExentosSpecified = true;
            notaCredito.ResumenFactura.TotalServExonerado = totalExoneradoServicios;
            notaCredito.ResumenFactura.TotalServExoneradoSpecified = totalExoneradoServicios != 0;
            notaCredito.ResumenFactura.TotalMercanciasGravadas = totalGravadosBienes;
            notaCredito.ResumenFactura.TotalMercanciasGravadasSpecified = true;
            notaCredito.ResumenFactura.TotalMercanciasExentas = totalExentosBienes;
            notaCredito.ResumenFactura.TotalMercanciasExentasSpecified = true;
            notaCredito.ResumenFactura.TotalMercExonerada = totalExoneradoBienes;
            notaCredito.ResumenFactura.TotalMercExoneradaSpecified = (totalExoneradoBienes == 0 ? false : true);
            notaCredito.ResumenFactura.TotalGravado = totalGravadosServicios + totalGravadosBienes;
            notaCredito.ResumenFactura.TotalGravadoSpecified = true;
            notaCredito.ResumenFactura.TotalExento = totalExentosServicios + totalExentosBienes;
            notaCredito.ResumenFactura.TotalExentoSpecified = true;
            notaCredito.ResumenFactura.TotalExonerado = (totalExoneradoServicios + totalExoneradoBienes);
            notaCredito.ResumenFactura.TotalExoneradoSpecified = (totalExoneradoServicios + totalExoneradoBienes == 0 ? false : true);
            notaCredito.ResumenFactura.TotalVenta = totalVenta;
            notaCredito.ResumenFactura.TotalDescuentos = totalDescuentos;
            notaCredito.ResumenFactura.TotalDescuentosSpecified = (totalDescuentos == 0 ? false : true);
            notaCredito.ResumenFactura.TotalVentaNeta = totalVentaNeta;
            notaCredito.ResumenFactura.TotalImpuesto = totalImpuestos;
            notaCredito.ResumenFactura.TotalImpuestoSpecified = true;
            notaCredito.ResumenFactura.TotalImpAsumEmisorFabrica = totalAsumidoFabrica;
            notaCredito.ResumenFactura.TotalImpAsumEmisorFabricaSpecified = true;
            notaCredito.ResumenFactura.TotalServNoSujeto = totalServiciosNoSujetos;
            notaCredito.ResumenFactura.TotalServNoSujetoSpecified = (totalServiciosNoSujetos == 0 ? false : true);
            notaCredito.ResumenFactura.TotalMercNoSujeta = totalMercNOSujeta;
            notaCredito.ResumenFactura.TotalMercNoSujetaSpecified = (totalMercNOSujeta == 0 ? false : true);
            notaCredito.ResumenFactura.TotalNoSujeto = totalServiciosNoSujetos + totalMercNOSujeta;
            notaCredito.ResumenFactura.TotalNoSujetoSpecified = (totalServiciosNoSujetos + totalMercNOSujeta) == 0 ? false : true;
            notaCredito.ResumenFactura.TotalIVADevuelto = 0;
            notaCredito.ResumenFactura.TotalIVADevueltoSpecified = false;
            notaCredito.ResumenFactura.TotalOtrosCargos = 0;
            notaCredito.ResumenFactura.TotalOtrosCargosSpecified = false;
            // Other charges and returned VAT are both 0 at this point, so the total equals
            // totalComprobante until the returned-VAT adjustment below.
            notaCredito.ResumenFactura.TotalComprobante = totalComprobante + notaCredito.ResumenFactura.TotalOtrosCargos - notaCredito.ResumenFactura.TotalIVADevuelto;

            if (facturaMedioPagos.Exists(x => x.IdMedioPago == "02") && factura.ListadoFacturaItem.Exists(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud == true)))
            {
                if (facturaMedioPagos.Count == 1)
                {
                    notaCredito.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud == true)).Sum(y => y.TotalImpuestos.Value);
                }
                else
                {
                    //calculo de proporcional
                    decimal montoMixto = facturaMedioPagos.Where(x => x.IdMedioPago == "02").Sum(y => y.Monto.Value);

                    decimal porProporcional = montoMixto / factura.Total.Value;

                    notaCredito.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud == true)).Sum(y => y.TotalImpuestos.Value) * porProporcional;
                }
            }
            // The returned-VAT amount is emitted only when nonzero, and it is subtracted from the
            // document total that was set above.
            notaCredito.ResumenFactura.TotalIVADevueltoSpecified = notaCredito.ResumenFactura.TotalIVADevuelto != 0;
            notaCredito.ResumenFactura.TotalComprobante -= notaCredito.ResumenFactura.TotalIVADevuelto;



            //Desglose impuesto
            List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto> TotalDesgloseImpuesto = new List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto>();

            // Every tax entry on every detail line adds one breakdown row carrying its tax minus
            // its exoneration amount. Lines with no tax array add nothing.
            foreach (FacturaElectronicaV_4_4.NotaCreditoElectronicaLineaDetalle item in notaCredito.DetalleServicio)
            {

                if (item.Impuesto != null)
                {

                    decimal montoExoneracion = 0;
                    foreach (FacturaElectronicaV_4_4.ImpuestoTypeNC item2 in item.Impuesto)
                    {
                        montoExoneracion = item2.Exoneracion != null ? item2.Exoneracion.MontoExoneracion : 0;

                        FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto resumenImpuesto = new FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto();
                        resumenImpuesto.Codigo = item2.Codigo;
                        resumenImpuesto.CodigoTarifaIVA = item2.CodigoTarifaIVA;
                        resumenImpuesto.TotalMontoImpuesto = item2.Monto - montoExoneracion;
                        TotalDesgloseImpuesto.Add(resumenImpuesto);
                    }
                }
            }


            // Rows are grouped by tax code and VAT tariff and then summed. For example, two
            // "01"/"08" rows of 130 and 65 give one row of 195. A group whose sum is negative is
            // written as 0.
            var impuestosAgrupados = TotalDesgloseImpuesto.GroupBy(x => new { x.Codigo, x.CodigoTarifaIVA }).Select(y => new Comun.TotalDesgloseImpuestoNC() { Codigo = y.Key.Codigo, CodigoTarifaIVA = y.Key.CodigoTarifaIVA, lista = y.ToList() });

            List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto> totalDesglose2 = new List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto>();

            foreach (var item in impuestosAgrupados)
            {
                FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto resumenImpuesto = new FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto();
                resumenImpuesto.Codigo = item.Codigo;
                resumenImpuesto.CodigoTarifaIVA = item.CodigoTarifaIVA;
                resumenImpuesto.CodigoTarifaIVASpecified = true;
                resumenImpuesto.TotalMontoImpuesto = item.lista.Sum(y => y.TotalMontoImpuesto) < 0 ? 0 : item.lista.Sum(y => y.TotalMontoImpuesto);
                totalDesglose2.Add(resumenImpuesto);
            }

            notaCredito.ResumenFactura.TotalDesgloseImpuesto = totalDesglose2.ToArray();




            //INFORMACION SOBRE EL RECEPTOR
            notaCredito.Otros = new FacturaElectronicaV_4_4.NotaCreditoElectronicaOtros();

            ClienteLogicaNegocio clienteLogicaNegocio = new ClienteLogicaNegocio();
            BelbeFen.PuntoVenta.Entidades.Cliente clienteReceptor = null;
            // The receptor is the note's customer when set. Otherwise it is the invoice's
            // customer, and when neither lookup returns a customer the note has no receptor
            // element.
            if (notaCliente.IdCliente != null)
            {
                clienteReceptor = clienteLogicaNegocio.Obtener(new BelbeFen.PuntoVenta.Entidades.Cliente()
                {
                    IdCliente = notaCliente.IdCliente,
                });
            }
            else
            {
                clienteReceptor = clienteLogicaNegocio.Obtener(new BelbeFen.PuntoVenta.Entidades.Cliente()
                {
                    IdCliente = factura.IdCliente,
                }); ;
            }


            if (clienteReceptor != null)
            {
                notaCredito.Receptor = new FacturaElectronicaV_4_4.ReceptorTypeNC();
                notaCredito.Receptor.Nombre = clienteReceptor.Nombre;

                // Identification type "05" is not written as an identification. The number goes
                // into OtrasSenasExtranjero instead.
                if (clienteReceptor.TipoIdentificacion != "05")
                {
                    notaCredito.Receptor.Identificacion = new FacturaElectronicaV_4_4.IdentificacionTypeNC();
                    notaCredito.Receptor.Identificacion.Numero = clienteReceptor.Identificacion;
                    notaCredito.Receptor.Identificacion.Tipo = (FacturaElectronicaV_4_4.IdentificacionTypeTipoNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.IdentificacionTypeTipoNC), "Item" + clienteReceptor.TipoIdentificacion);
                }
                else
                {
                    notaCredito.Receptor.OtrasSenasExtranjero = clienteReceptor.Identificacion;
                }

                notaCredito.Receptor.NombreComercial = clienteReceptor.Nombre;
                notaCredito.Receptor.CorreoElectronico = clienteReceptor.CorreoElectronico;


                // When the invoice names a customer branch, the branch's name replaces the trade
                // name. Its e-mail replaces the customer's only when it is not empty.
                if (factura != null && factura.IdClienteSucursal != null)
                {
                    var clienteSucursalLogica = new LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios();
                    var sucursal = clienteSucursalLogica.Obtener(null, null, factura.IdClienteSucursal).FirstOrDefault();
                    if (sucursal != null)
                    {
                        notaCredito.Receptor.NombreComercial = sucursal.Nombre;
                        notaCredito.Receptor.CorreoElectronico = !string.IsNullOrEmpty(sucursal.CorreoElectronico) ? sucursal.CorreoElectronico : clienteReceptor.CorreoElectronico;
                    }
                }
            }


            //Informacion de referencia
            if (notaCliente.IdFactura != null)
            {
                string informeReferenciaDoc = "";
                string observaciones = "";
                // The expression builds the string "01". An invoice of that type is referenced as
                // document "01", and any other type as "04".
                if (factura.TipoComprobanteElectronico == "0" + 1.ToString())
                {
                    informeReferenciaDoc = "01";
                    observaciones = notaCliente.Observaciones;
                }
                else
                {
                    informeReferenciaDoc = "04";
                    observaciones = notaCliente.Observaciones;
                }


                // An empty reference type defaults to "01" on the in-memory note. The reference
                // code enum is parsed from this type value, so "01" becomes Item01.
                notaCliente.InformacionReferenciaTipoDocumento = string.IsNullOrEmpty(notaCliente.InformacionReferenciaTipoDocumento) ? "01" : notaCliente.InformacionReferenciaTipoDocumento;
                notaCredito.InformacionReferencia = new FacturaElectronicaV_4_4.NotaCreditoElectronicaInformacionReferencia[]{
                    new FacturaElectronicaV_4_4.NotaCreditoElectronicaInformacionReferencia()
                    {
                        TipoDocIR = (FacturaElectronicaV_4_4.TipoDocReferenciaTypeNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.TipoDocReferenciaTypeNC), "Item" + informeReferenciaDoc),
                        Numero = factura.Clave,
                        FechaEmisionIR = factura.FechaRegistro.Value,
                        Codigo = (FacturaElectronicaV_4_4.CodigoReferenciaTypeNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoReferenciaTypeNC),"Item"+notaCliente.InformacionReferenciaTipoDocumento),
                        CodigoSpecified=true,
                        Razon=string.IsNullOrEmpty(observaciones) ? "Devolución." : observaciones,
                    }
                };
            }

            // The returned object is fully populated, but nothing has been saved or sent.
            // Serializing and submitting it is up to the caller.
            return notaCredito;
        }
    }
}
