/*
 * Turns a list of invoice items into the numbered detail lines of an electronic ticket, one line
 * per item in list order. For each item it looks up the stored item record for its barcode and
 * pharmaceutical data, and it cleans the description text. It computes amounts rounded to five
 * decimals and, when the item carries a nonzero tax rate, attaches a single tax entry built by
 * DetalleImpuestoTiqueteV4_3. That entry holds the rate code and any exoneration data, and the
 * line's net tax and total then depend on the exoneration percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.AccesoDatos;
using System.Net.Http;
using System.Net.Http.Headers;
using FacturaElectronicaV_4_3;




namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Line numbers start at 1 and rise by one per item. Each item must have Cantidad,
        /// PrecioSinImpuesto, DescuentoMonto, TotalImpuestos and ExoneracionMonto set, since
        /// calling .Value on an empty nullable throws InvalidOperationException.
        /// </summary>
        private List<TiqueteElectronicoLineaDetalle> CrearDetalleTiqueteElectronicoV4_3(List<FacturaItem> listaFacturaItems)
        {
            int Exoneracion100 = 100;

            var detalleServicio = new List<TiqueteElectronicoLineaDetalle>();
            int lineaCodigo = 1;
            foreach (var x in listaFacturaItems)
            {

                var linea = new TiqueteElectronicoLineaDetalle();
                linea.NumeroLinea = lineaCodigo.ToString();

                var itemNegocio = new ItemLogicaNegocio();
                var item = itemNegocio.Obtener(new Item { IdItem = x.IdItem });

                string CodigoBarras = item?.CodigoBarras;
                // A missing barcode becomes "N-A", and one longer than 20 characters is cut to its
                // first 20.
                CodigoBarras = CodigoBarras == null ? "N-A" : (CodigoBarras.Length > 20 ? CodigoBarras.Substring(0, 20) : CodigoBarras);

                linea.CodigoComercial = new CodigoTypeT[] {
                   new CodigoTypeT {
                        Tipo = (CodigoTypeTipoT) Enum.Parse(typeof(CodigoTypeTipoT), "Item01"), //01-Codigo Vendedor / 02-Codigo Comprador
                        Codigo = CodigoBarras
                    }
                };
                // A null Cabys code is passed on as an empty string.
                linea.Codigo = LlenarCodigoCabys((x.Cabys ?? "").Trim());
                // Example: quantity 2 at price 1000 with discount 100 gives montoTotal 2000 and
                // subTotal 1900.
                decimal montoTotal = Math.Round(x.Cantidad.Value * x.PrecioSinImpuesto.Value, 5);
                decimal subTotal = Math.Round(montoTotal, 5) - Math.Round(x.DescuentoMonto.Value, 5);
                decimal totalInpuesto = subTotal + Math.Round(x.TotalImpuestos.Value, 5) - Math.Round(x.ExoneracionMonto.Value, 5);

                // An empty unit falls back to "Unid", and article type "03" forces "Sp". Whatever
                // results must be a member name of UnidadMedidaType, or Enum.Parse below throws
                // ArgumentException.
                var UnidadMedidaComercial = string.IsNullOrEmpty(x.UnidadMedida) ? "Unid" : x.Item.TipoArticulo == "03" ? "Sp" : x.UnidadMedida;
                // The item name is used when present, truncated to 160 characters; otherwise the
                // item's comment is used.
                var detalle = string.IsNullOrEmpty(x.Item.Nombre) ? x.Comentario : x.Item.Nombre.Length < 160 ? x.Item.Nombre : x.Item.Nombre.Substring(0, 160);

                // Define the regex to match characters not allowed in the XML encoding
                string invalidCharsLogicaPattern = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";

                // Replace the invalid characters with an empty string
                detalle = System.Text.RegularExpressions.Regex.Replace(detalle ?? "", invalidCharsLogicaPattern, "");

                linea.Cantidad = x.Cantidad.Value;
                linea.UnidadMedida = (UnidadMedidaType) Enum.Parse(typeof(UnidadMedidaType), UnidadMedidaComercial); ;
                linea.UnidadMedidaComercial = UnidadMedidaComercial;
                linea.Detalle = detalle;
                // Pharmaceutical fields are copied only after the cutoff date in the condition and
                // only when the item lookup found a record. Empty values are left unset.
                if (DateTime.Now > new DateTime(2024, 12, 31) && item != null)
                {
                    if (!String.IsNullOrEmpty(item.FormaFarmaceutica))
                    {
                        linea.FormaFarmaceutica = item.FormaFarmaceutica;
                    }
                    if (!String.IsNullOrEmpty(item.RegistroMedicamento))
                    {
                        linea.RegistroMedicamento = item.RegistroMedicamento;
                    }
                }
                linea.PrecioUnitario = Math.Round(x.PrecioSinImpuesto.Value, 5);
                linea.MontoTotal = Math.Round(montoTotal, 5);
                // A discount element is written only for a positive discount.
                if (x.DescuentoMonto.HasValue && x.DescuentoMonto.Value > 0)
                {
                    linea.Descuento = new DescuentoTypeT[] {
                        new DescuentoTypeT {
                            MontoDescuento = Math.Round(x.DescuentoMonto.Value, 5),
                            NaturalezaDescuento = "Descuento al cliente."
                        }
                    };
                }

                // Without an applicable exoneration, the line total uses the full TotalImpuestos.
                var impuestoNeto = x.TotalImpuestos.Value;
                // A null or zero rate produces no tax element at all.
                if (x.ImpuestoPorcentaje != null && x.ImpuestoPorcentaje != 0)
                {
                    linea.Impuesto = DetalleImpuestoTiqueteV4_3(x).ToArray();
                    if (x.ExoneracionPorcentaje > 0)
                    {
                        // A 100% exoneration forces net tax to 0 regardless of the amounts.
                        if (x.ExoneracionPorcentaje == Exoneracion100)
                        {
                            linea.ImpuestoNeto = 0;
                            linea.ImpuestoNetoSpecified = true;
                        }
                        else
                        {
                            // Example: tax 247 with an exoneration of 123.5 gives net tax 123.5.
                            linea.ImpuestoNeto = Math.Round((decimal)(x.TotalImpuestos - x.ExoneracionMonto), 5);
                            linea.ImpuestoNetoSpecified = true;
                        }
                        impuestoNeto = linea.ImpuestoNeto;
                    }
                }
                linea.SubTotal = Math.Round(subTotal, 5);
                // Continuing the examples, 1900 + 247 = 2147 without an exoneration, or 1900 +
                // 123.5 = 2023.5 with the 50% one.
                linea.MontoTotalLinea = Math.Round(linea.SubTotal + impuestoNeto, 5);

                detalleServicio.Add(linea);
                lineaCodigo = lineaCodigo + 1;
            }
            return detalleServicio;
        }

        /// <summary>
        /// Builds a one-element list holding the tax entry for an item, with its rate, amount, rate
        /// code and optional exoneration. Enum values are resolved by name as "Item" followed by a
        /// two-digit code.
        /// </summary>
        private List<ImpuestoTypeT> DetalleImpuestoTiqueteV4_3(FacturaItem facturaItem)
        {
            List<ImpuestoTypeT> listadoimpuesto_ = new List<ImpuestoTypeT>();
            ImpuestoTypeT impuesto = new ImpuestoTypeT
            {
                Codigo = (ImpuestoTypeCodigoT) Enum.Parse(typeof(ImpuestoTypeCodigoT), "Item01"), //01-IVA / 07-IVA Diferenciado de Instituciones
                Tarifa = facturaItem.ImpuestoPorcentaje ?? 0,
                TarifaSpecified = true,
                Monto = Math.Round(facturaItem.TotalImpuestos.Value, 5),
            };

            #region Codigo Tarifa
            var tarifa = facturaItem.ImpuestoPorcentaje ?? 0;
            string codigoITarifaSC = "";
            // Maps the percentage to a rate code; for example, 13 gives "08", which resolves to
            // Item08. Any rate not listed, such as 10, falls to "01".
            switch (tarifa)
            {
                case 0:
                    codigoITarifaSC = "01"; //01-Tarifa 0% (Exento)
                    break;
                case 1:
                    codigoITarifaSC = "02"; //02-Tarifa reducida 1%
                    break;
                case 2:
                    codigoITarifaSC = "03"; //03-Tarifa reducida 2%
                    break;
                case 4:
                    codigoITarifaSC = "04"; //04-Tarifa reducida 4%
                    break;
                case 13:
                    codigoITarifaSC = "08"; //08-Tarifa general 13%
                    break;
                case 8:
                    codigoITarifaSC = "07"; //07-Tarifa transitoria 8%
                    break;
                default:
                    codigoITarifaSC = "01"; //01-Tarifa 0% (Exento)
                    break;
            }

            impuesto.CodigoTarifa = (ImpuestoTypeCodigoTarifaT)Enum.Parse(typeof(ImpuestoTypeCodigoTarifaT), "Item" + codigoITarifaSC);
            impuesto.CodigoTarifaSpecified = true;
            #endregion

            #region Exoneracion
            // Exoneration data is added only for a positive percentage. In that case
            // ExoneracionFechaEmision and ExoneracionMonto must have values, and TipoExoneracion
            // must form a valid enum name such as "Item01".
            if (facturaItem.ExoneracionPorcentaje > 0)
            {
                impuesto.Exoneracion = new ExoneracionTypeT();
                impuesto.Exoneracion.TipoDocumento = (ExoneracionTypeTipoDocumentoT)Enum.Parse(typeof(ExoneracionTypeTipoDocumentoT), "Item" + facturaItem.TipoExoneracion); //01-Autorizado por Ley Especial, 99-Otros
                impuesto.Exoneracion.NumeroDocumento = facturaItem.ExoneracionNumero;
                impuesto.Exoneracion.NombreInstitucion = facturaItem.ExoneracionInstitucion;
                impuesto.Exoneracion.FechaEmision = facturaItem.ExoneracionFechaEmision.Value;
                impuesto.Exoneracion.MontoExoneracion = Math.Round(facturaItem.ExoneracionMonto.Value, 5);
                // The "00" format pads to two digits, so 5 becomes "05" and 50 stays "50".
                impuesto.Exoneracion.PorcentajeExoneracion = facturaItem.ExoneracionPorcentaje.Value.ToString("00");
            }
            #endregion
            listadoimpuesto_.Add(impuesto);
            return listadoimpuesto_;
        }
    }
}
