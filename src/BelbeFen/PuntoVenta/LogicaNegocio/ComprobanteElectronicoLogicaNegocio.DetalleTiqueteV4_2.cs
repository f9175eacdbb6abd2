/*
 * Builds the line details of an electronic ticket from invoice items.
 * CrearDetalleTiqueteElectronico walks the items in order and numbers the lines from 1. For each
 * item it picks fallback values for code, type, unit and description, works out the amounts, and
 * writes every number as invariant-culture text. For items with a nonzero tax percentage it calls
 * DetalleImpuestoTiquete to get a one-entry tax list. Amounts are nullable and read with .Value,
 * so a null quantity, price, discount or total tax throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        private List<TiqueteElectronicoLineaDetalle> CrearDetalleTiqueteElectronico(List<FacturaItem> listaFacturaItems)
        {
            List<TiqueteElectronicoLineaDetalle> listaDetalle = new List<TiqueteElectronicoLineaDetalle>();
            int numeroLinea = 1;

            foreach (FacturaItem facturaItem in listaFacturaItems)
            {
                TiqueteElectronicoLineaDetalle lineaDetalle = new TiqueteElectronicoLineaDetalle();
                lineaDetalle.NumeroLinea = numeroLinea.ToString();

                string codigo = string.IsNullOrEmpty(facturaItem.Item.Codigo) ? facturaItem.Item.CodigoBarras : facturaItem.Item.Codigo;
                // A null code becomes empty, and a code longer than 20 characters keeps its first
                // 20.
                codigo = codigo == null ? "" : codigo.Length > 20 ? codigo.Substring(0, 20) : codigo;

                string tipoArticulo = string.IsNullOrEmpty(facturaItem.Item.TipoArticulo) ? "01" : facturaItem.Item.TipoArticulo;

                lineaDetalle.Codigo = new CodigoTypeT[]
                {
                    new CodigoTypeT()
                    {
                        // The type text is prefixed with "Item" to match an enum member name, so
                        // an empty type yields Item01. A value with no matching member makes
                        // Enum.Parse throw.
                        Tipo = (CodigoTypeTipoT)Enum.Parse(typeof(CodigoTypeTipoT), "Item" + tipoArticulo),
                        Codigo = codigo
                    }
                };

                // Lifted multiplication gives null if either operand is null. Example: quantity 2,
                // price 1000, discount 100, total tax 247 gives montoTotal 2000, subTotal 1900 and
                // montoTotalLinea 2147.
                decimal montoTotal = (facturaItem.Cantidad * facturaItem.PrecioSinImpuesto).Value;
                decimal subTotal = montoTotal - facturaItem.DescuentoMonto.Value;
                decimal montoTotalLinea = subTotal + facturaItem.TotalImpuestos.Value;

                string unidadMedida = string.IsNullOrEmpty(facturaItem.Item.UnidadMedida) ? "Unid" : facturaItem.Item.UnidadMedida;

                // A missing name falls back to the item comment. A name of 160 characters or more
                // is cut to its first 160.
                string detalle = string.IsNullOrEmpty(facturaItem.Item.Nombre)
                    ? facturaItem.Comentario
                    : facturaItem.Item.Nombre.Length < 160 ? facturaItem.Item.Nombre : facturaItem.Item.Nombre.Substring(0, 160);

                // Keeps tab, line feed, carriage return and the listed ranges from space upward,
                // so other control characters below space are stripped.
                string caracteresInvalidos = "[^\\x09\\x0A\\x0D\\x20-\\uD7FF\\uE000-\\uFFFD\\uD800-\\uDFFF]";
                detalle = Regex.Replace(detalle ?? "", caracteresInvalidos, "");

                // The custom format prints no leading zero, so 0.5 gives ".500" and 2 gives
                // "2.000".
                lineaDetalle.Cantidad = facturaItem.Cantidad.Value.ToString("#.000", CultureInfo.InvariantCulture);
                // The unit text must name a UnidadMedidaType member, or Enum.Parse throws.
                lineaDetalle.UnidadMedida = (UnidadMedidaType)Enum.Parse(typeof(UnidadMedidaType), unidadMedida);
                lineaDetalle.UnidadMedidaComercial = unidadMedida;
                lineaDetalle.Detalle = detalle;
                lineaDetalle.PrecioUnitario = facturaItem.PrecioSinImpuesto.Value.ToString("#.00000", CultureInfo.InvariantCulture);
                lineaDetalle.MontoTotal = montoTotal.ToString("#.00000", CultureInfo.InvariantCulture);
                lineaDetalle.MontoDescuento = facturaItem.DescuentoMonto.Value.ToString("#.00000", CultureInfo.InvariantCulture);
                // The discount element is marked as present only when the discount is nonzero.
                lineaDetalle.MontoDescuentoSpecified = facturaItem.DescuentoMonto.Value != decimal.Zero;

                // When the percentage is null or zero, Impuesto is never assigned.
                if (facturaItem.ImpuestoPorcentaje.HasValue && facturaItem.ImpuestoPorcentaje.Value != decimal.Zero)
                {
                    lineaDetalle.Impuesto = DetalleImpuestoTiquete(facturaItem).ToArray();
                }

                lineaDetalle.SubTotal = subTotal.ToString("#.00000", CultureInfo.InvariantCulture);
                lineaDetalle.MontoTotalLinea = montoTotalLinea.ToString("#.00000", CultureInfo.InvariantCulture);

                // A zero or negative discount leaves the description empty.
                if (facturaItem.DescuentoMonto.Value > decimal.Zero)
                {
                    lineaDetalle.NaturalezaDescuento = "Descuento al cliente.";
                }
                else
                {
                    lineaDetalle.NaturalezaDescuento = "";
                }

                listaDetalle.Add(lineaDetalle);
                numeroLinea++;
            }

            return listaDetalle;
        }

        private List<ImpuestoTypeT> DetalleImpuestoTiquete(FacturaItem facturaItem)
        {
            List<ImpuestoTypeT> listaImpuestos = new List<ImpuestoTypeT>();

            ImpuestoTypeT impuesto = new ImpuestoTypeT();
            // Every tax entry uses code Item01, whatever the item.
            impuesto.Codigo = (ImpuestoTypeCodigoT)Enum.Parse(typeof(ImpuestoTypeCodigoT), "Item01");
            impuesto.Tarifa = facturaItem.ImpuestoPorcentaje.Value.ToString("#.00000", CultureInfo.InvariantCulture);
            impuesto.Monto = facturaItem.TotalImpuestos.Value.ToString("#.00000", CultureInfo.InvariantCulture);

            listaImpuestos.Add(impuesto);

            return listaImpuestos;
        }
    }
}
