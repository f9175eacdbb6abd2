/*
 * Builds a version 4.4 TiqueteElectronico object from a stored electronic receipt by loading its
 * invoice, invoice items, issuer, payments and client, then filling issuer data, payment means,
 * per-category sale totals, a tax breakdown and, when allowed, the receiver. Item tax codes and
 * article types are filled in on the items first, because the category sums read them and the same
 * list then goes to CrearDetalleTiqueteElectronicoV4_4. The summary tax totals and the tax
 * breakdown are read back from the built detail lines. Payment rows are changed in place when the
 * change (Vuelto) is taken off, and those changed amounts feed the later proration of returned
 * IVA. The caller's cedulaExiste flag decides whether a receiver is written.
 */
using Comun;
using FacturaElectronicaV_4_4;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{

    public partial class ComprobanteElectronicoLogicaNegocio
    {
        #region TiqueteElectrónico Versión 4.4

        /// <summary>
        /// Fills and returns the object in one pass; nothing is serialized or sent here. The
        /// invoice is located through comprobanteElectronico.IdEmitio, which must convert to an
        /// int.
        /// </summary>
        private FacturaElectronicaV_4_4.TiqueteElectronico HaciendaCRI_CrearXML_TiqueteElectronicoV4_4(
    ComprobanteElectronico comprobanteElectronico, bool cedulaExiste)
        {
            FacturaLogicaNegocio olnFactura = new FacturaLogicaNegocio();
            // The invoice's item list is replaced just below with the result of
            // ConsultarConDetalle, so every later step works on that list.
            BelbeFen.PuntoVenta.Entidades.Factura factura = olnFactura.ObtenerFacturaConDetalle(new Entidades.Factura()
            {
                IdFactura = Convert.ToInt32(comprobanteElectronico.IdEmitio)
            });

            FacturaItemLogicaNegocio olnFacturaItem = new FacturaItemLogicaNegocio();
            List<BelbeFen.PuntoVenta.Entidades.FacturaItem> eListadoFacturaItem = new List<Entidades.FacturaItem>();
            eListadoFacturaItem = olnFacturaItem.ConsultarConDetalle(new Entidades.FacturaItem()
            {
                IdFactura = factura.IdFactura
            });
            factura.ListadoFacturaItem = eListadoFacturaItem;

            EmisorFacturaElectronicaLogicaNegocio olnEmisorFacturaElectronica = new EmisorFacturaElectronicaLogicaNegocio();
            BelbeFen.PuntoVenta.Entidades.EmisorFacturaElectronica eEmisorFacturaElectronica = new BelbeFen.PuntoVenta.Entidades.EmisorFacturaElectronica()
            {
                IdEmisorFacturaElectronica = comprobanteElectronico.IdEmisorCE == null ? 1 : (comprobanteElectronico.IdEmisorCE)
            };
            BelbeFen.PuntoVenta.Entidades.EmisorFacturaElectronica emisor = olnEmisorFacturaElectronica.Obtener(eEmisorFacturaElectronica);
            // Medios de pago facturados
            List<BelbeFen.PuntoVenta.Entidades.FacturaMedioPago> eFacturaMedioPago = new List<FacturaMedioPago>();

            // Creando la factura
            FacturaElectronicaV_4_4.TiqueteElectronico ctTiqueteElectronico = new FacturaElectronicaV_4_4.TiqueteElectronico();
            ctTiqueteElectronico.Clave = comprobanteElectronico.Clave;
            // ProveedorSistemas gets the issuer's own identification number.
            ctTiqueteElectronico.ProveedorSistemas = emisor.Identificacion;
            ctTiqueteElectronico.NumeroConsecutivo = comprobanteElectronico.NumeroConsecutivo;
            // Fecha must have a value; Value on an empty nullable throws
            // InvalidOperationException.
            ctTiqueteElectronico.FechaEmision = comprobanteElectronico.Fecha.Value;

            // Creando el Emisor
            ctTiqueteElectronico.Emisor = new EmisorType();
            ctTiqueteElectronico.Emisor.Nombre = emisor.NombreComercial;
            ctTiqueteElectronico.Emisor.Identificacion = new IdentificacionType();
            ctTiqueteElectronico.Emisor.Identificacion.Numero = emisor.Identificacion;
            // The enum member name is built by prefixing "Item" to the stored code, so code "01"
            // parses as Item01; a code with no matching member makes Enum.Parse throw
            // ArgumentException.
            ctTiqueteElectronico.Emisor.Identificacion.Tipo = (IdentificacionTypeTipo)Enum.Parse(typeof(IdentificacionTypeTipo), "Item" + emisor.TipoIdentificacion);
            ctTiqueteElectronico.Emisor.NombreComercial = emisor.NombreComercial;

            ctTiqueteElectronico.Emisor.Ubicacion = new UbicacionType();
            ctTiqueteElectronico.Emisor.Ubicacion.Provincia = emisor.IdProvincia.ToString();
            // Canton and district must have values and are zero-padded to two digits, so 1 becomes
            // "01"; the province is written unpadded.
            ctTiqueteElectronico.Emisor.Ubicacion.Canton = emisor.IdCanton.Value.ToString("00");
            ctTiqueteElectronico.Emisor.Ubicacion.Distrito = emisor.IdDistrito.Value.ToString("00");
            ctTiqueteElectronico.Emisor.Ubicacion.Barrio = "Sin especificar";
            ctTiqueteElectronico.Emisor.Ubicacion.OtrasSenas = emisor.OtrasSennas;

            ctTiqueteElectronico.Emisor.Telefono = new TelefonoType();
            ctTiqueteElectronico.Emisor.Telefono.CodigoPais = "506";
            ctTiqueteElectronico.Emisor.Telefono.NumTelefono = emisor.Telefono.ToString() ?? "";

            // The stored e-mail field may hold several addresses separated by ';', and each one
            // becomes an array element.
            ctTiqueteElectronico.Emisor.CorreoElectronico = emisor.CorreoElectronico.Split(';');
            ctTiqueteElectronico.CodigoActividadEmisor = emisor.CodigoActividad;
            // An activity code stored on the invoice overrides the issuer's default code.
            if (!string.IsNullOrEmpty(factura.CodigoActividad))
            {
                ctTiqueteElectronico.CodigoActividadEmisor = factura.CodigoActividad;
            }
            // ModoPago is parsed the same way as the identification type, with the "Item" prefix.
            ctTiqueteElectronico.CondicionVenta = (TiqueteElectronicoCondicionVenta)Enum.Parse(typeof(TiqueteElectronicoCondicionVenta), "Item" + factura.ModoPago);
            if (factura.ModoPago == "02")
            {
                // Only ModoPago "02" gets a PlazoCredito, fixed at "30"; other modes leave it
                // unset.
                ctTiqueteElectronico.PlazoCredito = "30";
            }

            // Medios de pago
            ctTiqueteElectronico.ResumenFactura = new TiqueteElectronicoResumenFactura();
            // Payments are loaded only for ModoPago "01". For any other mode eFacturaMedioPago
            // stays empty and MedioPago stays null, so the returned-IVA block further down never
            // runs.
            if (factura.ModoPago == "01")
            {
                FacturaMedioPagoLogicaNegocio olnFacturaMedioPago = new FacturaMedioPagoLogicaNegocio();
                // Actualizando los medios de pagos con la información de esta fctura
                eFacturaMedioPago = olnFacturaMedioPago.Consultar(new FacturaMedioPago { IdFactura = factura.IdFactura }).ToList();
                var listadoMedioPago = new List<TiqueteElectronicoResumenFacturaMedioPago>();
                bool esIamediato = true;
                // A null Vuelto is set to 0 here, so the subtraction below works on a number.
                factura.Vuelto = factura.Vuelto ?? 0;
                foreach (var medioPago in eFacturaMedioPago)
                {
                    // Rows with a null or zero amount are left out of the XML, but they stay in
                    // eFacturaMedioPago and still count in the payment count checked later.
                    if ((medioPago.Monto ?? 0) > 0)
                    {
                        var itemMedioPago = new TiqueteElectronicoResumenFacturaMedioPago();
                        // Codes 04, 07, 03 and 02 map to their own members; any other code,
                        // including "01", becomes Item01.
                        if (medioPago.IdMedioPago == "04")
                            itemMedioPago.TipoMedioPago = (TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago), "Item04");
                        else if (medioPago.IdMedioPago == "07")
                            itemMedioPago.TipoMedioPago = (TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago), "Item07");
                        else if (medioPago.IdMedioPago == "03")
                            itemMedioPago.TipoMedioPago = (TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago), "Item03"); // Cheque
                        else if (medioPago.IdMedioPago == "02")
                            itemMedioPago.TipoMedioPago = (TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago), "Item02"); // Tarjeta
                        else
                            itemMedioPago.TipoMedioPago = (TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago), "Item01"); // Efectivo

                        // Restar el monto del vuelto sólo una vez
                        if (esIamediato && ((medioPago.Monto ?? 0) - (factura.Vuelto ?? 0) > 0))
                        {
                            // The change comes off the first row whose amount is larger than it.
                            // With Vuelto 2000 and rows of 1500 and 10000, the 1500 row is kept as
                            // is and the 10000 row becomes 8000. The row object itself is changed,
                            // and the later proration of returned IVA reads these reduced amounts.
                            medioPago.Monto = (medioPago.Monto ?? 0) - (factura.Vuelto ?? 0);
                            esIamediato = false;
                        }
                        itemMedioPago.TipoMedioPagoSpecified = itemMedioPago.TotalMedioPagoSpecified = true;
                        // Value is safe because the row passed the greater-than-zero check; the
                        // amount is rounded to five decimals.
                        itemMedioPago.TotalMedioPago = Math.Round(medioPago.Monto.Value, 5);
                        listadoMedioPago.Add(itemMedioPago);
                    }
                }
                ctTiqueteElectronico.ResumenFactura.MedioPago = listadoMedioPago.ToArray();
            }

            // Carcula los montos totales de la factura
            olnFactura.CarcularMontosFacturaEnviarHacienda(factura);

            foreach (var facturaItem in factura.ListadoFacturaItem)
            {
                // A null tax percentage counts as 0 for the tariff code choice.
                var impuestoPorcentaje = (facturaItem.ImpuestoPorcentaje) ?? 0;

                // A tariff code already stored on an item is kept; only empty ones are derived
                // from the percentage.
                if (string.IsNullOrEmpty(facturaItem.TarifaImpuesto))
                {
                    string codigoTarifaImpuestoIVA = "";
                    if (impuestoPorcentaje == 0)
                    {
                        codigoTarifaImpuestoIVA = "01";
                    }
                    else if (impuestoPorcentaje == 1)
                    {
                        codigoTarifaImpuestoIVA = "02";
                    }
                    else if (impuestoPorcentaje == 2)
                    {
                        codigoTarifaImpuestoIVA = "03";
                    }
                    else if (impuestoPorcentaje == 4)
                    {
                        codigoTarifaImpuestoIVA = "04";
                    }
                    else if (impuestoPorcentaje == 8)
                    {
                        codigoTarifaImpuestoIVA = "07";
                    }
                    else if (impuestoPorcentaje == 13)
                    {
                        codigoTarifaImpuestoIVA = "08";
                    }
                    else
                    {
                        // Any percentage not in the list falls to "01"; for example, 13 gives "08"
                        // but 5 gives "01", the same as 0.
                        codigoTarifaImpuestoIVA = "01";
                    }

                    facturaItem.TarifaImpuesto = codigoTarifaImpuestoIVA;
                }
                if (string.IsNullOrEmpty(facturaItem.CodigoImpuesto))
                {
                    // An empty tax code defaults to "01".
                    facturaItem.CodigoImpuesto = "01";
                }
                // The type is derived from the item's Cabys code and copied onto Item as well,
                // because the product filter and the returned-IVA check read Item.TipoArticulo,
                // while the service filter reads the line's own TipoArticulo.
                facturaItem.TipoArticulo = Utilidades.ObtenerTipoArticulo(facturaItem.Cabys);
                facturaItem.Item.TipoArticulo = facturaItem.TipoArticulo;
            }
            // Lines typed "03" are summed as services; lines typed "01" or with an empty Item type
            // are summed as goods. A line of any other type lands in neither list and in none of
            // the totals.
            var listaServicios = factura.ListadoFacturaItem.Where(x => x.TipoArticulo == "03").ToList();

            // A taxed service is split between taxed and exonerated sales in proportion to its
            // exoneration. With a subtotal of 100, tax 13 and exoneration 6.5, the taxed part is
            // 100 × (13 − 6.5) / 13 = 50, and the exonerated sum two lines down takes the other
            // 50, so the parts add back to 100.
            var VentaGravada = (listaServicios.Where(x => x.ImpuestoPorcentaje != 0 || ((x.ExoneracionPorcentaje ?? 0) > 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09"))).Select(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje))).Sum();
            // Exempt sales are lines with zero tax and zero exoneration whose tariff is "05" or
            // "10".
            decimal? VentaExenta = (listaServicios.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10")).Select(y => y.SubTotalSinDescuento())).Sum();
            // When the tax percentage is 0, an exonerated line counts entirely as exonerated.
            var VentaExonerada = (listaServicios.Where(x => (x.ExoneracionPorcentaje ?? 0) > 0).Select(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje))).Sum();
            // Non-subject sales use the same zero-tax, zero-exoneration test but with tariff "01"
            // or "11"; a zero-tax line with any other tariff is counted in none of the four sums.
            decimal? VentaNoSujeta = (listaServicios.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Select(y => y.SubTotalSinDescuento())).Sum();

            var listaProductos = factura.ListadoFacturaItem.Where(x => x.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).ToList();

            // Goods are split into taxed, exempt, exonerated and non-subject sums with exactly the
            // same tests and formulas as the services above.
            var TotalMercanciaGravada = listaProductos.Where(x => x.ImpuestoPorcentaje != 0 || ((x.ExoneracionPorcentaje ?? 0) > 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09"))).Select(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Sum();
            decimal? TotalMercanciaExenta = listaProductos.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10")).Select(y => y.SubTotalSinDescuento()).Sum();
            var TotalMercanciaExonerada = listaProductos.Where(x => (x.ExoneracionPorcentaje ?? 0) > 0).Select(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Sum();
            decimal? TotalMercanciaNoSujeta = listaProductos.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Select(y => y.SubTotalSinDescuento()).Sum();

            // Each sum is rounded to five decimals, and an empty sum becomes 0, so the totals
            // below add plain numbers.
            VentaGravada = Math.Round((VentaGravada ?? 0), 5);
            VentaExenta = Math.Round((VentaExenta ?? 0), 5);
            VentaExonerada = Math.Round((VentaExonerada ?? 0), 5);
            TotalMercanciaGravada = Math.Round((TotalMercanciaGravada ?? 0), 5);
            TotalMercanciaExenta = Math.Round((TotalMercanciaExenta ?? 0), 5);
            TotalMercanciaExonerada = Math.Round((TotalMercanciaExonerada ?? 0), 5);
            VentaNoSujeta = Math.Round((VentaNoSujeta ?? 0), 5);
            TotalMercanciaNoSujeta = Math.Round((TotalMercanciaNoSujeta ?? 0), 5);

            // Calculando el total de la factura
            var totalVenta = Math.Round(((VentaGravada ?? 0) + (VentaExenta ?? 0)
                + (TotalMercanciaGravada ?? 0) + (TotalMercanciaExenta ?? 0) + (TotalMercanciaExonerada ?? 0) + (VentaExonerada ?? 0)
                + (VentaNoSujeta ?? 0) + (TotalMercanciaNoSujeta ?? 0)), 5);
            // Total sales is the rounded sum of all eight category totals. Discounts are summed
            // from the item lines, with null treated as 0, so sales of 1000 with 50 of discounts
            // give a net sale of 950.
            var totalDescuentos = Math.Round(factura.ListadoFacturaItem.Sum(x => x.DescuentoMonto) ?? 0, 5);
            var totalVentaNeta = Math.Round((totalVenta - totalDescuentos), 5);

            //Detalles Factura 
            ctTiqueteElectronico.DetalleServicio = this.CrearDetalleTiqueteElectronicoV4_4(factura.ListadoFacturaItem).ToArray();
            // Tax totals are read back from the detail lines just built, not from the invoice, so
            // they match the lines in the document.
            decimal TotalImpuesto = 0;
            decimal TotalImpAsumEmisorFabrica = 0;
            foreach (var detalle in ctTiqueteElectronico.DetalleServicio)
            {
                TotalImpuesto += detalle.ImpuestoNeto;
                TotalImpAsumEmisorFabrica += detalle.ImpuestoAsumidoEmisorFabrica;
            }

            // The receipt total is net sales plus net tax. Other charges and returned IVA are
            // applied to it when it is copied into the summary.
            var TotalComprobante = Math.Round((totalVentaNeta + TotalImpuesto), 5);

            // Datos de la moneda
            if (!string.IsNullOrEmpty(factura.Moneda) && factura.Moneda == "02")
            {
                // Currency "02" is written as USD with the invoice's buying exchange rate, which
                // must have a value. Every other value, including an empty one, is written as CRC
                // with a rate of 1.
                ctTiqueteElectronico.ResumenFactura.CodigoTipoMoneda = new CodigoMonedaType();
                ctTiqueteElectronico.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (CodigoMonedaTypeCodigoMoneda)Enum.Parse(typeof(CodigoMonedaTypeCodigoMoneda), "USD");
                ctTiqueteElectronico.ResumenFactura.CodigoTipoMoneda.TipoCambio = factura.TipoCambioCompra.Value;
            }
            else
            {
                ctTiqueteElectronico.ResumenFactura.CodigoTipoMoneda = new CodigoMonedaType();
                ctTiqueteElectronico.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (CodigoMonedaTypeCodigoMoneda)Enum.Parse(typeof(CodigoMonedaTypeCodigoMoneda), "CRC");
                ctTiqueteElectronico.ResumenFactura.CodigoTipoMoneda.TipoCambio = 1;
            }

            // The Specified flags decide whether the XML serializer writes each element. Taxed and
            // exempt totals are always written, while exonerated and non-subject totals are
            // written only when they are not zero.
            ctTiqueteElectronico.ResumenFactura.TotalServGravados = VentaGravada ?? 0;
            ctTiqueteElectronico.ResumenFactura.TotalServGravadosSpecified = true;
            ctTiqueteElectronico.ResumenFactura.TotalServExentos = VentaExenta ?? 0;
            ctTiqueteElectronico.ResumenFactura.TotalServExentosSpecified = true;
            ctTiqueteElectronico.ResumenFactura.TotalServExonerado = VentaExonerada ?? 0;
            ctTiqueteElectronico.ResumenFactura.TotalServExoneradoSpecified = ((VentaExonerada ?? 0) != decimal.Zero);
            ctTiqueteElectronico.ResumenFactura.TotalMercanciasGravadas = TotalMercanciaGravada ?? 0;
            ctTiqueteElectronico.ResumenFactura.TotalMercanciasGravadasSpecified = true;
            ctTiqueteElectronico.ResumenFactura.TotalMercanciasExentas = TotalMercanciaExenta ?? 0;
            ctTiqueteElectronico.ResumenFactura.TotalMercanciasExentasSpecified = true;
            ctTiqueteElectronico.ResumenFactura.TotalMercExonerada = TotalMercanciaExonerada ?? 0;
            ctTiqueteElectronico.ResumenFactura.TotalMercExoneradaSpecified = ((TotalMercanciaExonerada ?? 0) != decimal.Zero);
            // The overall taxed, exempt and exonerated totals are the sums of their service and
            // goods parts, e.g. 50 in services plus 200 in goods gives 250.
            ctTiqueteElectronico.ResumenFactura.TotalGravado = (VentaGravada ?? 0) + (TotalMercanciaGravada ?? 0);
            ctTiqueteElectronico.ResumenFactura.TotalGravadoSpecified = true;
            ctTiqueteElectronico.ResumenFactura.TotalExento = (VentaExenta ?? 0) + (TotalMercanciaExenta ?? 0);
            ctTiqueteElectronico.ResumenFactura.TotalExentoSpecified = true;
            ctTiqueteElectronico.ResumenFactura.TotalExonerado = (VentaExonerada ?? 0) + (TotalMercanciaExonerada ?? 0);
            ctTiqueteElectronico.ResumenFactura.TotalExoneradoSpecified = ((VentaExonerada ?? 0) + (TotalMercanciaExonerada ?? 0)) != decimal.Zero;
            ctTiqueteElectronico.ResumenFactura.TotalVenta = totalVenta;
            ctTiqueteElectronico.ResumenFactura.TotalDescuentos = totalDescuentos;
            ctTiqueteElectronico.ResumenFactura.TotalDescuentosSpecified = (totalDescuentos != decimal.Zero);
            ctTiqueteElectronico.ResumenFactura.TotalVentaNeta = totalVentaNeta;
            ctTiqueteElectronico.ResumenFactura.TotalImpuesto = TotalImpuesto;
            ctTiqueteElectronico.ResumenFactura.TotalImpuestoSpecified = true;
            ctTiqueteElectronico.ResumenFactura.TotalImpAsumEmisorFabrica = TotalImpAsumEmisorFabrica;
            ctTiqueteElectronico.ResumenFactura.TotalImpAsumEmisorFabricaSpecified = true;
            ctTiqueteElectronico.ResumenFactura.TotalServNoSujeto = VentaNoSujeta ?? 0;
            ctTiqueteElectronico.ResumenFactura.TotalServNoSujetoSpecified = ((VentaNoSujeta ?? 0) != decimal.Zero);
            ctTiqueteElectronico.ResumenFactura.TotalMercNoSujeta = TotalMercanciaNoSujeta ?? 0;
            ctTiqueteElectronico.ResumenFactura.TotalMercNoSujetaSpecified = ((TotalMercanciaNoSujeta ?? 0) != decimal.Zero);
            ctTiqueteElectronico.ResumenFactura.TotalNoSujeto = (VentaNoSujeta ?? 0) + (TotalMercanciaNoSujeta ?? 0);
            ctTiqueteElectronico.ResumenFactura.TotalNoSujetoSpecified = ((VentaNoSujeta + TotalMercanciaNoSujeta ?? 0) != decimal.Zero);
            // Returned IVA and other charges start at zero and are not written, so the subtraction
            // on the total line below has no effect yet; the returned-IVA block that follows sets
            // the real amount.
            ctTiqueteElectronico.ResumenFactura.TotalIVADevuelto = decimal.Zero;
            ctTiqueteElectronico.ResumenFactura.TotalIVADevueltoSpecified = false;
            ctTiqueteElectronico.ResumenFactura.TotalOtrosCargos = decimal.Zero;
            ctTiqueteElectronico.ResumenFactura.TotalOtrosCargosSpecified = false;
            ctTiqueteElectronico.ResumenFactura.TotalComprobante = TotalComprobante + ctTiqueteElectronico.ResumenFactura.TotalOtrosCargos - ctTiqueteElectronico.ResumenFactura.TotalIVADevuelto;

            //Lógica para calcular el IVA Devuelto Total
            if (eFacturaMedioPago.Exists(x => x.IdMedioPago == "02") && factura.ListadoFacturaItem.
               Exists(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud ?? false)))
            {
                // This block runs only when a payment row has code "02" and a line is a health
                // service typed "03". With a single payment row, all tax on those lines is
                // returned.
                if (eFacturaMedioPago.Count == 1)
                {
                    ctTiqueteElectronico.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem.
                        Where(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud ?? false)).
                        Sum(y => y.TotalImpuestos.Value);
                }
                else
                {//Se tiene que prorratear
                    // With several payment rows, the returned tax is prorated by the card share of
                    // the invoice total. A card amount of 6000 on a total of 10000 gives 0.6, so
                    // 500 of health-service tax returns 300. The card amount is the one left after
                    // the change was taken off.
                    var TotalVentaPagoConTarjeta = eFacturaMedioPago.Where(x => x.IdMedioPago == "02").Sum(y => y.Monto.Value);
                    var TotalFactura = factura.Total.Value;
                    var Prorrateo = TotalVentaPagoConTarjeta / TotalFactura;

                    ctTiqueteElectronico.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem.
                        Where(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud ?? false)).
                        Sum(y => y.TotalImpuestos.Value) * Prorrateo;
                }
            }
            // The element is written only when some IVA is returned, and that amount is then taken
            // off the receipt total.
            ctTiqueteElectronico.ResumenFactura.TotalIVADevueltoSpecified = ctTiqueteElectronico.ResumenFactura.TotalIVADevuelto != 0;
            ctTiqueteElectronico.ResumenFactura.TotalComprobante -= ctTiqueteElectronico.ResumenFactura.TotalIVADevuelto;
            //Desglose de impuesto 
            var listaImpuestos = new List<FacturaElectronicaV_4_4.TiqueteElectronicoResumenFacturaTotalDesgloseImpuesto>();
            // Each tax on each detail line adds one entry, net of its exoneration, so a tax of 130
            // with 65 exonerated adds 65.
            foreach (var linea in ctTiqueteElectronico.DetalleServicio)
            {
                if (linea.Impuesto != null)
                {
                    decimal Exonerado = 0;
                    foreach (var impuesto in linea.Impuesto)
                    {
                        Exonerado = impuesto.Exoneracion != null ? impuesto.Exoneracion.MontoExoneracion : decimal.Zero;
                        var impuesto1 = new TiqueteElectronicoResumenFacturaTotalDesgloseImpuesto();
                        impuesto1.Codigo = impuesto.Codigo;
                        impuesto1.CodigoTarifaIVA = impuesto.CodigoTarifaIVA;
                        impuesto1.TotalMontoImpuesto = impuesto.Monto - Exonerado;

                        listaImpuestos.Add(impuesto1);
                    }
                }
            }
            // Entries are merged by tax code and IVA tariff code, so two lines taxed at tariff
            // "08" end up as a single breakdown row.
            var impuestosAgrupados = listaImpuestos.GroupBy(x => new { x.Codigo, x.CodigoTarifaIVA })
                                  .Select(y => new TotalDesgloseImpuesto()
                                  {
                                      Codigo = y.Key.Codigo,
                                      CodigoTarifaIVA = y.Key.CodigoTarifaIVA,
                                      lista = y.ToList()
                                  });
            var nuevaListaImpuestos = new List<TiqueteElectronicoResumenFacturaTotalDesgloseImpuesto>();

            foreach (var grupo in impuestosAgrupados)
            {
                var impuesto1 = new TiqueteElectronicoResumenFacturaTotalDesgloseImpuesto();
                impuesto1.Codigo = grupo.Codigo;
                impuesto1.CodigoTarifaIVA = grupo.CodigoTarifaIVA;
                impuesto1.CodigoTarifaIVASpecified = true;
                // A group whose net sum is negative is written as 0 instead.
                impuesto1.TotalMontoImpuesto = grupo.lista.Sum(y => y.TotalMontoImpuesto) < 0 ? 0 : grupo.lista.Sum(y => y.TotalMontoImpuesto);
                nuevaListaImpuestos.Add(impuesto1);
            }

            ctTiqueteElectronico.ResumenFactura.TotalDesgloseImpuesto = nuevaListaImpuestos.ToArray();

            // Option
            ctTiqueteElectronico.Otros = new TiqueteElectronicoOtros();

            // Datos del cliente
            ClienteLogicaNegocio olnCliente = new ClienteLogicaNegocio();
            // The receiver block runs only when the invoice's client is found.
            Cliente eCliente = olnCliente.Obtener(new Cliente { IdCliente = factura.IdCliente });

            if (eCliente != null)
            {
                var eParametro = new ParametroLogicaNegocio().Obtener(new Parametro() { IdParametro = 62 });
                // The receiver is left out when parameter 62 has the value "1" and the client is
                // marked NoEnviarTiqElec. A missing parameter does not block it.
                if (!(eParametro != null && eParametro.Valor == "1" && eCliente.NoEnviarTiqElec))
                {
                    if (cedulaExiste)// solo hacer esto cuando exista Identificación en la factura
                    {
                        ctTiqueteElectronico.Receptor = new ReceptorType();
                        ctTiqueteElectronico.Receptor.Nombre = eCliente.Nombre;
                        // For identification type "05", the number goes into OtrasSenasExtranjero
                        // and no Identificacion element is built.
                        if (eCliente.TipoIdentificacion != "05")
                        {
                            ctTiqueteElectronico.Receptor.Identificacion = new IdentificacionType();
                            ctTiqueteElectronico.Receptor.Identificacion.Numero = eCliente.Identificacion;
                            ctTiqueteElectronico.Receptor.Identificacion.Tipo = (IdentificacionTypeTipo)Enum.Parse(typeof(IdentificacionTypeTipo), "Item" + eCliente.TipoIdentificacion);
                        }
                        else if (eCliente.TipoIdentificacion == "05")
                        {
                            ctTiqueteElectronico.Receptor.OtrasSenasExtranjero = eCliente.Identificacion;
                        }

                        ctTiqueteElectronico.Receptor.NombreComercial = eCliente.Nombre;
                        ctTiqueteElectronico.Receptor.CorreoElectronico = eCliente.CorreoElectronico;
                        // A client branch on the invoice replaces the commercial name. It also
                        // replaces the e-mail, but only when the branch has one of its own;
                        // otherwise the client's address stays.
                        if (factura != null && factura.IdClienteSucursal != null)
                        {
                            global::Entidades.Ventas.ClienteSucursal eClienteSucursal = new LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios().Obtener(null, null, factura.IdClienteSucursal).FirstOrDefault();
                            if (eClienteSucursal != null)
                            {
                                ctTiqueteElectronico.Receptor.NombreComercial = eClienteSucursal.Nombre;
                                ctTiqueteElectronico.Receptor.CorreoElectronico = (!string.IsNullOrEmpty(eClienteSucursal.CorreoElectronico) ? eClienteSucursal.CorreoElectronico : eCliente.CorreoElectronico);
                            }
                        }
                    }
                }
            }
            // The Otros element is created but left empty, and the receiver may be null when any
            // receiver check above fails.
            return ctTiqueteElectronico;
        }

        #endregion
    }
}
