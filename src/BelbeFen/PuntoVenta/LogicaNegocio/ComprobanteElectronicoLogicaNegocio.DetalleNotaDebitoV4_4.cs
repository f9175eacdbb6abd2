/*
 * Turns a list of invoice items into the line details of a version 4.4 debit note. For each item,
 * the main method looks up the stored item record, fills in its codes, unit, description and
 * amounts, and then asks the second method to build the tax entry. From that tax entry it works
 * out the tax the issuer takes on, the net tax and the line total. The default discount code
 * written onto each item must be in place before the tax method runs, because both methods branch
 * on it.
 */
using AccesoDatos;
using Entidades;
using FirmaXadesNet;
using BelbeFen.PuntoVenta.Entidades;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Web;
using System.Xml.Schema;
using System.Xml.Serialization;
using Comun;
using System.Web.Script.Serialization;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Lines are numbered in the order of the input list, starting at 1. An empty list gives an
        /// empty result.
        /// </summary>
        private List<FacturaElectronicaV_4_4.NotaDebitoElectronicaLineaDetalle> HaciendaCRI_CrearXML_DetalleNotaDebitoV4_4(List<BelbeFen.PuntoVenta.Entidades.FacturaItem> listaFacturaItems)
        {
            int ResolucionIVACien = 100;

            var listaDetalleFactura = new List<FacturaElectronicaV_4_4.NotaDebitoElectronicaLineaDetalle>();

            int lineaFacturaItem = 1;

            foreach (var facturaItem in listaFacturaItems)
            {
                var detalleFactura = new FacturaElectronicaV_4_4.NotaDebitoElectronicaLineaDetalle();
                detalleFactura.NumeroLinea = lineaFacturaItem.ToString();

                ItemLogicaNegocio LogicaNegocioItem = new ItemLogicaNegocio();
                // Looks up the stored item for each line. The result may be null, so later reads
                // of it are guarded.
                var Item = LogicaNegocioItem.Obtener(new Item { IdItem = facturaItem.IdItem });

                var Codigo = (Item?.CodigoBarras ?? "");
                // Commercial codes are cut to their first 20 characters.
                Codigo = Codigo == null ? "" : Codigo.Length > 20 ? Codigo.Substring(0, 20) : Codigo;
                var tipoArticulo = string.IsNullOrEmpty(facturaItem.TipoArticulo) ? "01" : facturaItem.TipoArticulo;

                detalleFactura.CodigoComercial = new FacturaElectronicaV_4_4.CodigoTypeND[]
                            {
                                new FacturaElectronicaV_4_4.CodigoTypeND()
                                {
                                    // Enum.Parse throws when "Item" plus the type code matches no
                                    // enum member, so the article type must be a known code. It
                                    // defaults to "01" when empty.
                                    Tipo = (FacturaElectronicaV_4_4.CodigoTypeTipoND)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoTypeTipoND), "Item" + tipoArticulo),
                                    Codigo = Codigo
                                },
                            };

                detalleFactura.CodigoCABYS = LlenarCodigoCabys((facturaItem.Cabys ?? "").Trim());


                // Worked example: quantity 2 at price 10.123456 gives 20.246912, which rounds to
                // 20.24691. A discount of 1 then leaves a subtotal of 19.24691.
                decimal subTotalSinDescuentos = Math.Round(((decimal)facturaItem.Cantidad * (decimal)facturaItem.PrecioSinImpuesto), 5);
                decimal subTotal = Math.Round(subTotalSinDescuentos, 5) - Math.Round((decimal)facturaItem.DescuentoMonto, 5);
                decimal montoTotal = subTotal + Math.Round((decimal)facturaItem.TotalImpuestos, 5);
                decimal impuestoAcargoTercero = montoTotal - Math.Round((decimal)facturaItem.ExoneracionMonto, 5);

                // Uses "Unid" when no unit is given and "Sp" for article type "03"; otherwise it
                // keeps the item's unit. The chosen text must name a UnidadMedidaTypeND member for
                // the parse below.
                string UnidadMedida = string.IsNullOrEmpty(facturaItem.UnidadMedida) ? "Unid" : facturaItem.Item.TipoArticulo == "03" ? "Sp" : facturaItem.UnidadMedida;

                // Falls back to the item comment when the name is empty; longer names are cut to
                // 160 characters.
                string Detalle = string.IsNullOrEmpty(facturaItem.Item.Nombre) ? facturaItem.Comentario : facturaItem.Item.Nombre.Length < 160 ? facturaItem.Item.Nombre : facturaItem.Item.Nombre.Substring(0, 160);
                // Removes characters XML cannot carry, such as control characters other than tab,
                // line feed and carriage return, and U+FFFE and U+FFFF.
                string regex = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
                Detalle = Regex.Replace(Detalle ?? "", regex, "");



                detalleFactura.Cantidad = (decimal)facturaItem.Cantidad;
                detalleFactura.UnidadMedida = (FacturaElectronicaV_4_4.UnidadMedidaTypeND)Enum.Parse(typeof(FacturaElectronicaV_4_4.UnidadMedidaTypeND), UnidadMedida);
                detalleFactura.UnidadMedidaComercial = UnidadMedida;
                detalleFactura.Detalle = Detalle;
                // Campos opcionales de medicamentos
                if (DateTime.Now > new DateTime(2024, 12, 31) && Item != null)
                {
                    // Medicine fields are copied only when non-empty, so empty values never reach
                    // the document.
                    if (!string.IsNullOrEmpty(Item.FormaFarmaceutica))
                    {
                        detalleFactura.FormaFarmaceutica = Item.FormaFarmaceutica;
                    }
                    if (!string.IsNullOrEmpty(Item.RegistroMedicamento))
                    {
                        detalleFactura.RegistroMedicamento = Item.RegistroMedicamento;
                    }
                }
                detalleFactura.PrecioUnitario = Math.Round((decimal)facturaItem.PrecioSinImpuesto, 5);
                // MontoTotal is the amount before the discount; the discount is taken off only in
                // SubTotal.
                detalleFactura.MontoTotal = Math.Round(subTotalSinDescuentos, 5);

                // Writes the default code "06" back onto the item. The tax method and the check
                // below read this value, so this step must come before them.
                facturaItem.CodigoDescuento = string.IsNullOrEmpty(facturaItem.CodigoDescuento) ? "06" : facturaItem.CodigoDescuento;

                // A discount entry is added only for a positive amount, and a null amount adds
                // none.
                if (facturaItem.DescuentoMonto != null && facturaItem.DescuentoMonto > 0)
                {
                    detalleFactura.Descuento = new FacturaElectronicaV_4_4.DescuentoTypeND[]
                        {
                             new FacturaElectronicaV_4_4.DescuentoTypeND
                             {
                                 MontoDescuento = Math.Round((decimal)facturaItem.DescuentoMonto, 5),
                                 NaturalezaDescuento = "Descuento al cliente."
                             }
                        };
                }
                // The tax method always returns exactly one entry.
                detalleFactura.Impuesto = HaciendaCRI_CrearXML_ImpuestoNotaDebitoV4_4(facturaItem).ToArray();

                decimal ImpuestoAsumidoEmisorFabrica = 0;
                // Codes "01" and "03" mark the whole tax amount as borne by the issuer. The field
                // is set only when a discount entry exists.
                if (detalleFactura.Descuento != null)
                {
                    if (facturaItem.CodigoDescuento == "01" || facturaItem.CodigoDescuento == "03")
                    {
                        foreach (var item in detalleFactura.Impuesto)
                        {
                            ImpuestoAsumidoEmisorFabrica += item.Monto;
                        }
                    }

                    detalleFactura.ImpuestoAsumidoEmisorFabrica = ImpuestoAsumidoEmisorFabrica;
                }


                decimal ImpuestoNeto = 0;
                foreach (var item in detalleFactura.Impuesto)
                {
                    ImpuestoNeto += item.Monto;
                }

                // With codes "01" or "03" and a discount, the assumed amount equals the summed
                // tax, so the net tax here comes to 0.
                ImpuestoNeto = ImpuestoNeto - detalleFactura.ImpuestoAsumidoEmisorFabrica;


                // Partial exoneration replaces the net tax with total tax minus the exonerated
                // amount: 2.6 - 1.3 gives 1.3. A percentage of 100 forces 0. A null or zero
                // percentage fails both tests and keeps the computed value.
                if (facturaItem.ExoneracionPorcentaje > 0 && facturaItem.ExoneracionPorcentaje != ResolucionIVACien)
                {
                    detalleFactura.ImpuestoNeto = Math.Round((decimal)(facturaItem.TotalImpuestos - facturaItem.ExoneracionMonto), 5);
                    ImpuestoNeto = detalleFactura.ImpuestoNeto;
                }
                else if (facturaItem.ExoneracionPorcentaje == ResolucionIVACien)
                {
                    detalleFactura.ImpuestoNeto = 0;
                    ImpuestoNeto = 0;
                }
                else
                {
                    detalleFactura.ImpuestoNeto = ImpuestoNeto;
                }

                detalleFactura.SubTotal = Math.Round(subTotal, 5);

                // The taxable base is the discounted subtotal.
                detalleFactura.BaseImponible = detalleFactura.SubTotal;

                // The line total is the subtotal plus the net tax chosen above.
                detalleFactura.MontoTotalLinea = Math.Round(detalleFactura.SubTotal + ImpuestoNeto, 5);

                listaDetalleFactura.Add(detalleFactura);

                lineaFacturaItem++;
            }
            return listaDetalleFactura;
        }

        /// <summary>
        /// Builds the single tax entry for one item. It relies on CodigoDescuento having been
        /// defaulted by the caller.
        /// </summary>
        private List<FacturaElectronicaV_4_4.ImpuestoTypeND> HaciendaCRI_CrearXML_ImpuestoNotaDebitoV4_4(FacturaItem facturaItem)
        {
            decimal montoIVA = 0;
            FacturaElectronicaV_4_4.ImpuestoTypeND impuesto;
            if (facturaItem.CodigoDescuento == "01" || facturaItem.CodigoDescuento == "03")
            {
                // For discount codes "01" and "03", adds back the VAT on the discount: a discount
                // of 1 at 13 percent adds 0.13 to the tax amount.
                montoIVA = (facturaItem.DescuentoMonto ?? 0) * ((facturaItem.ImpuestoPorcentaje ?? 0) / 100);
            }

            var listaImpuestos = new List<FacturaElectronicaV_4_4.ImpuestoTypeND>();
            impuesto = new FacturaElectronicaV_4_4.ImpuestoTypeND();
            // The tax code and VAT rate code are parsed as "Item" plus the stored code; a code
            // with no matching member throws.
            impuesto.Codigo = (FacturaElectronicaV_4_4.CodigoImpuestoTypeND)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoImpuestoTypeND), "Item" + facturaItem.CodigoImpuesto);
            impuesto.Tarifa = facturaItem.ImpuestoPorcentaje ?? 0;
            // The Specified flags make XmlSerializer write the rate and the rate code.
            impuesto.TarifaSpecified = true;
            impuesto.Monto = Math.Round((decimal)facturaItem.TotalImpuestos + montoIVA, 5);
            impuesto.CodigoTarifaIVA = (FacturaElectronicaV_4_4.CodigoTarifaIVATypeND)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoTarifaIVATypeND), "Item" + facturaItem.TarifaImpuesto);
            impuesto.CodigoTarifaIVASpecified = true;


            // A null or non-positive percentage adds no exoneration block. Otherwise the emission
            // date, amount and percentage must all have values, or the .Value reads throw.
            if (facturaItem.ExoneracionPorcentaje > 0)
            {
                impuesto.Exoneracion = new FacturaElectronicaV_4_4.ExoneracionTypeND();
                impuesto.Exoneracion.TipoDocumentoEX1 = (FacturaElectronicaV_4_4.TipoExoneracionTypeND)Enum.Parse(typeof(FacturaElectronicaV_4_4.TipoExoneracionTypeND), "Item" + facturaItem.TipoExoneracion);
                impuesto.Exoneracion.NumeroDocumento = facturaItem.ExoneracionNumero;
                impuesto.Exoneracion.FechaEmisionEX = facturaItem.ExoneracionFechaEmision.Value;
                impuesto.Exoneracion.MontoExoneracion = Math.Round(facturaItem.ExoneracionMonto.Value, 5);
                impuesto.Exoneracion.TarifaExonerada = facturaItem.ExoneracionPorcentaje.Value;


                if (facturaItem.ExoneracionArticulo != null)
                    impuesto.Exoneracion.Articulo = Math.Round(facturaItem.ExoneracionArticulo.Value, 0).ToString() ?? "";
                if (facturaItem.ExoneracionInciso != null)
                    impuesto.Exoneracion.Inciso = Math.Round(facturaItem.ExoneracionInciso.Value, 0).ToString() ?? "";
            }


            listaImpuestos.Add(impuesto);
            return listaImpuestos;
        }
    }
}
