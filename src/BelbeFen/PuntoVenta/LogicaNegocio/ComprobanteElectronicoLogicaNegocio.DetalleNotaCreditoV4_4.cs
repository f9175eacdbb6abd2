/*
 * Builds the line-detail section of a version 4.4 credit note from invoice items, one detail per
 * item. Each detail gets a running line number, a commercial code from the catalogue item loaded
 * through ItemLogicaNegocio, a CABYS code, amounts rounded to five decimals, an optional discount
 * and a single tax entry built by the second method. The detail method first defaults each item's
 * CodigoDescuento, and the tax method then reads that value. For codes 01 and 03, the tax method
 * adds tax on the discount, and the detail method records the summed tax as
 * ImpuestoAsumidoEmisorFabrica and subtracts it from the net tax. Every enum code is parsed from
 * "Item" plus the stored code, so an unknown code throws.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FacturaElectronicaV_4_4;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Details come back in input order, numbered from 1. An empty list yields an empty result.
        /// </summary>
        private List<NotaCreditoElectronicaLineaDetalle> HaciendaCRI_CrearXML_DetalleNotaCreditoV4_4(List<FacturaItem> listaFacturaItems)
        {
            #region Obtención parámetros
            // An exemption percentage equal to this value zeroes the net tax.
            decimal IMPUESTO_EXONERADO = 100;

            #endregion
            
            #region V4.4 Detalle
            List<NotaCreditoElectronicaLineaDetalle> listaDetalle = new List<NotaCreditoElectronicaLineaDetalle>();

            #region Detalle de la Factura Item
            int numeroLinea = 1;

            foreach (FacturaItem item in listaFacturaItems)
            {
                NotaCreditoElectronicaLineaDetalle detalle = new NotaCreditoElectronicaLineaDetalle();

                detalle.NumeroLinea = numeroLinea.ToString();

                ItemLogicaNegocio itemLogicaNegocio = new ItemLogicaNegocio();
                Item itemObtenido = itemLogicaNegocio.Obtener(new Item { IdItem = item.IdItem });
                string codigoBarras = itemObtenido?.CodigoBarras ?? "";
                // Keeps at most the first 20 characters, so a 25-character barcode is cut to 20.
                codigoBarras = codigoBarras == null ? "" : (codigoBarras.Length > 20 ? codigoBarras.Substring(0, 20) : codigoBarras);

                // An empty type defaults to "01", which parses as Item01.
                var tipoCodigo = string.IsNullOrEmpty(item.TipoArticulo) ? "01" : item.TipoArticulo;

                detalle.CodigoComercial = new CodigoTypeNC[]{
                    new CodigoTypeNC()
                    {
                        Tipo = (CodigoTypeTipoNC)Enum.Parse(typeof(CodigoTypeTipoNC), "Item" + tipoCodigo),
                        Codigo = codigoBarras ?? ""
                    }
                };

                #region CABYS

                detalle.CodigoCABYS = LlenarCodigoCabys((item.Cabys ?? "").Trim());

                #endregion

                // With 3 units at 1500.5, totalMerca is 4501.5. A 500 discount leaves a net of
                // 4001.5.
                decimal totalMerca = Math.Round((decimal)item.Cantidad * (decimal)item.PrecioSinImpuesto, 5);
                decimal totalVentaNeta = Math.Round(totalMerca, 5) - Math.Round(item.DescuentoMonto ?? 0, 5);

                // The "Sp" override checks the nested item's TipoArticulo and applies only when
                // UnidadMedida is non-empty. The next line dereferences item.Item unconditionally.
                var unidadMedida = string.IsNullOrEmpty(item.UnidadMedida) ? "Unid" : (item.Item.TipoArticulo == "03" ? "Sp" : item.UnidadMedida);
                var detalleString = string.IsNullOrEmpty(item.Item.Nombre) ? item.Comentario : (item.Item.Nombre.Length < 160 ? item.Item.Nombre : item.Item.Nombre.Substring(0, 160));
                // Strips control characters other than tab, line feed and carriage return.
                string regexClean = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
                detalleString = Regex.Replace(detalleString ?? "", regexClean, "");

                detalle.Cantidad = (decimal)item.Cantidad;
                detalle.UnidadMedida = (UnidadMedidaTypeNC)Enum.Parse(typeof(UnidadMedidaTypeNC), unidadMedida);
                detalle.UnidadMedidaComercial = unidadMedida;
                detalle.Detalle = detalleString;


                // Pharmaceutical fields are copied only after the hard-coded cutoff and only when
                // the catalogue item was found.
                if (DateTime.Now > new DateTime(2024, 12, 31) && itemObtenido != null)
                {
                    if (!string.IsNullOrEmpty(itemObtenido.FormaFarmaceutica))
                    {
                        detalle.FormaFarmaceutica = itemObtenido.FormaFarmaceutica;
                    }

                    if (!string.IsNullOrEmpty(itemObtenido.RegistroMedicamento))
                    {
                        detalle.RegistroMedicamento = itemObtenido.RegistroMedicamento;
                    }

                }

                detalle.PrecioUnitario = Math.Round((decimal)item.PrecioSinImpuesto, 5);
                detalle.MontoTotal = Math.Round(totalMerca, 5);

                // Writes the default back into the input item so the tax method below sees "06".
                item.CodigoDescuento = string.IsNullOrEmpty(item.CodigoDescuento) ? "06" : item.CodigoDescuento;

                // A discount node is added only for a positive amount, and its code is parsed like
                // the other enum codes.
                if (item.DescuentoMonto != null)
                {
                    if (item.DescuentoMonto > 0)
                    {
                        detalle.Descuento = new DescuentoTypeNC[]
                        {
                            new DescuentoTypeNC()
                            {
                                MontoDescuento = Math.Round((decimal)item.DescuentoMonto, 5),
                                CodigoDescuento = (CodigoDescuentoType)Enum.Parse(typeof(CodigoDescuentoType), "Item" + item.CodigoDescuento),
                                NaturalezaDescuento = "Descuento al cliente."
                            }
                        };
                    }
                }

                detalle.Impuesto = HaciendaCRI_CrearXML_ImpuestoNotaCreditoV4_4(item).ToArray();

                decimal descuentoReduccionImpuesto = 0;

                // Only when a discount exists with code 01 or 03 are the tax amounts summed into
                // ImpuestoAsumidoEmisorFabrica. Any other discount code stores 0.
                if (detalle.Descuento != null)
                {
                    if (item.CodigoDescuento == "01" || item.CodigoDescuento == "03")
                    {
                        foreach (ImpuestoTypeNC impuestoNC in detalle.Impuesto)
                        {
                            descuentoReduccionImpuesto += impuestoNC.Monto;
                        }
                    }

                    detalle.ImpuestoAsumidoEmisorFabrica = descuentoReduccionImpuesto;
                }

                decimal impuestoNeto = 0;

                foreach (ImpuestoTypeNC impuestoNC in detalle.Impuesto)
                {
                    impuestoNeto += impuestoNC.Monto;
                }

                // With tax 520, a 500 discount at 13% and code 01, Monto is 585. The assumed tax
                // is also 585, so impuestoNeto becomes 0.
                impuestoNeto -= detalle.ImpuestoAsumidoEmisorFabrica;

                // An exemption overrides the computed net tax. At 100% the net tax is 0. At a
                // partial rate it is TotalImpuestos minus ExoneracionMonto, so 520 − 260 gives
                // 260. A null percentage falls to the else branch.
                if (item.ExoneracionPorcentaje > 0)
                {
                    if (item.ExoneracionPorcentaje == IMPUESTO_EXONERADO)
                    {
                        detalle.ImpuestoNeto = 0;
                    }
                    else
                    {
                        detalle.ImpuestoNeto = Math.Round((decimal)item.TotalImpuestos - (decimal)item.ExoneracionMonto, 5);
                    }

                    impuestoNeto = detalle.ImpuestoNeto;
                }
                else
                {
                    detalle.ImpuestoNeto = impuestoNeto;
                }

                // The taxable base equals the subtotal. The line total adds the net tax, so 4001.5
                // + 260 gives 4261.5.
                detalle.SubTotal = Math.Round(totalVentaNeta, 5);
                detalle.BaseImponible = detalle.SubTotal;
                detalle.MontoTotalLinea = Math.Round(detalle.SubTotal + impuestoNeto, 5);

                listaDetalle.Add(detalle);
                numeroLinea++;
            }

            return listaDetalle;
            #endregion
            #endregion
        }

        /// <summary>
        /// Returns a list holding exactly one tax entry for the item.
        /// </summary>
        private List<ImpuestoTypeNC> HaciendaCRI_CrearXML_ImpuestoNotaCreditoV4_4(FacturaItem facturaItem)
        {
            decimal impuestoAsumidoEmisorFabrica = 0;

            // For discount codes 01 and 03, the tax on the discount is folded into Monto. A 500
            // discount at 13% adds 65.
            if (facturaItem.CodigoDescuento == "01" || facturaItem.CodigoDescuento == "03")
            {
                impuestoAsumidoEmisorFabrica = (facturaItem.DescuentoMonto ?? 0) * ((facturaItem.ImpuestoPorcentaje ?? 0) / 100);
            }

            List<ImpuestoTypeNC> lista = new List<ImpuestoTypeNC>();

                    ImpuestoTypeNC impuesto = new ImpuestoTypeNC()
                    {
                        Codigo = (CodigoImpuestoTypeNC)Enum.Parse(typeof(CodigoImpuestoTypeNC), "Item" + facturaItem.CodigoImpuesto),
                        Tarifa = facturaItem.ImpuestoPorcentaje ?? 0,
                        TarifaSpecified = true,
                        Monto = Math.Round((decimal)facturaItem.TotalImpuestos + impuestoAsumidoEmisorFabrica, 5)
                    };

                    // The VAT rate code is parsed the same way and always marked as specified.
                    impuesto.CodigoTarifaIVA = (CodigoTarifaIVATypeNC)Enum.Parse(typeof(CodigoTarifaIVATypeNC), "Item" + facturaItem.TarifaImpuesto);
                    impuesto.CodigoTarifaIVASpecified = true;

                // Exoneration data is attached only for a positive percentage. A null
                // ExoneracionFechaEmision or ExoneracionMonto makes its cast throw.
                if (facturaItem.ExoneracionPorcentaje != null)
                {
                    if (facturaItem.ExoneracionPorcentaje > 0)
                    {
                        impuesto.Exoneracion = new ExoneracionTypeNC()
                        {
                            TipoDocumentoEX1 = (TipoExoneracionTypeNC)Enum.Parse(typeof(TipoExoneracionTypeNC), "Item" + facturaItem.TipoExoneracion),
                            NumeroDocumento = facturaItem.ExoneracionNumero,
                            FechaEmisionEX = (DateTime)facturaItem.ExoneracionFechaEmision,
                            MontoExoneracion = Math.Round((decimal)facturaItem.ExoneracionMonto, 5),
                            TarifaExonerada = (decimal)facturaItem.ExoneracionPorcentaje
                        };

                        // Article and inciso are rounded to whole numbers using Math.Round's
                        // default to-even rule, so 5.6 gives "6" and 2.5 gives "2".
                        if (facturaItem.ExoneracionArticulo != null)
                        {
                            impuesto.Exoneracion.Articulo = Math.Round((decimal)facturaItem.ExoneracionArticulo, 0).ToString() ?? "";
                        }

                        if (facturaItem.ExoneracionInciso != null)
                        {
                            impuesto.Exoneracion.Inciso = Math.Round((decimal)facturaItem.ExoneracionInciso, 0).ToString() ?? "";
                        }
                    }
                }

                lista.Add(impuesto);

            return lista;
        }
    }
}
