/*
 * Builds the detail lines of a version 4.3 electronic debit note from invoice items, turning each
 * item's quantity, price, discount, tax and exoneration into the fixed-format strings the
 * generated XML types hold. The line builder walks the items in order, numbers them from 1 and
 * looks each one up again to fetch its barcode. It passes items with a non-zero tax rate to the
 * tax builder, which returns one tax entry with its rate code and any exoneration. Amounts are
 * rounded to five decimals and formatted with the invariant culture, so the decimal separator is a
 * dot.
 */
using FacturaElectronicaV_4_3;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Returns one detail line per input item, in input order; an empty list gives an empty
        /// result, and any failed enum lookup throws and aborts the whole list.
        /// </summary>
        private List<NotaDebitoElectronicaLineaDetalle> HaciendaCRI_CrearXML_DetalleNotaDebitoV4_3(List<FacturaItem> listaFacturaItems)
        {
            NotaDebitoElectronicaLineaDetalle facturaDetalle;

            const int exoneracionPorcentajeCompleta = 100;

            // Line numbers run consecutively from 1 and are stored as text, so the third item gets
            // "3".
            int item = 1;
            var listaFacturaDetalle = new List<NotaDebitoElectronicaLineaDetalle>();
            foreach (var facturaItem in listaFacturaItems)
            {
                facturaDetalle = new NotaDebitoElectronicaLineaDetalle();
                facturaDetalle.NumeroLinea = item.ToString();


                #region CodigoComercial (antes CodigoComercialTrabajador)
                // Reads the item again by id only to get its barcode; a null result or null
                // barcode leaves the commercial code empty, and a longer barcode is cut to its
                // first 20 characters.
                var itemRecuperado = new ItemLogicaNegocio().Obtener(new Item { IdItem = facturaItem.IdItem });
                var codigo = itemRecuperado?.CodigoBarras;
                codigo = codigo != null ? (codigo.Length > 20 ? codigo.Substring(0, 20) : codigo) : "";

                // The code type becomes an enum member name by prefixing "Item", so "01" becomes
                // Item01; a value with no matching member makes Enum.Parse throw
                // ArgumentException.
                var tipoCodigo = string.IsNullOrEmpty(facturaItem.TipoArticulo) ? "01" : facturaItem.TipoArticulo;

                facturaDetalle.CodigoComercial = new CodigoTypeND[]
                {
                    new CodigoTypeND
                    {
                        Tipo = (CodigoTypeTipoND) Enum.Parse(typeof(CodigoTypeTipoND), "Item"+tipoCodigo),
                        Codigo = codigo
                    },
                };
                #endregion

                #region CABYS
                facturaDetalle.Codigo = LlenarCodigoCabys((facturaItem.Cabys ?? "").Trim());
                #endregion

                // For 2 units at 100 with a discount of 10, subTotal is 200 and subTotalLinea is
                // 190.
                var subTotal = (decimal)(facturaItem.Cantidad * facturaItem.PrecioSinImpuesto);
                var subTotalLinea = Math.Round(subTotal, 5) - Math.Round(facturaItem.DescuentoMonto ?? 0, 5);
                var montoTotalLinea = subTotalLinea + Math.Round((decimal)(facturaItem.TotalImpuestos), 5);
                var montoExento = Math.Round((decimal)(facturaItem.ExoneracionMonto), 5);
                decimal montoImpuestoNeto = montoTotalLinea - montoExento;

                // An empty unit falls back to "Unid"; otherwise an item whose catalog type is "03"
                // is reported as "Sp" whatever its stored unit. The chosen text must match a
                // UnidadMedidaType member name or parsing throws.
                string unidadMedidaCodigo = string.IsNullOrEmpty(facturaItem.UnidadMedida)
                    ? "Unid"
                    : facturaItem.Item.TipoArticulo == "03" ? "Sp" : facturaItem.UnidadMedida;

                // The description is the item name capped at 160 characters, or the line comment
                // when the item has no name.
                string detalle = string.IsNullOrEmpty(facturaItem.Item.Nombre)
                    ? facturaItem.Comentario
                    : (facturaItem.Item.Nombre.Length < 160
                        ? facturaItem.Item.Nombre
                        : facturaItem.Item.Nombre.Substring(0, 160));

                // Keeps only characters allowed in XML 1.0: tab, line feed, carriage return and
                // the printable ranges. Surrogates are kept so characters beyond the basic plane
                // survive as pairs. Other control characters are stripped.
                string pattern = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
                detalle = Regex.Replace(detalle ?? "", pattern, "");

                // With "#.000" a quantity of 2 prints as "2.000", but 0.5 prints as ".500" because
                // "#" drops a leading zero.
                facturaDetalle.Cantidad = ((decimal)(facturaItem.Cantidad)).ToString("#.000",
                    System.Globalization.CultureInfo.InvariantCulture);
                facturaDetalle.UnidadMedida =
                    (UnidadMedidaType)Enum.Parse(typeof(UnidadMedidaType), unidadMedidaCodigo);
                facturaDetalle.UnidadMedidaComercial = unidadMedidaCodigo;
                facturaDetalle.Detalle = detalle;
                facturaDetalle.PrecioUnitario = Math.Round((decimal)(facturaItem.PrecioSinImpuesto), 5).ToString("#.00000",
                    System.Globalization.CultureInfo.InvariantCulture);

                // MontoTotal is the gross amount before discount, while SubTotal below has the
                // discount already taken off.
                facturaDetalle.MontoTotal = Math.Round(subTotal, 5).ToString("#.00000",
                    System.Globalization.CultureInfo.InvariantCulture);

                // The discount element is created only for a positive amount, so a null or zero
                // discount leaves Descuento unset.
                if (facturaItem.DescuentoMonto != null && ((decimal)facturaItem.DescuentoMonto) > 0)
                {
                    facturaDetalle.Descuento = new DescuentoTypeND[]
                    {
                        new DescuentoTypeND
                        {
                                MontoDescuento =  Math.Round((decimal)(facturaItem.DescuentoMonto), 5).ToString("#.00000",
                                                  System.Globalization.CultureInfo.InvariantCulture),

                                NaturalezaDescuento = "Descuento al cliente."
                        },
                    };
                }

                // The net tax starts as the full tax amount; only an exoneration on a taxed line
                // lowers it.
                montoImpuestoNeto = (decimal)facturaItem.TotalImpuestos;

                if (facturaItem.ImpuestoPorcentaje != null && facturaItem.ImpuestoPorcentaje != 0)
                {
                    facturaDetalle.Impuesto = HaciendaCRI_CrearXML_ImpuestoNotaDebitoV4_3(facturaItem).ToArray();
                    if (facturaItem.ExoneracionPorcentaje > 0)
                    {
                        // At exactly 100 percent the net tax is set to zero outright, without
                        // using the stored exoneration amount.
                        if (facturaItem.ExoneracionPorcentaje == exoneracionPorcentajeCompleta)
                        {
                            facturaDetalle.ImpuestoNeto = "0";
                            facturaDetalle.ImpuestoNetoSpecified = true;
                            montoImpuestoNeto = 0;
                        }
                        else
                        {
                            // In the partial case, with tax 24.7 and an exonerated amount of
                            // 12.35, the net tax is 12.35, and the line total below becomes 190 +
                            // 12.35 = 202.35.
                            montoImpuestoNeto =
                                Math.Round((decimal)facturaItem.TotalImpuestos - (decimal)facturaItem.ExoneracionMonto, 5);

                            facturaDetalle.ImpuestoNeto =
                                Math.Round((decimal)facturaItem.TotalImpuestos -
                                                                (decimal)facturaItem.ExoneracionMonto, 5).ToString("#.00000",
                                                                                                                      System.Globalization.CultureInfo.InvariantCulture);
                            facturaDetalle.ImpuestoNetoSpecified = true;
                        }
                    }
                }

                facturaDetalle.SubTotal = Math.Round(subTotalLinea, 5).ToString("#.00000",
                  System.Globalization.CultureInfo.InvariantCulture);

                // The line total is the discounted subtotal plus the net tax, so a full
                // exoneration leaves just the subtotal.
                facturaDetalle.MontoTotalLinea = Math.Round(subTotalLinea + montoImpuestoNeto, 5).ToString("#.00000",
                                System.Globalization.CultureInfo.InvariantCulture);

                listaFacturaDetalle.Add(facturaDetalle);

                item++;
            }

            return listaFacturaDetalle;
        }
        /// <summary>
        /// Builds one tax entry for an item, with tax code Item01, and returns a list that holds
        /// only that entry.
        /// </summary>
        private List<ImpuestoTypeND> HaciendaCRI_CrearXML_ImpuestoNotaDebitoV4_3(FacturaItem facturaItem)
        {
            var listaImpuestos = new List<ImpuestoTypeND>();

            ImpuestoTypeND impuesto;

            // Tarifa uses "#.00000", so a 13 percent rate is written as "13.00000".
            impuesto = new ImpuestoTypeND
            {
                Codigo = (ImpuestoTypeCodigoND)Enum.Parse(typeof(ImpuestoTypeCodigoND), "Item01"),

                Tarifa = (facturaItem.ImpuestoPorcentaje ?? 0).ToString("#.00000",
                    System.Globalization.CultureInfo.InvariantCulture),
                TarifaSpecified = true,

                Monto = Math.Round((decimal)(facturaItem.TotalImpuestos), 5).ToString("#.00000",
                    System.Globalization.CultureInfo.InvariantCulture),
            };

            // Maps the rate percentage to a rate code: 1, 2, 4 and 13 get 02, 03, 04 and 08. Zero,
            // and any other rate such as 8, fall back to 01.
            decimal signosPorcentajeImpuesto = facturaItem.ImpuestoPorcentaje ?? 0;
            string codigoDetalle;

            // Exento - No se aplica el impuesto.
            if (signosPorcentajeImpuesto == 0)
            {
                codigoDetalle = "01";
            }
            // Tarifa reducida - 1%.
            else if (signosPorcentajeImpuesto == 1)
            {
                codigoDetalle = "02";
            }
            // Tarifa reducida - 2%.
            else if (signosPorcentajeImpuesto == 2)
            {
                codigoDetalle = "03";
            }
            // Tarifa reducida - 4%; Transitorio.
            else if (signosPorcentajeImpuesto == 4)
            {
                codigoDetalle = "04";
            }
            // Tarifa General 13%
            else if (signosPorcentajeImpuesto == 13)
            {
                codigoDetalle = "08";
            }
            else
            {
                //El impuesto no tiene catalogo específico
                codigoDetalle = "01";
            }

            // The code is parsed into the enum by name, so "08" yields Item08.
            impuesto.CodigoTarifa =
                (ImpuestoTypeCodigoTarifaND)Enum.Parse(typeof(ImpuestoTypeCodigoTarifaND), "Item" + codigoDetalle);

            impuesto.CodigoTarifaSpecified = true;

            // Exoneration data is attached only for a positive percentage, and TipoExoneracion
            // must name an existing enum member after the "Item" prefix.
            if (facturaItem.ExoneracionPorcentaje > 0)
            {
                impuesto.Exoneracion = new ExoneracionTypeND
                {
                    TipoDocumento =
                      (ExoneracionTypeTipoDocumentoND)Enum.Parse(typeof(ExoneracionTypeTipoDocumentoND),
                        "Item" + facturaItem.TipoExoneracion),
                    NumeroDocumento = facturaItem.ExoneracionNumero,
                    NombreInstitucion = facturaItem.ExoneracionInstitucion,
                    FechaEmision = (DateTime)facturaItem.ExoneracionFechaEmision,
                    MontoExoneracion =
                      Math.Round((decimal)(facturaItem.ExoneracionMonto), 5).ToString("#.00000",
                        System.Globalization.CultureInfo.InvariantCulture),

                    PorcentajeExoneracion = ((decimal)(facturaItem.ExoneracionPorcentaje)).ToString("00"),
                };
            }

            listaImpuestos.Add(impuesto);
            return listaImpuestos;
        }
    }
}
