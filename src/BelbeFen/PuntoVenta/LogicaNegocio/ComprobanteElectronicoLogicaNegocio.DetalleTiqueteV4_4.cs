using FacturaElectronicaV_4_4;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        #region for TiqueteV4_4

        /// <summary>
        /// Creates the detail lines for an electronic ticket version 4.4 based on the provided list of invoice items.
        /// </summary>
        /// <param name="listaFacturaItems">List of invoice items containing details about each line item.</param>
        /// <returns>A list of TiqueteElectronicoLineaDetalle objects representing the detailed lines of the electronic ticket.</returns>

        private List<TiqueteElectronicoLineaDetalle> CrearDetalleTiqueteElectronicoV4_4(List<FacturaItem> listaFacturaItems)
        {
            // 100 is the only percentage treated as full exoneration. Any other positive
            // percentage takes the partial branch when ImpuestoNeto is set.
            int porcentajeExoneracion100 = 100;

            var listaDetalle = new List<TiqueteElectronicoLineaDetalle>();
            // Line numbers start at 1 and go up once per invoice item, so they follow the input
            // order.
            var numerolinea = 1;
            foreach (var facturaItem in listaFacturaItems)
            {
                var detalle = new TiqueteElectronicoLineaDetalle();

                // NumeroLinea
                detalle.NumeroLinea = numerolinea.ToString();

                // CodigoComercial
                ItemLogicaNegocio itemNegocio = new ItemLogicaNegocio();
                // The catalogue item may be null. In that case the barcode becomes "N-A" and the
                // pharmaceutical fields are skipped.
                var item = itemNegocio.Obtener(new Item() { IdItem = facturaItem.IdItem });
                string codigoBarras = item?.CodigoBarras;
                // Only null becomes "N-A"; an empty barcode stays empty. Longer barcodes keep
                // their first 20 characters, so a 24-character code loses its last 4.
                codigoBarras = (codigoBarras == null) ? "N-A" : (codigoBarras.Length > 20) ? codigoBarras.Substring(0, 20) : codigoBarras;
                // Al ser mercancia se usa el códifo de barras como Codigo
                detalle.CodigoComercial = new CodigoType[1] { new CodigoType { Tipo = (CodigoTypeTipo)Enum.Parse(typeof(CodigoTypeTipo), "Item01"), Codigo = codigoBarras } };

                // CodigoCABS
                // No se debe enviar en caso de no tener el codigo CABS
                var codigoCabys = (facturaItem.Cabys ?? "").Trim();
                // An empty CABYS gives null, so the element is left out of the XML.
                detalle.CodigoCABYS = LlenarCodigoCabys(codigoCabys);

                // Cantidad
                // Unidad de medida y detalle
                decimal cantidadMultplicarPrecio = (decimal)(facturaItem.Cantidad * facturaItem.PrecioSinImpuesto);
                // The base is rounded to 5 decimals, e.g. 3 × 1.234567 = 3.703701 → 3.70370.
                decimal baseImponible = Math.Round(cantidadMultplicarPrecio,5);
                // DescuentoMonto, TotalImpuestos and ExoneracionMonto must have values here,
                // because casting a null nullable throws InvalidOperationException. This net
                // amount becomes SubTotal and BaseImponible.
                decimal NetoMontoTotalLinea = baseImponible - Math.Round((decimal)facturaItem.DescuentoMonto,5);
                decimal ImpuestoTotalLinea = NetoMontoTotalLinea + Math.Round((decimal)facturaItem.TotalImpuestos, 5);
                decimal exoneracion = ImpuestoTotalLinea - Math.Round((decimal)facturaItem.ExoneracionMonto, 5);

                // An empty unit gives "Unid", even for services. Only a non-empty unit on a "03"
                // item becomes "Sp". facturaItem.Item must not be null.
                string unidadMedida = string.IsNullOrEmpty(facturaItem.UnidadMedida) ? "Unid" : (facturaItem.Item.TipoArticulo == "03") ? "Sp" : facturaItem.UnidadMedida;
                // Enum.Parse is case-sensitive, so lowercase spellings are mapped to the enum
                // member names, and "m2" becomes "m".
                unidadMedida = (unidadMedida == "kg") ? "Kg" : unidadMedida;
                unidadMedida = (unidadMedida == "g") ? "G" : unidadMedida;
                unidadMedida = (unidadMedida == "m2") ? "m" : unidadMedida;

                // Names shorter than 160 characters are kept and longer ones are cut to 160. An
                // empty name falls back to Comentario, which may be null and becomes "" below.
                string detalleItem = (string.IsNullOrEmpty(facturaItem.Item.Nombre) ? facturaItem.Comentario : (facturaItem.Item.Nombre.Length < 160) ? facturaItem.Item.Nombre : facturaItem.Item.Nombre.Substring(0, 160));
                // Keeps only tab, LF, CR and the non-surrogate BMP ranges that XML 1.0 allows.
                // Surrogate pairs are removed, so characters outside the BMP disappear. Stripping
                // runs after truncation, so the text can end up under 160 characters.
                string regex = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD]";
                detalleItem = Regex.Replace(detalleItem ?? "", regex, "");
                detalle.Cantidad = (decimal)facturaItem.Cantidad;
                // Enum.Parse throws ArgumentException for a unit that is not a UnidadMedidaType
                // member. The same text is also sent as UnidadMedidaComercial.
                detalle.UnidadMedida = (UnidadMedidaType)Enum.Parse(typeof(UnidadMedidaType), unidadMedida);
                detalle.UnidadMedidaComercial = unidadMedida;
                detalle.Detalle = detalleItem;

                /* Medicamentos
                 * 2.1 Agregar obligatoriedad de Registro de Medicamento y Forma Farmacéutica conforme con los cambios técnicos contenidos en la RTG (Ministerio de Hacienda
                 * Por motivo de que no se pueden hacer pareados de expresiones XPath 2020 en los JSON Schemas
                 * se opta por esta opción. En 2025 se debe convertir en “FORZOSO” para todos los casos (2024 a 2025).
                 */
                if (DateTime.Now > new DateTime(2024, 12, 31) && item != null)
                {
                    // Each field is set only when it has text; otherwise its element is omitted.
                    if (!string.IsNullOrEmpty(item.FormaFarmaceutica))
                    {
                        detalle.FormaFarmaceutica = item.FormaFarmaceutica;
                    }

                    if (!string.IsNullOrEmpty(item.RegistroMedicamento))
                    {
                        detalle.RegistroMedicamento = item.RegistroMedicamento;
                    }
                }

                // PrecioUnitario
                detalle.PrecioUnitario = Math.Round((decimal)facturaItem.PrecioSinImpuesto,5);

                // MontoTotal
                detalle.MontoTotal = Math.Round(cantidadMultplicarPrecio, 5);

                //Descuento                
                facturaItem.CodigoDescuento = string.IsNullOrEmpty(facturaItem.CodigoDescuento) ? "06" : facturaItem.CodigoDescuento;

                // CodigoDescuento was defaulted to "06" just above and written back to
                // facturaItem. The Descuento element exists only for a positive amount. Null or
                // zero leaves it null, which also skips the assumed-tax block.
                if (facturaItem.DescuentoMonto != null)
                {
                    if (facturaItem.DescuentoMonto > decimal.Zero)
                    {
                        detalle.Descuento = new DescuentoType[1] { new DescuentoType { MontoDescuento = Math.Round((decimal)facturaItem.DescuentoMonto, 5), CodigoDescuento = (CodigoDescuentoType)Enum.Parse(typeof(CodigoDescuentoType), "Item" + facturaItem.CodigoDescuento), NaturalezaDescuento = "Descuento al cliente." } };
                    }
                }

                //Impuesto
                detalle.Impuesto = DetalleImpuestoTiqueteV4_4(facturaItem).ToArray();

                // Impuesto Asumido por el Emisor
                {
                    // The assumed tax applies only when there is a discount coded "01" or "03". It
                    // then equals the whole tax of the line, including the add-back from
                    // DetalleImpuestoTiqueteV4_4. With no discount element the field is never
                    // assigned.
                    decimal impuestoAsumidoEmisorFabrica = 0;

                    if (detalle.Descuento != null)
                    {
                        if (facturaItem.CodigoDescuento == "01" || facturaItem.CodigoDescuento == "03")
                        {
                            foreach (ImpuestoType impuesto in detalle.Impuesto)
                            {
                                impuestoAsumidoEmisorFabrica += impuesto.Monto;
                            }
                        }

                        detalle.ImpuestoAsumidoEmisorFabrica = impuestoAsumidoEmisorFabrica; //Cuando es Plataforma de Pago y corresponde apica el impuesto acá 
                    }
                }

                // Impuesto Neto por Línea
                decimal ImpuestoNetoSum = 0;

                // Net tax is the tax sum minus the assumed tax, so for discount codes "01"/"03" it
                // comes to 0.
                foreach (ImpuestoType impuesto in detalle.Impuesto)
                {
                    ImpuestoNetoSum += impuesto.Monto;
                }

                ImpuestoNetoSum -= detalle.ImpuestoAsumidoEmisorFabrica;

                // A null percentage fails both comparisons and takes the else branch. For a
                // partial exoneration the net tax is TotalImpuestos − ExoneracionMonto, e.g. 13.00
                // − 6.50 = 6.50.
                if (facturaItem.ExoneracionPorcentaje > 0 && facturaItem.ExoneracionPorcentaje != porcentajeExoneracion100) // Exonerado Parcial
                {
                    detalle.ImpuestoNeto = Math.Round((decimal)facturaItem.TotalImpuestos - (decimal)facturaItem.ExoneracionMonto,5);
                    ImpuestoNetoSum = detalle.ImpuestoNeto;
                }
                else if (facturaItem.ExoneracionPorcentaje == porcentajeExoneracion100) // Totalmente exonerado
                {
                    // Full exoneration forces zero net tax, whatever amounts are stored.
                    detalle.ImpuestoNeto = decimal.Zero;
                    ImpuestoNetoSum = detalle.ImpuestoNeto;
                }
                else
                {
                    detalle.ImpuestoNeto = ImpuestoNetoSum;
                }

                //sub total
                detalle.SubTotal = Math.Round(NetoMontoTotalLinea,5);
                // BaseImponible is always the amount after discount.
                detalle.BaseImponible = detalle.SubTotal;

                // Neto Monto Total Lineal
                var detalleMontoTotalLinea = detalle.SubTotal + ImpuestoNetoSum;
                // Example: SubTotal 3.70370 + net tax 0.48148 = 4.18518.
                detalle.MontoTotalLinea = Math.Round(detalleMontoTotalLinea, 5);

                // NumeroLinea
                listaDetalle.Add(detalle);
                numerolinea++;
            }

            return listaDetalle;
        }

        /// <summary>
        /// Generates a list of ImpuestoType objects based on the provided FacturaItem for electronic ticket version 4.4 detail tax.
        /// </summary>
        /// <param name="facturaItem">The FacturaItem containing tax information.</param>
        /// <returns>A list of ImpuestoType objects representing tax details.</returns>

        private List<ImpuestoType> DetalleImpuestoTiqueteV4_4(FacturaItem facturaItem)
        {
            // With discount code "01" or "03", discount × rate% is added to the tax amount. For
            // example, a discount of 10.00 at 13% adds 1.30. A null discount or rate counts as 0.
            decimal impuestoAsumidoEmisorFabrica = 0; // Si se Exonera por Medio de Uso Plataforma de pagos electronica
            if (facturaItem.CodigoDescuento == "01" || facturaItem.CodigoDescuento == "03")
            {
                impuestoAsumidoEmisorFabrica = ((facturaItem.DescuentoMonto ?? decimal.Zero) * ((facturaItem.ImpuestoPorcentaje ?? decimal.Zero) / 100));
            }

            var detalleImpuesto = new List<ImpuestoType>();
            ImpuestoType impuestoType;

            // Each line gets exactly one tax entry. Enum.Parse throws for an unknown
            // CodigoImpuesto or TarifaImpuesto, and TotalImpuestos must have a value.
            impuestoType = new ImpuestoType
            {
                Codigo = (CodigoImpuestoType)Enum.Parse(typeof(CodigoImpuestoType), "Item" + facturaItem.CodigoImpuesto),
                Tarifa = facturaItem.ImpuestoPorcentaje ?? decimal.Zero,
                TarifaSpecified = true,
                Monto = Math.Round((decimal)facturaItem.TotalImpuestos + impuestoAsumidoEmisorFabrica, 5),
                CodigoTarifaIVA = (CodigoTarifaIVAType)Enum.Parse(typeof(CodigoTarifaIVAType), "Item" + facturaItem.TarifaImpuesto),
                CodigoTarifaIVASpecified = true
            };

            // Only a positive percentage adds Exoneracion. ExoneracionFechaEmision and
            // ExoneracionMonto must then have values, or .Value and the cast throw.
            if (facturaItem.ExoneracionPorcentaje != null && facturaItem.ExoneracionPorcentaje > decimal.Zero)
            {
                impuestoType.Exoneracion = new ExoneracionType
                {
                    TipoDocumentoEX1 = (TipoExoneracionType)Enum.Parse(typeof(TipoExoneracionType), "Item" + facturaItem.TipoExoneracion),
                    NumeroDocumento = facturaItem.ExoneracionNumero,
                    FechaEmisionEX = facturaItem.ExoneracionFechaEmision.Value,
                    MontoExoneracion = Math.Round((decimal)facturaItem.ExoneracionMonto,5),
                    TarifaExonerada = (decimal)facturaItem.ExoneracionPorcentaje
                };

                // Math.Round on a decimal rounds half to even, so 5.6 → "6" and 2.5 → "2". A null
                // value leaves the field unset.
                if (facturaItem.ExoneracionArticulo != null)
                    impuestoType.Exoneracion.Articulo = Math.Round((decimal)facturaItem.ExoneracionArticulo, 0).ToString() ?? "";

                if (facturaItem.ExoneracionInciso != null)
                    impuestoType.Exoneracion.Inciso = Math.Round((decimal)facturaItem.ExoneracionInciso, 0).ToString() ?? "";
            }

            detalleImpuesto.Add(impuestoType);

            return detalleImpuesto;
        }

        #endregion
    }
}
