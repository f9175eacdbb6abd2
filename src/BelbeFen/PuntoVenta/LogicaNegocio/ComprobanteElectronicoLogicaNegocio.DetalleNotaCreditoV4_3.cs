/*
 * Turns a credit note's invoice items into the ordered detail lines of the 4.3 electronic schema,
 * one line per item. Each item's stored catalog record is looked up for its barcode and
 * pharmaceutical data, its amounts are rounded to five decimals, and all of them are written as
 * invariant-culture strings. For items with a non-zero tax rate, the detail method calls the tax
 * method. That method builds the single VAT node, maps the percentage to a rate code and attaches
 * any exoneration.
 */
using System.Windows.Forms;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Globalization;
using System.Collections.Generic;
using ActiveUp.Net.Mail;
using System.Net.Http;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Transactions;
using LogicaNegocios;
using System.Linq;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        #region V_4_3
        /// <summary>
        /// Returns one detail line per input item, in input order; an empty input list yields an
        /// empty list.
        /// </summary>
        private List<FacturaElectronicaV_4_3.NotaCreditoElectronicaLineaDetalle> HaciendaCRI_CrearXML_DetalleNotaCreditoV4_3(List<FacturaItem> listaFacturaItems)
        {

            // Compared with the exoneration percentage: a 100 percent exoneration zeroes the net
            // tax instead of subtracting an amount.
            int CODIGOTARIFAEXONERADO = 100;
            List<FacturaElectronicaV_4_3.NotaCreditoElectronicaLineaDetalle> listaDetalleFactura = new List<FacturaElectronicaV_4_3.NotaCreditoElectronicaLineaDetalle>();

            // Line numbers are consecutive and start at 1, matching the item positions.
            int lineaNumero = 1;
            foreach (FacturaItem facturaItem in listaFacturaItems)
            {
                FacturaElectronicaV_4_3.NotaCreditoElectronicaLineaDetalle facturaElectronicaLineaDetalle = new FacturaElectronicaV_4_3.NotaCreditoElectronicaLineaDetalle();

                facturaElectronicaLineaDetalle.NumeroLinea = lineaNumero.ToString();

                #region DETALLECODIGOCOMERCIAL

                ItemLogicaNegocio itemLogicaNegocio = new ItemLogicaNegocio();

                // The lookup may find nothing; later reads of this record use null checks so a
                // missing item still produces a line.
                Item item = itemLogicaNegocio.Obtener(new Item { IdItem = facturaItem.IdItem });

                string codigoBarra = item?.CodigoBarras;
                // A missing barcode becomes an empty code, and longer ones keep only their first
                // 20 characters.
                codigoBarra = codigoBarra == null ? "" : codigoBarra.Length > 20 ? codigoBarra.Substring(0, 20) : codigoBarra;

                string tipoArticulo = string.IsNullOrEmpty(facturaItem.TipoArticulo) ? "01" : facturaItem.TipoArticulo;
                facturaElectronicaLineaDetalle.CodigoComercial = new FacturaElectronicaV_4_3.CodigoTypeNC[] { 
                        new FacturaElectronicaV_4_3.CodigoTypeNC { 
                            // The enum member name is built by prefixing "Item" to the type code,
                            // so an unknown code makes Enum.Parse throw.
                            Tipo = (FacturaElectronicaV_4_3.CodigoTypeTipo)Enum.Parse(typeof(FacturaElectronicaV_4_3.CodigoTypeTipo), "Item" + tipoArticulo), 
                            
                            Codigo = codigoBarra
                            }  
                        };


                facturaElectronicaLineaDetalle.Codigo = LlenarCodigoCabys((facturaItem.Cabys != null ? facturaItem.Cabys : "").Trim()); //24/10/2023 CODIGO CABYS,


                #endregion

                #region Calculo de Montos
                // For example, quantity 2 at 1000.123456 gives 2000.24691, and a discount of 100
                // leaves a subtotal of 1900.24691.
                decimal montoTotal = Math.Round((decimal)(facturaItem.Cantidad * facturaItem.PrecioSinImpuesto), 5);
                decimal subTotal = Math.Round(montoTotal, 5) - Math.Round((decimal)facturaItem.DescuentoMonto, 5);
                decimal impuestoNeto = subTotal + Math.Round((decimal)facturaItem.TotalImpuestos, 5);
                decimal montoTotalLinea = impuestoNeto - Math.Round((decimal)facturaItem.ExoneracionMonto, 5);
                #endregion

                #region Unidad de medida 

                // An empty unit becomes "Unid"; otherwise a catalog type of "03" forces "Sp"
                // whatever unit was stored. This checks facturaItem.Item, not the looked-up
                // record.
                string unidadMedidaComercialCodigo = string.IsNullOrEmpty(facturaItem.UnidadMedida) ? "Unid" : facturaItem.Item.TipoArticulo == "03" ? "Sp" : facturaItem.UnidadMedida;
                // An empty item name falls back to the line comment; names of 160 characters or
                // more are cut to the first 160.
                string itemNombre = string.IsNullOrEmpty(facturaItem.Item.Nombre) ? facturaItem.Comentario : facturaItem.Item.Nombre.Length < 160 ? facturaItem.Item.Nombre : facturaItem.Item.Nombre.Substring(0, 160);


                #endregion
                #region Remover Caracteres

                // The negated class removes control characters other than tab, line feed and
                // carriage return, plus U+FFFE and U+FFFF, keeping surrogate pairs intact.
                string patron = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
                // A null name, for example from a null comment, becomes an empty string before the
                // regex runs.
                itemNombre = Regex.Replace(itemNombre ?? "", patron, "");
                #endregion

                #region Carpeta Nacional
                // The "#.000" format drops the leading zero, so 0.5 is written as ".500" and 2 as
                // "2.000".
                facturaElectronicaLineaDetalle.Cantidad = ((decimal)facturaItem.Cantidad).ToString("#.000", CultureInfo.InvariantCulture);

                // The unit text must match a unit enum member name exactly, or Enum.Parse throws.
                facturaElectronicaLineaDetalle.UnidadMedida = (FacturaElectronicaV_4_3.UnidadMedidaType)Enum.Parse(typeof(FacturaElectronicaV_4_3.UnidadMedidaType), unidadMedidaComercialCodigo);
                facturaElectronicaLineaDetalle.UnidadMedidaComercial = unidadMedidaComercialCodigo;
                facturaElectronicaLineaDetalle.Detalle = itemNombre;

                // Pharmaceutical fields are filled only after the hard-coded cutoff, and only when
                // the catalog record was found; empty values leave them unset.
                if (DateTime.Now > new DateTime(2024, 12, 31) && item != null)
                {

                    if (!string.IsNullOrEmpty(item.FormaFarmaceutica))
                    {
                        facturaElectronicaLineaDetalle.FormaFarmaceutica = item.FormaFarmaceutica;
                    }

                    if (!string.IsNullOrEmpty(item.RegistroMedicamento))
                    {
                        facturaElectronicaLineaDetalle.RegistroMedicamento = item.RegistroMedicamento;
                    }
                }

                #endregion


                #region MONTOS
                // Five-decimal rounding with the invariant culture always writes a period as the
                // decimal separator.
                facturaElectronicaLineaDetalle.PrecioUnitario = Math.Round((decimal)facturaItem.PrecioSinImpuesto, 5).ToString("#.00000", CultureInfo.InvariantCulture);
                facturaElectronicaLineaDetalle.MontoTotal = Math.Round(montoTotal, 5).ToString("#.00000", CultureInfo.InvariantCulture);

                // A null or zero discount leaves out the discount node entirely.
                if (facturaItem.DescuentoMonto != null && (decimal)facturaItem.DescuentoMonto > 0)
                {

                    facturaElectronicaLineaDetalle.Descuento = new FacturaElectronicaV_4_3.DescuentoTypeNC[] {
                    new FacturaElectronicaV_4_3.DescuentoTypeNC { 
                        MontoDescuento = Math.Round((decimal)facturaItem.DescuentoMonto, 5).ToString("#.00000",CultureInfo.InvariantCulture),
                        NaturalezaDescuento = "Descuento al cliente."
                    }   };
                }
                // Starts as the gross tax and is replaced by the net tax when an exoneration
                // applies; the line total is based on it.
                decimal TotalImpuestos = (decimal)facturaItem.TotalImpuestos;

                // Items with a null or zero rate get neither a tax node nor a net tax, and their
                // line total equals the subtotal.
                if (facturaItem.ImpuestoPorcentaje != null && facturaItem.ImpuestoPorcentaje != 0)
                {
                    facturaElectronicaLineaDetalle.Impuesto = HaciendaCRI_CrearXML_ImpuestoNotaCreditoV4_3(facturaItem).ToArray();

                    if (facturaItem.ExoneracionPorcentaje > 0)
                    {
                        // With full exoneration, the net tax is written as "0" and nothing is
                        // added to the line total.
                        if ((decimal)facturaItem.ExoneracionPorcentaje == CODIGOTARIFAEXONERADO)
                        {
                            facturaElectronicaLineaDetalle.ImpuestoNeto = "0";
                            facturaElectronicaLineaDetalle.ImpuestoNetoSpecified = true;
                            TotalImpuestos = 0;
                        }
                        else
                        {
                            // Partial exoneration: a tax of 130 with 65 exonerated gives a net tax
                            // of 65.00000.
                            TotalImpuestos = Math.Round((decimal)facturaItem.TotalImpuestos - (decimal)facturaItem.ExoneracionMonto, 5);

                            facturaElectronicaLineaDetalle.ImpuestoNeto = Math.Round((decimal)facturaItem.TotalImpuestos - (decimal)facturaItem.ExoneracionMonto, 5).ToString("#.00000", CultureInfo.InvariantCulture);
                            facturaElectronicaLineaDetalle.ImpuestoNetoSpecified = true;
                        }
                    }
                }

                facturaElectronicaLineaDetalle.SubTotal = Math.Round(subTotal, 5).ToString("#.00000", CultureInfo.InvariantCulture);
                // Continuing the example above, subtotal 1900.24691 plus a net tax of 247.03210 is
                // written as 2147.27901.
                facturaElectronicaLineaDetalle.MontoTotalLinea = Math.Round((subTotal + TotalImpuestos), 5).ToString("#.00000", CultureInfo.InvariantCulture);
                #endregion

                listaDetalleFactura.Add(facturaElectronicaLineaDetalle);
                lineaNumero++;
            }

            return listaDetalleFactura;
        }

        /// <summary>
        /// Always returns a list with exactly one VAT entry, which is code "01" with the "Item"
        /// prefix.
        /// </summary>
        private List<FacturaElectronicaV_4_3.ImpuestoTypeNC> HaciendaCRI_CrearXML_ImpuestoNotaCreditoV4_3(FacturaItem facturaItem)
        {
            List<FacturaElectronicaV_4_3.ImpuestoTypeNC> listaImpuestos = new List<FacturaElectronicaV_4_3.ImpuestoTypeNC>();
            FacturaElectronicaV_4_3.ImpuestoTypeNC impuesto = new FacturaElectronicaV_4_3.ImpuestoTypeNC
            {
                Codigo = (FacturaElectronicaV_4_3.ImpuestoTypeCodigoNC)Enum.Parse(typeof(FacturaElectronicaV_4_3.ImpuestoTypeCodigoNC), "Item" + "01") //IMPUESTO AL VALOR AGREGADO
            };

            // A null percentage is written as a zero rate, which the format renders as ".00000".
            impuesto.Tarifa = (facturaItem.ImpuestoPorcentaje != null ? (decimal)facturaItem.ImpuestoPorcentaje : 0).ToString("#.00000", CultureInfo.InvariantCulture);
            impuesto.TarifaSpecified = true;

            // This is the gross tax amount; any exoneration is reported separately below.
            impuesto.Monto = Math.Round((decimal)facturaItem.TotalImpuestos, 5).ToString("#.00000", CultureInfo.InvariantCulture);

            decimal impuestoPorcentaje = facturaItem.ImpuestoPorcentaje != null ? (decimal)facturaItem.ImpuestoPorcentaje : 0;

            String codigoTarifa = "";

            // Decimal equality compares values, so 13.00 matches case 13. Any unlisted percentage,
            // such as 10, falls back to code "01".
            switch (impuestoPorcentaje)
            {
                case 0:
                    codigoTarifa = "01"; //Tarifa 0
                    break;
                case 1:
                    codigoTarifa = "02";
                    break;
                case 2:
                    codigoTarifa = "03";
                    break;
                case 4:
                    codigoTarifa = "04";
                    break;
                case 8:
                    codigoTarifa = "07"; //IVA de 8%
                    break;
                case 13:
                    codigoTarifa = "08"; //Tarifa 13%
                    break;
                default:
                    codigoTarifa = "01"; //Tarifa 0
                    break;
            }

            impuesto.CodigoTarifa = (FacturaElectronicaV_4_3.ImpuestoTypeCodigoTarifaNC)Enum.Parse(typeof(FacturaElectronicaV_4_3.ImpuestoTypeCodigoTarifaNC), "Item" + codigoTarifa);
            impuesto.CodigoTarifaSpecified = true;

            // The exoneration node is attached only for a positive percentage, the same condition
            // the detail method uses to compute the net tax.
            if (facturaItem.ExoneracionPorcentaje > 0)
            {
                impuesto.Exoneracion = new FacturaElectronicaV_4_3.ExoneracionTypeNC();

                // The exoneration type code must also match an enum member once it is prefixed
                // with "Item", and the emission date must be present for the cast.
                impuesto.Exoneracion.TipoDocumento = (FacturaElectronicaV_4_3.ExoneracionTypeTipoDocumentoNC)Enum.Parse(typeof(FacturaElectronicaV_4_3.ExoneracionTypeTipoDocumentoNC), "Item" + facturaItem.TipoExoneracion);
                impuesto.Exoneracion.NumeroDocumento = facturaItem.ExoneracionNumero;
                impuesto.Exoneracion.NombreInstitucion = facturaItem.ExoneracionInstitucion;
                impuesto.Exoneracion.FechaEmision = (DateTime)facturaItem.ExoneracionFechaEmision;
                impuesto.Exoneracion.MontoExoneracion = Math.Round((decimal)facturaItem.ExoneracionMonto, 5).ToString("#.00000", CultureInfo.InvariantCulture);
                // The "00" format pads to two digits and drops decimals, so 5 becomes "05" and 100
                // stays "100".
                impuesto.Exoneracion.PorcentajeExoneracion = ((decimal)facturaItem.ExoneracionPorcentaje).ToString("00");
            }

            listaImpuestos.Add(impuesto);

            return listaImpuestos;
        }

        #endregion


    }
}
