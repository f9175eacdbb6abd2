/*
 * Builds a version 4.4 purchase electronic invoice object from a stored receipt record. It loads
 * the purchase named by the receipt's IdEmitio and its item lines, and puts issuer record 1 in the
 * receiver block while the purchase's supplier becomes the issuer. Each item line first gets a
 * default tax rate, a tax code and an article type from its CABYS code. The lines are then split
 * into service and goods buckets whose rounded sums fill the invoice summary. Line details come
 * from CrearDetalleFacturaElectronicaCompraV4_4, and their taxes feed both the total tax and a
 * per-code tax breakdown, before reference entries and the supplier block are added.
 */
using Comun;
using FacturaElectronicaV_4_4;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Collections.Generic;
using System.Linq;


namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        #region Funciones de Factura Electrónica de VERSION 4.4

        /// <summary>
        /// Expects comprobanteElectronico.Fecha to have a value and IdEmitio to convert to an int
        /// purchase id. Every Enum.Parse below throws ArgumentException when a stored code, such as
        /// ModoPago or TipoIdentificacion, has no matching "Item" member, so bad data fails the
        /// whole build rather than yielding a partial invoice.
        /// </summary>
        private FacturaElectronicaCompra HaciendaCRI_CrearXML_FacturaElectronicaCompraV4_4(ComprobanteElectronico comprobanteElectronico)
        {
            CompraLogicaNegocio cln = new CompraLogicaNegocio();
            // The purchase is read by id alone; its item lines are queried next and attached to it
            // just after.
            Compra compra = cln.Obtener(new Compra { IdCompra = Convert.ToInt32(comprobanteElectronico.IdEmitio) });

            CompraItemLogicaNegocio cil = new CompraItemLogicaNegocio();
            List<CompraItem> listado = new List<CompraItem>();
            //filtro de productos
            listado = cil.Consultar(new CompraItem() { IdCompra = Convert.ToInt32(comprobanteElectronico.IdEmitio) });


            // The lines must be attached here because CarcularMontosCompraEnviarHacienda, the
            // defaulting loop and every bucket sum below read compra.ListadoCompraItem.
            compra.ListadoCompraItem = listado;

            //DETALLE DE LA COMPRA
            EmisorFacturaElectronicaLogicaNegocio efe = new EmisorFacturaElectronicaLogicaNegocio();
            // Record 1 supplies the whole Receptor block and the fallback activity code; no other
            // issuer record is consulted.
            EmisorFacturaElectronica emisorFacturaElectronica = efe.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = 1 });

            List<FacturaMedioPago> listadoMediosPago = new List<FacturaMedioPago>();


            FacturaElectronicaCompra facturaElectronica = new FacturaElectronicaCompra()
            {
                Clave = comprobanteElectronico.Clave,
                NumeroConsecutivo = comprobanteElectronico.NumeroConsecutivo,
                FechaEmision = comprobanteElectronico.Fecha.Value
            };

            // The purchase's own activity code wins; a null or empty one falls back to issuer
            // record 1's code.
            if (string.IsNullOrEmpty(compra.CodigoActividad))
            {
                facturaElectronica.CodigoActividadReceptor = LlenarCodigoActividad(emisorFacturaElectronica.CodigoActividad);
            }
            else
            {
                facturaElectronica.CodigoActividadReceptor = LlenarCodigoActividad(compra.CodigoActividad);
            }

            // Canton and Distrito are padded to two digits, so 3 becomes "03", and their .Value
            // throws if the issuer record lacks them; the identification type is parsed as "Item"
            // plus the stored code, so "01" maps to Item01.
            facturaElectronica.Receptor = new ReceptorTypeFEC()
            {
                Nombre = emisorFacturaElectronica.NombreComercial,
                Identificacion = new IdentificacionTypeFEC()
                {
                    Numero = emisorFacturaElectronica.Identificacion,
                    Tipo = (IdentificacionTypeTipoFEC)Enum.Parse(typeof(IdentificacionTypeTipoFEC), "Item" + emisorFacturaElectronica.TipoIdentificacion)
                },
                NombreComercial = emisorFacturaElectronica.NombreComercial,
                Ubicacion = new UbicacionTypeFEC()
                {
                    Provincia = emisorFacturaElectronica.IdProvincia.ToString(),
                    Canton = emisorFacturaElectronica.IdCanton.Value.ToString("00"),
                    Distrito = emisorFacturaElectronica.IdDistrito.Value.ToString("00"),
                    Barrio = "NO Indicado",
                    OtrasSenas = emisorFacturaElectronica.OtrasSennas
                },
                Telefono = new TelefonoTypeFEC()
                {
                    CodigoPais = "506",
                    NumTelefono = emisorFacturaElectronica.Telefono.ToString() ?? ""
                },
                CorreoElectronico = emisorFacturaElectronica.CorreoElectronico
            };

            facturaElectronica.ProveedorSistemas = Utilidades.ObtenerIdentificacionProveedorSistemas();
            // CondicionVenta uses the same "Item" plus code parse; PlazoCredito is "0" for
            // ModoPago "01" and "30" for any other mode, null included.
            facturaElectronica.CondicionVenta = (FacturaElectronicaCompraCondicionVenta)Enum.Parse(typeof(FacturaElectronicaCompraCondicionVenta), "Item" + compra.ModoPago);
            facturaElectronica.PlazoCredito = compra.ModoPago == "01" ? "0" : "30";

            facturaElectronica.ResumenFactura = new FacturaElectronicaCompraResumenFactura();

            // Exactly one payment entry is written, carrying the whole purchase total rounded to
            // five decimals: Item01 when ModoPago is "01", Item99 otherwise; compra.Total must
            // have a value.
            if (compra.ModoPago == "01")
            {
                List<FacturaElectronicaCompraResumenFacturaMedioPago> medioPago = new List<FacturaElectronicaCompraResumenFacturaMedioPago>();
                FacturaElectronicaCompraResumenFacturaMedioPago efectivo = new FacturaElectronicaCompraResumenFacturaMedioPago()
                {
                    TipoMedioPago = (FacturaElectronicaCompraResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(FacturaElectronicaCompraResumenFacturaMedioPagoTipoMedioPago), "Item01"),
                    TipoMedioPagoSpecified = true,
                    TotalMedioPagoSpecified = true,
                    TotalMedioPago = Math.Round(compra.Total.Value, 5)
                };
                medioPago.Add(efectivo);
                facturaElectronica.ResumenFactura.MedioPago = medioPago.ToArray();
            }
            else
            {
                List<FacturaElectronicaCompraResumenFacturaMedioPago> medioPago = new List<FacturaElectronicaCompraResumenFacturaMedioPago>();
                FacturaElectronicaCompraResumenFacturaMedioPago otros = new FacturaElectronicaCompraResumenFacturaMedioPago()
                {
                    TipoMedioPago = (FacturaElectronicaCompraResumenFacturaMedioPagoTipoMedioPago)Enum.Parse(typeof(FacturaElectronicaCompraResumenFacturaMedioPagoTipoMedioPago), "Item99"),
                    TipoMedioPagoSpecified = true,
                    TotalMedioPagoSpecified = true,
                    TotalMedioPago = Math.Round(compra.Total.Value, 5)
                };
                medioPago.Add(otros);
                facturaElectronica.ResumenFactura.MedioPago = medioPago.ToArray();
                facturaElectronica.ResumenFactura.MedioPago = medioPago.ToArray();
            }


            #region Analisis de CABYS


            // Called on the purchase before its lines are read; the loop and sums below use the
            // line values as they stand after this call.
            cln.CarcularMontosCompraEnviarHacienda(compra);

            // Defaults are written onto each line in place, so
            // CrearDetalleFacturaElectronicaCompraV4_4 later sees the filled tariff, tax code and
            // article type too.
            foreach (CompraItem det in compra.ListadoCompraItem)
            {
                // A null percentage is treated as 0, which selects tariff "01" in the switch
                // below.
                decimal impuesto = det.ImpuestoPorcentaje ?? 0;

                if (string.IsNullOrEmpty(det.TarifaImpuesto))
                {
                    string tarifaIdentificacion = "";
                    // Runs only for lines with no tariff; a percentage outside the listed cases,
                    // e.g. 10, falls to the default and also gets "01", the same as 0.
                    switch (impuesto)
                    {
                        case 0:
                            tarifaIdentificacion = "01";
                            break;
                        case 1:
                            tarifaIdentificacion = "02";
                            break;
                        case 2:
                            tarifaIdentificacion = "03";
                            break;
                        case 4:
                            tarifaIdentificacion = "04";
                            break;
                        case 13:
                            tarifaIdentificacion = "08";
                            break;
                        case 8:
                            tarifaIdentificacion = "07";
                            break;
                        default:
                            tarifaIdentificacion = "01";
                            break;
                    }
                    det.TarifaImpuesto = tarifaIdentificacion;
                }
                if (string.IsNullOrEmpty(det.CodigoImpuesto))
                {
                    det.CodigoImpuesto = "01";
                }
                // The type is copied onto the linked Item because the goods filter tests
                // Item.TipoArticulo; det.Item must not be null here.
                det.TipoArticulo = Utilidades.ObtenerTipoArticulo(det.Cabys);
                det.Item.TipoArticulo = det.TipoArticulo;
            }

            // Services are type "03" and goods are type "01" or an empty type, so a line with any
            // other type lands in neither group and adds to no summary total.
            List<CompraItem> cabDetServicios = compra.ListadoCompraItem.Where(x => x.TipoArticulo == "03").ToList();

            //Servicios Gravados

            decimal totalServiciosGravados = cabDetServicios.Where(x => x.ImpuestoPorcentaje != 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09")).Sum(y => (y.SubTotalSinDescuento()) * (((y.ImpuestoPorcentaje) - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)) ?? 0;

            //Servicios Exentos y Exoneracion

            decimal totalServiciosExentos = cabDetServicios.Where(x => x.ImpuestoPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10")).Sum(y => (y.SubTotalSinDescuento()));


            decimal totalServiciosExonerados = 0;//Solo si se utiliza el CABYS 9901010101

            // Both taxed sums scale each line's pre-discount subtotal by (tax% - exoneration%) /
            // tax%, only for nonzero rates with tariff 02 to 04 or 06 to 09: a 1000 subtotal at
            // 13% with 6.5% exonerated adds 1000 * 6.5 / 13 = 500, and a fully exonerated line
            // adds 0.
            List<CompraItem> cabDetMercancia = compra.ListadoCompraItem.Where(x => x.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).ToList();


            //Mercancias Gravadas
            decimal totalMercanciasGravadas = cabDetMercancia.Where(x => x.ImpuestoPorcentaje != 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09")).Sum(y => (y.SubTotalSinDescuento()) * (((y.ImpuestoPorcentaje) - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)) ?? 0;

            //Mercancias Exentas y Exoneracion
            decimal totalMercanciasExentas = cabDetMercancia.Where(x => x.ImpuestoPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10")).Sum(y => (y.SubTotalSinDescuento()));

            // Both exonerated totals stay zero, so their Specified flags below are false and they
            // are left out of the XML.
            decimal totalMercanciasExoneradas = 0; //Solo si se utiliza el CABYS 9901010101

            //Servicios y Mercancias No Sujetos
            decimal totalServiciosNoSujetos = cabDetServicios.Where(x => x.ImpuestoPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Sum(y => (y.SubTotalSinDescuento()));
            // Zero-rate lines are split by tariff: "05" and "10" count as exempt, "01" and "11" as
            // not subject, and a zero-rate line with any other tariff counts in neither.
            decimal totalMercanciasNoSujetas = cabDetMercancia.Where(x => x.ImpuestoPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Sum(y => (y.SubTotalSinDescuento()));

            // Each bucket is rounded to five decimals before being combined, so the summary fields
            // and the totals built from them use the same rounded values.
            totalServiciosGravados = Math.Round(totalServiciosGravados, 5);
            totalServiciosExentos = Math.Round(totalServiciosExentos, 5);
            totalServiciosExonerados = Math.Round(totalServiciosExonerados, 5);

            totalMercanciasGravadas = Math.Round(totalMercanciasGravadas, 5);
            totalMercanciasExentas = Math.Round(totalMercanciasExentas, 5);
            totalMercanciasExoneradas = Math.Round(totalMercanciasExoneradas, 5);

            totalServiciosNoSujetos = Math.Round(totalServiciosNoSujetos, 5);
            totalMercanciasNoSujetas = Math.Round(totalMercanciasNoSujetas, 5);

            // Despite its name this is the gross over all eight buckets, taxed, exempt, exonerated
            // and not subject alike; it becomes TotalVenta, while the summary's TotalGravado holds
            // only the two taxed buckets.
            decimal totalGravado = Math.Round(totalServiciosGravados + totalServiciosExentos + totalServiciosExonerados + totalMercanciasGravadas + totalMercanciasExentas + totalMercanciasExoneradas + totalServiciosNoSujetos + totalMercanciasNoSujetas, 5);

            // Line discounts are summed with nulls ignored by the nullable Sum; a gross of 1000
            // with a 100 discount gives a net sale of 900.
            decimal totalDescuentos = Math.Round(compra.ListadoCompraItem.Sum(y => y.DescuentoMonto) ?? 0, 5);

            decimal totalVenta = Math.Round(totalGravado - totalDescuentos, 5);

            // Details are built from the same lines after defaulting; their ImpuestoNeto values
            // are the only source of the tax total.
            facturaElectronica.DetalleServicio = CrearDetalleFacturaElectronicaCompraV4_4(compra.ListadoCompraItem).ToArray();


            // Net tax is the sum of each detail line's ImpuestoNeto; the assumed-by-issuer total
            // never leaves zero.
            decimal totalImpuestoNeto = 0;
            decimal totalImpuestoAsumidoPorEmisorPorFabrica = 0;

            foreach (FacturaElectronicaCompraLineaDetalle item in facturaElectronica.DetalleServicio)
            {
                totalImpuestoNeto += item.ImpuestoNeto;
                totalImpuestoAsumidoPorEmisorPorFabrica += 0;
            }

            // Example: a net sale of 900 and line net taxes summing to 117 give a receipt total of
            // 1017.
            decimal totalComprobante = Math.Round(totalVenta + totalImpuestoNeto, 5);

            // Only Moneda "02" is sent as USD, with TipoCambioCompra, which must then have a
            // value; any other or missing code is sent as CRC at rate 1.
            if (!string.IsNullOrEmpty(compra.Moneda) && compra.Moneda == "02")
            {
                facturaElectronica.ResumenFactura.CodigoTipoMoneda = new CodigoMonedaTypeFEC()
                {
                    CodigoMoneda = (CodigoMonedaTypeCodigoMonedaFEC)Enum.Parse(typeof(CodigoMonedaTypeCodigoMonedaFEC), "USD"),
                    TipoCambio = compra.TipoCambioCompra.Value
                };
            }
            else
            {
                facturaElectronica.ResumenFactura.CodigoTipoMoneda = new CodigoMonedaTypeFEC()
                {
                    CodigoMoneda = (CodigoMonedaTypeCodigoMonedaFEC)Enum.Parse(typeof(CodigoMonedaTypeCodigoMonedaFEC), "CRC"),
                    TipoCambio = 1
                };
            }


            // Specified flags decide whether each optional field is serialized: taxed and exempt
            // totals are always written, even at zero, while exonerated, discount and not-subject
            // totals are written only when nonzero.
            facturaElectronica.ResumenFactura.TotalServGravados = totalServiciosGravados;
            facturaElectronica.ResumenFactura.TotalServGravadosSpecified = true;

            facturaElectronica.ResumenFactura.TotalServExentos = totalServiciosExentos;
            facturaElectronica.ResumenFactura.TotalServExentosSpecified = true;

            facturaElectronica.ResumenFactura.TotalServExonerado = totalServiciosExonerados;
            facturaElectronica.ResumenFactura.TotalServExoneradoSpecified = (totalServiciosExonerados == 0) ? false : true;



            facturaElectronica.ResumenFactura.TotalMercanciasGravadas = totalMercanciasGravadas;
            facturaElectronica.ResumenFactura.TotalMercanciasGravadasSpecified = true;

            facturaElectronica.ResumenFactura.TotalMercanciasExentas = totalMercanciasExentas;
            facturaElectronica.ResumenFactura.TotalMercanciasExentasSpecified = true;

            facturaElectronica.ResumenFactura.TotalMercExonerada = totalMercanciasExoneradas;
            facturaElectronica.ResumenFactura.TotalMercExoneradaSpecified = (totalMercanciasExoneradas == 0) ? false : true;


            // TotalExento and TotalExonerado below likewise pair their service and goods buckets.
            facturaElectronica.ResumenFactura.TotalGravado = totalServiciosGravados + totalMercanciasGravadas;
            facturaElectronica.ResumenFactura.TotalGravadoSpecified = true;

            facturaElectronica.ResumenFactura.TotalExento = totalServiciosExentos + totalMercanciasExentas;
            facturaElectronica.ResumenFactura.TotalExentoSpecified = true;

            facturaElectronica.ResumenFactura.TotalExonerado = totalServiciosExonerados + totalMercanciasExoneradas;
            facturaElectronica.ResumenFactura.TotalExoneradoSpecified = (totalServiciosExonerados + totalMercanciasExoneradas == 0) ? false : true;


            // TotalVenta takes the all-bucket gross and TotalVentaNeta below the gross minus
            // discounts.
            facturaElectronica.ResumenFactura.TotalVenta = totalGravado;

            facturaElectronica.ResumenFactura.TotalDescuentos = totalDescuentos;
            facturaElectronica.ResumenFactura.TotalDescuentosSpecified = (totalDescuentos == 0) ? false : true;

            facturaElectronica.ResumenFactura.TotalVentaNeta = totalVenta;

            facturaElectronica.ResumenFactura.TotalImpuesto = totalImpuestoNeto;
            facturaElectronica.ResumenFactura.TotalImpuestoSpecified = true;

            // Always written, and always zero, since nothing above adds to it.
            facturaElectronica.ResumenFactura.TotalImpAsumEmisorFabrica = totalImpuestoAsumidoPorEmisorPorFabrica;
            facturaElectronica.ResumenFactura.TotalImpAsumEmisorFabricaSpecified = true;


            facturaElectronica.ResumenFactura.TotalServNoSujeto = totalServiciosNoSujetos;

            facturaElectronica.ResumenFactura.TotalServNoSujetoSpecified = (totalServiciosNoSujetos == 0) ? false : true;

            facturaElectronica.ResumenFactura.TotalMercNoSujeta = totalMercanciasNoSujetas;
            facturaElectronica.ResumenFactura.TotalMercNoSujetaSpecified = (totalMercanciasNoSujetas == 0) ? false : true;

            facturaElectronica.ResumenFactura.TotalNoSujeto = totalServiciosNoSujetos + totalMercanciasNoSujetas;
            facturaElectronica.ResumenFactura.TotalNoSujetoSpecified = (totalServiciosNoSujetos + totalMercanciasNoSujetas == 0) ? false : true;


            // Nothing in this method sets TotalOtrosCargos, so the receipt total adds whatever the
            // newly created summary holds there.
            facturaElectronica.ResumenFactura.TotalComprobante = totalComprobante + facturaElectronica.ResumenFactura.TotalOtrosCargos - 0;

            #endregion



            #region Totales por Impuesto Factura

            // Collects one entry per tax on every detail line, net of that tax's exoneration
            // amount, before grouping.
            List<FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto> listaTotalDesgloseImpuesto = new List<FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto>();

            foreach (FacturaElectronicaCompraLineaDetalle det in facturaElectronica.DetalleServicio)
            {
                if (det.Impuesto != null)
                {
                    decimal exonerado = 0;
                    foreach (ImpuestoTypeFEC impuesto in det.Impuesto)
                    {
                        // Reassigned for each tax, so one tax's exoneration never carries over to
                        // the next, and a tax with no exoneration subtracts nothing.
                        exonerado = (impuesto.Exoneracion != null) ? impuesto.Exoneracion.MontoExoneracion : 0;

                        FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto desgloseImpuesto = new FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto
                        {
                            Codigo = impuesto.Codigo,
                            CodigoTarifaIVA = impuesto.CodigoTarifaIVA,
                            TotalMontoImpuesto = impuesto.Monto - exonerado
                        };

                        listaTotalDesgloseImpuesto.Add(desgloseImpuesto);

                    }
                }

            }

            //Se agrupa la lista de impuestos por códigos y se procede a sumarizar los montos

            var listadoAgrupadoTotalItems = listaTotalDesgloseImpuesto.GroupBy(x => new { x.Codigo, x.CodigoTarifaIVA }).Select(y => new TotalDesgloseImpuestoFEC() { Codigo = y.Key.Codigo, CodigoTarifaIVA = y.Key.CodigoTarifaIVA, lista = y.ToList() });
            // Groups share Codigo and CodigoTarifaIVA; each group's amounts are summed and a
            // negative sum is clamped to 0. Example: two lines with code 01 and tariff 08 taxed
            // 130 and 65 yield one entry of 195.
            List<FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto> listaTotalImpuestosSumarizados = new List<FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto>();

            foreach (var item in listadoAgrupadoTotalItems)
            {
                FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto desgloseImpuesto = new FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto
                {
                    Codigo = item.Codigo,
                    CodigoTarifaIVA = item.CodigoTarifaIVA,
                    CodigoTarifaIVASpecified = true,
                    TotalMontoImpuesto = item.lista.Sum(y => y.TotalMontoImpuesto) < 0 ? 0 : item.lista.Sum(y => y.TotalMontoImpuesto)
                };

                listaTotalImpuestosSumarizados.Add(desgloseImpuesto);

            }

            // The breakdown keeps the order in which each code pair first appears in the detail
            // lines, since GroupBy preserves first occurrence.
            facturaElectronica.ResumenFactura.TotalDesgloseImpuesto = listaTotalImpuestosSumarizados.ToArray();


            //Información de Referencia si es Necesaria o Mensaje Receptor

            #endregion


            #region Informacion Referencia

            List<FacturaElectronicaCompraInformacionReferencia> listaReferencias = new List<FacturaElectronicaCompraInformacionReferencia>();

            // When the purchase replaces an earlier one, that purchase is loaded and referenced
            // first, with its registration date, which must have a value.
            if (compra.IdCompraAnular != null)
            {
                Compra co = cln.Obtener(new Compra() { IdCompra = compra.IdCompraAnular });

                listaReferencias.Add(new FacturaElectronicaCompraInformacionReferencia()
                {
                    TipoDocIR = (TipoDocReferenciaTypeFEC)Enum.Parse(typeof(TipoDocReferenciaTypeFEC), "Item15"),
                    Numero = co.NumeroComprobanteElectronico,
                    FechaEmisionIR = co.FechaRegistro.Value,
                    Codigo = (CodigoReferenciaTypeFEC)Enum.Parse(typeof(CodigoReferenciaTypeFEC), "Item04"),
                    CodigoSpecified = true,
                    Razon = "Comprobante de Compra mal ingresado"

                });
            }


            // Every invoice also references the purchase's own receipt number and registration
            // date, after any replaced-purchase reference.
            listaReferencias.Add(new FacturaElectronicaCompraInformacionReferencia()
            {
                TipoDocIR = (TipoDocReferenciaTypeFEC)Enum.Parse(typeof(TipoDocReferenciaTypeFEC), "Item14"),
                Numero = compra.NumeroComprobanteElectronico,
                FechaEmisionIR = compra.FechaRegistro.Value,
                Codigo = (CodigoReferenciaTypeFEC)Enum.Parse(typeof(CodigoReferenciaTypeFEC), "Item04"),
                CodigoSpecified = true,
                Razon = "Comprobante aportado por Regimen Simplificado"
            });


            facturaElectronica.InformacionReferencia = listaReferencias.ToArray();

            #endregion

            #region Emisor

            ProveedorLogicaNegocio pln = new ProveedorLogicaNegocio();

            // The supplier becomes the Emisor; if it is not found the Emisor block stays unset and
            // the invoice is still returned.
            Proveedor proveedor = pln.Obtener(new Proveedor() { IdProveedor = compra.IdProveedor });

            if (proveedor != null)
            {
                facturaElectronica.Emisor = new EmisorTypeFEC();
                facturaElectronica.Emisor.Nombre = proveedor.Nombre;
                // Suppliers with identification type "05" get no Identificacion element; any other
                // type is parsed as "Item" plus the code.
                if (proveedor.TipoIdentificacion != "05")
                {
                    facturaElectronica.Emisor.Identificacion = new IdentificacionTypeFEC();
                    facturaElectronica.Emisor.Identificacion.Numero = proveedor.Identificacion;
                    facturaElectronica.Emisor.Identificacion.Tipo = (IdentificacionTypeTipoFEC)Enum.Parse(typeof(IdentificacionTypeTipoFEC), "Item" + proveedor.TipoIdentificacion);
                }
                facturaElectronica.Emisor.NombreComercial = proveedor.Nombre;
                // Addresses stored with semicolons between them become separate entries; a null
                // CorreoElectronico throws here.
                facturaElectronica.Emisor.CorreoElectronico = proveedor.CorreoElectronico.Split(';');

                // Canton and Distrito are padded to two digits like the receiver's and must have
                // values.
                facturaElectronica.Emisor.Ubicacion = new UbicacionTypeFEC
                {
                    Provincia = proveedor.IdProvincia.ToString() ?? "",
                    Canton = proveedor.IdCanton.Value.ToString("00"),
                    Distrito = proveedor.IdDistrito.Value.ToString("00"),
                    Barrio = "NO Indicado.",
                    OtrasSenas = proveedor.OtrasSennas ?? ""
                };
            }

            #endregion

            return facturaElectronica;
        }


        #endregion
    }
}
