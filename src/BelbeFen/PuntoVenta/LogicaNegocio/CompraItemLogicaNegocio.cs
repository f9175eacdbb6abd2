/*
 * Business rules for purchase line items (CompraItem). The query and save methods each create a
 * new CompraItemAccesoDatos and pass the item or id straight through to it. The calculation
 * methods work only in memory and change the CompraItem they are given.
 * CalcularMontosItemCompraSegunTotal works backward from a tax-included total.
 * CalcularMontosItemCompra works forward from unit cost, discount and tax, and can also reprice
 * the item. CalcularUtilidad and CalcularPrecioVenta convert between sale price and markup. The
 * Crear methods fill a CompraItem from a catalogue Item or from an electronic-document line before
 * these calculations run.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Has no fields, so each call depends only on its arguments and on what the data layer
    /// returns.
    /// </summary>
    public class CompraItemLogicaNegocio
    {
        /// <summary>
        /// This and the other pass-through methods build a fresh data-access object per call and
        /// keep no instance between calls.
        /// </summary>
        public bool Existe(CompraItem compraItem)
        {
            CompraItemAccesoDatos compraItemAccesoDatos = new CompraItemAccesoDatos();
            return compraItemAccesoDatos.Existe(compraItem);
        }

        public int Insertar(CompraItem compraItem)
        {
            CompraItemAccesoDatos compraItemAccesoDatos = new CompraItemAccesoDatos();
            return compraItemAccesoDatos.Insertar(compraItem);
        }

        public int Modificar(CompraItem compraItem)
        {
            CompraItemAccesoDatos compraItemAccesoDatos = new CompraItemAccesoDatos();
            return compraItemAccesoDatos.Modificar(compraItem);
        }

        public int Eliminar(CompraItem compraItem)
        {
            CompraItemAccesoDatos compraItemAccesoDatos = new CompraItemAccesoDatos();
            return compraItemAccesoDatos.Eliminar(compraItem);
        }

        public CompraItem Obtener(CompraItem compraItem)
        {
            CompraItemAccesoDatos compraItemAccesoDatos = new CompraItemAccesoDatos();
            return compraItemAccesoDatos.Obtener(compraItem);
        }

        public List<CompraItem> ObtenerTodos()
        {
            CompraItemAccesoDatos compraItemAccesoDatos = new CompraItemAccesoDatos();
            return compraItemAccesoDatos.ObtenerTodos();
        }

        public List<CompraItem> Consultar(CompraItem compraItem)
        {
            CompraItemAccesoDatos compraItemAccesoDatos = new CompraItemAccesoDatos();
            return compraItemAccesoDatos.Consultar(compraItem);
        }

        /// <summary>
        /// Derives cost, subtotal and tax from an existing tax-included Total, which is itself left
        /// unchanged. Example: Total 226, Cantidad 2, ImpuestoPorcentaje 13 gives a unit price of
        /// 113.000, CostoSinImpuesto 100.00000, SubTotal 200, NuevoCostoSinImp 100 and
        /// ImpuestoMonto 26.
        /// </summary>
        public void CalcularMontosItemCompraSegunTotal(CompraItem compraItem)
        {
            int n = 1;
            int c = 100;

            if (compraItem.DescuentoPorcentaje == null)
                compraItem.DescuentoPorcentaje = 0;

            if (compraItem.DescuentoMonto == null)
                compraItem.DescuentoMonto = 0;

            // Both discounts end up as zero whatever they held, so the whole Total counts as
            // undiscounted price.
            compraItem.DescuentoMonto = 0;
            compraItem.DescuentoPorcentaje = 0;

            // A zero or null quantity becomes 1, so the divisions below always have a divisor.
            compraItem.Cantidad = (compraItem.Cantidad == 0 || compraItem.Cantidad == null) ? n : compraItem.Cantidad;

            // Total must be set, because casting a null quotient to decimal throws.
            decimal precioXItem = Math.Round((decimal)(compraItem.Total / compraItem.Cantidad), 3);

            // Removes tax by dividing by 1 + rate/100 and rounds to 5 decimals, for example 113 /
            // 1.13 = 100.
            compraItem.CostoSinImpuesto = Math.Round((decimal)(precioXItem / (n + (compraItem.ImpuestoPorcentaje / c))), 5);

            compraItem.SubTotal = compraItem.CostoSinImpuesto * compraItem.Cantidad - compraItem.DescuentoMonto;

            decimal precioSinImpCompra = (decimal)(compraItem.SubTotal / ((compraItem.Cantidad == 0) ? n : compraItem.Cantidad));
            compraItem.NuevoCostoSinImp = precioSinImpCompra;

            // A zero rate skips the multiplication and stores exactly 0.
            compraItem.ImpuestoMonto = (compraItem.ImpuestoPorcentaje == 0) ? 0 : Math.Round((decimal)(compraItem.SubTotal * (compraItem.ImpuestoPorcentaje / c)), 5);
        }

        /// <summary>
        /// Forward calculation from CostoSinImpuesto, Cantidad, DescuentoPorcentaje and
        /// ImpuestoPorcentaje. Example: cost 100, quantity 2, discount 10%, tax 13% gives
        /// DescuentoMonto 20, SubTotal 180, NuevoCostoSinImp 90, ImpuestoMonto 23.4, Total 203.4
        /// and CostoPromedioConImp 101.7. With recalcularPrecioVenta and Utilidad 30, the new sale
        /// price is 117 plus 13%, which is 132.21.
        /// </summary>
        public void CalcularMontosItemCompra(CompraItem compraItem, bool recalcularPrecioVenta)
        {
            int c = 100;
            int n1 = 1;

            //Descuento monto.
            compraItem.DescuentoMonto = (compraItem.DescuentoPorcentaje == 0) ? 0 : Math.Round((decimal)(compraItem.CostoSinImpuesto * compraItem.Cantidad * (compraItem.DescuentoPorcentaje / c)), 5);

            //Subtotal
            compraItem.SubTotal = compraItem.CostoSinImpuesto * compraItem.Cantidad - compraItem.DescuentoMonto;


            // SubTotal is null when cost or quantity is null, because lifted operators propagate
            // null. Setting it to zero lets the cast below succeed.
            if (compraItem.SubTotal == null)
                compraItem.SubTotal = 0;

            // The discounted unit cost before tax, which is used both as the new cost and as the
            // base for the markup.
            decimal precioSinImpCompra = (decimal)(compraItem.SubTotal / ((compraItem.Cantidad == 0 || compraItem.Cantidad == null) ? n1 : compraItem.Cantidad));
            compraItem.NuevoCostoSinImp = precioSinImpCompra;  //precio_item_nuevo

            //Impuesto monto
            compraItem.ImpuestoMonto = (compraItem.ImpuestoPorcentaje == 0) ? 0 : Math.Round((decimal)(compraItem.SubTotal * (compraItem.ImpuestoPorcentaje / c)), 5);

            // The decimal casts require ImpuestoMonto to be non-null here.
            compraItem.Total = Math.Round((decimal)compraItem.SubTotal + (decimal)compraItem.ImpuestoMonto, 5);

            // Unit cost including tax and discount; a zero quantity divides by 1.
            compraItem.CostoPromedioConImp = compraItem.Total / ((compraItem.Cantidad == 0) ? n1 : compraItem.Cantidad);

            if (recalcularPrecioVenta)
            {
                // Utilidad is a percentage markup on cost, not a margin on the sale price. When it
                // is null, neither branch runs and PrecioItemNuevoConImp keeps its earlier value.
                if (compraItem.Utilidad != null && compraItem.Utilidad != 0)
                {
                    decimal precioItemTemp = (decimal)(precioSinImpCompra + precioSinImpCompra * (compraItem.Utilidad / c));

                    // When the marked-up price is zero and the tax rate is not, no branch matches
                    // and the price is left as it was.
                    if (precioItemTemp != 0 && compraItem.ImpuestoPorcentaje != 0)
                    {
                        compraItem.PrecioItemNuevoConImp = precioItemTemp + ((precioItemTemp * compraItem.ImpuestoPorcentaje) / c);
                    }
                    else if (compraItem.ImpuestoPorcentaje == 0)
                    {
                        compraItem.PrecioItemNuevoConImp = precioItemTemp;
                    }
                }
                else if (compraItem.Utilidad == 0)
                {
                    // With zero markup, the sale price is the pre-tax unit cost, with no tax
                    // added.
                    compraItem.PrecioItemNuevoConImp = precioSinImpCompra;
                }
            }
        }
        /// <summary>
        /// Inverse of CalcularPrecioVenta; null inputs count as zero. Tax is removed from the sale
        /// price and rounded to 2 decimals, and the markup over cost is rounded to 3. Example:
        /// price 132.21, tax 13, cost 90 gives 117.00, then 27 / 90 × 100 = 30.000.
        /// </summary>
        public void CalcularUtilidad(CompraItem compraItem)
        {
            decimal nuevoCosteoSinImp = (compraItem.NuevoCostoSinImp == null) ? 0 : compraItem.NuevoCostoSinImp.Value;
            decimal impuestoPorcentaje = (compraItem.ImpuestoPorcentaje == null) ? 0 : compraItem.ImpuestoPorcentaje.Value;
            decimal precioItemNuevoConImp = (compraItem.PrecioItemNuevoConImp == null) ? 0 : compraItem.PrecioItemNuevoConImp.Value;
            decimal factorConImp = 1 + impuestoPorcentaje / 100;

            decimal dividendo = Math.Round(precioItemNuevoConImp / factorConImp, 2);
            decimal resta = dividendo - nuevoCosteoSinImp;

            // A zero cost would divide by zero, so the markup is reported as 0.
            if (nuevoCosteoSinImp == 0)
            {
                compraItem.Utilidad = 0;
            }
            else
            {
                compraItem.Utilidad = Math.Round(resta * 100 / nuevoCosteoSinImp, 3);
            }
        }

        /// <summary>
        /// Same markup-then-tax rule as the repricing branch of CalcularMontosItemCompra, but
        /// starting from NuevoCostoSinImp. Example: cost 90, Utilidad 30, tax 13 gives 117, then
        /// 132.21.
        /// </summary>
        public void CalcularPrecioVenta(CompraItem compraItem)
        {
            int c = 100;

            // A zero or null cost with a nonzero markup matches neither branch, so the price stays
            // unchanged.
            if (compraItem.NuevoCostoSinImp != null && compraItem.Utilidad != null && compraItem.NuevoCostoSinImp != 0 && compraItem.Utilidad != 0)
            {
                decimal precioItemTemp = (decimal)compraItem.NuevoCostoSinImp + ((decimal)compraItem.NuevoCostoSinImp * ((decimal)compraItem.Utilidad / c));

                if (precioItemTemp != 0 && compraItem.ImpuestoPorcentaje != 0)
                {
                    compraItem.PrecioItemNuevoConImp = precioItemTemp + ((precioItemTemp * compraItem.ImpuestoPorcentaje) / c);
                }
                else if (compraItem.ImpuestoPorcentaje == 0)
                {
                    compraItem.PrecioItemNuevoConImp = precioItemTemp;
                }
            }
            else if (compraItem.Utilidad == 0)
            {
                // Copies the cost as it is, including null, with no tax added.
                compraItem.PrecioItemNuevoConImp = compraItem.NuevoCostoSinImp;
            }

        }

        public DataSet CompraItem(int? idCompra)
        {
            CompraItemAccesoDatos compraItemAccesoDatos = new CompraItemAccesoDatos();
            return compraItemAccesoDatos.CompraItem(idCompra);
        }

        /// <summary>
        /// Fills a line for one catalogue item with quantity 1, no discount, the item's tax rate,
        /// and its current price as both the current and the new price. The passed Item is linked
        /// by reference, so the writes through compraItem.Item and the Costo default change the
        /// caller's item too. When an earlier purchase line for the same item had a higher cost,
        /// that cost and its discount are used instead. Example: Costo 80, earlier 90, tax 13 gives
        /// CostoSinImpuesto 90 and Total 101.7.
        /// </summary>
        public CompraItem CrearCompraItem(Item item, CompraItem compraItem)
        {
            int cantidadInicial = 1;
            int c100 = 100;

            if (compraItem == null)
            {
                compraItem = new CompraItem();
            }

            compraItem.ActualizarDatos = true;

            compraItem.IdItem = item.IdItem;

            compraItem.Item = item;

            compraItem.DescuentoPorcentaje = 0;

            compraItem.ImpuestoPorcentaje = (item.ImpuestoPorcentaje == null) ? 0 : item.ImpuestoPorcentaje;

            compraItem.Item.ImpuestoPorcentaje = (item.ImpuestoPorcentaje == null) ? 0 : item.ImpuestoPorcentaje;

            compraItem.Cantidad = cantidadInicial;

            compraItem.DescuentoPorcentaje = 0;

            compraItem.Item.Nombre = item.Nombre;
            compraItem.Item.Codigo = item.Codigo;

            compraItem.PrecioItemActualConImp = item.PrecioConImpuesto;
            compraItem.PrecioItemNuevoConImp = item.PrecioConImpuesto;

            compraItem.Comentario = item.Nombre;

            compraItem.Accion = "01";

            // A null cost is stored back on the item as 0, so the sums below do not become null.
            item.Costo = (item.Costo == null) ? 0 : item.Costo;

            // This Total includes tax but ignores any discount, because DescuentoPorcentaje is
            // still 0 here.
            compraItem.Total = item.Costo + (item.Costo * (compraItem.Item.ImpuestoPorcentaje / c100));


            compraItem.CostoSinImpuesto = item.Costo;

            compraItem.CodigoBarras = item.CodigoBarras;

            // Only the first line returned by Consultar for this IdItem is compared.
            CompraItem itembuscado = Consultar(new CompraItem() { IdItem = item.IdItem }).FirstOrDefault();


            // An earlier cost that is equal or lower leaves the item's own cost in place.
            if (itembuscado != null && itembuscado.CostoSinImpuesto > item.Costo)
            {
                compraItem.CostoSinImpuesto = itembuscado.CostoSinImpuesto;

                compraItem.Total = compraItem.CostoSinImpuesto + (compraItem.CostoSinImpuesto * (compraItem.Item.ImpuestoPorcentaje / c100));
                compraItem.NuevoCostoSinImp = compraItem.CostoSinImpuesto;

                compraItem.DescuentoPorcentaje = (itembuscado.DescuentoPorcentaje != null) ? itembuscado.DescuentoPorcentaje : 0;
            }
            else
            {
                compraItem.NuevoCostoSinImp = item.Costo;
            }

            return compraItem;
        }

        /// <summary>
        /// Maps one invoice detail line, using only its first tax entry, onto the purchase line.
        /// Unit values are the line amounts divided by quantity. Example: MontoTotalLinea 226,
        /// SubTotal 200, Cantidad 2 gives a price of 113 and a cost of 100. A zero quantity throws
        /// DivideByZeroException. compraItem.Item must already be set, since its tax rate is
        /// written.
        /// </summary>
        public CompraItem CrearCompraItemDetalle(global::Entidades.FE.EsquemaNuevo4_3.LineaDetalle detalle, CompraItem compraItem)
        {
            if (compraItem == null)
            {
                compraItem = new CompraItem();
            }
            global::Entidades.FE.EsquemaNuevo4_3.Impuesto impuesto = detalle.Impuesto != null && detalle.Impuesto.Count > 0 ? detalle.Impuesto.FirstOrDefault() : null;
            compraItem.NumeroLinea = detalle.NumeroLinea;
            compraItem.ActualizarDatos = true;
            compraItem.DescuentoPorcentaje = 0;
            compraItem.ImpuestoPorcentaje = (decimal)(impuesto == null ? 0d : impuesto.Tarifa);
            compraItem.Item.ImpuestoPorcentaje = compraItem.ImpuestoPorcentaje;
            compraItem.Cantidad = (decimal)detalle.Cantidad;
            compraItem.DescuentoPorcentaje = 0;
            compraItem.PrecioItemNuevoConImp = (decimal)detalle.MontoTotalLinea / compraItem.Cantidad;
            compraItem.Accion = "01";
            compraItem.Total = (decimal)detalle.MontoTotalLinea;
            compraItem.CostoSinImpuesto = (decimal)detalle.SubTotal / compraItem.Cantidad;
            compraItem.NuevoCostoSinImp = (decimal)detalle.SubTotal / compraItem.Cantidad;
            // A missing commercial code is stored as an empty string, not as null.
            compraItem.CodigoBarrasCE = detalle.CodigoComercial == null ? "" : detalle.CodigoComercial.Codigo;
            compraItem.DescripcionCE = detalle.Detalle;

            return compraItem;
        }

        /// <summary>
        /// Same mapping for a ticket line of the other schema. The line number is converted to int,
        /// and the first commercial code is taken.
        /// </summary>
        public CompraItem CrearCompraItemDetalleTiqV4_4(FacturaElectronicaV_4_4.TiqueteElectronicoLineaDetalle detalle, CompraItem compraItem)
        {
            if (compraItem == null)
            {
                compraItem = new CompraItem();
            }
            // ToList just checks that the collection has entries; only the first tax is used.
            FacturaElectronicaV_4_4.ImpuestoType impuesto = detalle.Impuesto != null && detalle.Impuesto.ToList().Count>0 ? detalle.Impuesto.FirstOrDefault() : null;
            compraItem.NumeroLinea = Convert.ToInt32(detalle.NumeroLinea);
            compraItem.ActualizarDatos = true;
            compraItem.DescuentoPorcentaje = 0;
            compraItem.ImpuestoPorcentaje = impuesto == null ? 0 : impuesto.Tarifa;
            compraItem.Item.ImpuestoPorcentaje = compraItem.ImpuestoPorcentaje;
            compraItem.Cantidad = detalle.Cantidad;
            compraItem.DescuentoPorcentaje = 0;
            compraItem.PrecioItemNuevoConImp = (detalle.MontoTotalLinea / detalle.Cantidad);
            compraItem.Accion = "01";
            compraItem.Total = detalle.MontoTotalLinea;
            compraItem.CostoSinImpuesto = detalle.SubTotal / ((decimal)compraItem.Cantidad);
            compraItem.NuevoCostoSinImp = detalle.SubTotal / ((decimal)compraItem.Cantidad);

            // A non-null but empty code collection makes First throw.
            compraItem.CodigoBarrasCE = detalle.CodigoComercial == null ? "" : detalle.CodigoComercial.First().Codigo;
            compraItem.DescripcionCE = detalle.Detalle;

            return compraItem;
        }


        /// <summary>
        /// Identical mapping for an invoice line of the same schema, differing only in the detail
        /// and tax types.
        /// </summary>
        public CompraItem CrearCompraItemDetalleFactV4_4(FacturaElectronicaV_4_4.FacturaElectronicaLineaDetalle detalle, CompraItem compraItem)
        {
            if (compraItem == null)
            {
                compraItem = new CompraItem();
            }
            FacturaElectronicaV_4_4.ImpuestoTypeFE impuesto = detalle.Impuesto != null && detalle.Impuesto.ToList().Count > 0 ? detalle.Impuesto.FirstOrDefault() : null;
            compraItem.NumeroLinea = Convert.ToInt32(detalle.NumeroLinea);
            compraItem.ActualizarDatos = true;
            compraItem.DescuentoPorcentaje = 0;
            compraItem.ImpuestoPorcentaje = impuesto == null ? 0 : impuesto.Tarifa;
            compraItem.Item.ImpuestoPorcentaje = compraItem.ImpuestoPorcentaje;
            compraItem.Cantidad = detalle.Cantidad;
            compraItem.DescuentoPorcentaje = 0;
            compraItem.PrecioItemNuevoConImp = (detalle.MontoTotalLinea / detalle.Cantidad);
            compraItem.Accion = "01";
            compraItem.Total = detalle.MontoTotalLinea;
            compraItem.CostoSinImpuesto = detalle.SubTotal / ((decimal)compraItem.Cantidad);
            compraItem.NuevoCostoSinImp = detalle.SubTotal / ((decimal)compraItem.Cantidad);
            compraItem.CodigoBarrasCE = detalle.CodigoComercial == null ? "" : detalle.CodigoComercial.First().Codigo;
            compraItem.DescripcionCE = detalle.Detalle;

            return compraItem;
        }
        /// <summary>
        /// Maps a confirmation detail line, where the tax rate and quantity come directly from the
        /// detail. A null rate becomes 0 and a null code becomes an empty string.
        /// </summary>
        public CompraItem CrearCompraItemDetalle(ConfirmacionComprobanteElectronicoDetalle detalle, CompraItem compraItem)
        {
            if (compraItem == null)
            {
                compraItem = new CompraItem();
            }
            compraItem.NumeroLinea = detalle.NumeroLinea;
            compraItem.ActualizarDatos = true;
            compraItem.DescuentoPorcentaje = 0;
            compraItem.ImpuestoPorcentaje =(decimal) (detalle.ImpuestoPorcentaje == null ? 0 : detalle.ImpuestoPorcentaje);
            compraItem.Item.ImpuestoPorcentaje = compraItem.ImpuestoPorcentaje;
            compraItem.Cantidad = (decimal)detalle.Cantidad;
            compraItem.DescuentoPorcentaje = 0;
            compraItem.PrecioItemNuevoConImp = ((decimal)detalle.MontoTotalLinea / compraItem.Cantidad);
            compraItem.Accion = "01";
            compraItem.Total = (decimal)detalle.MontoTotalLinea;
            compraItem.CostoSinImpuesto = ((decimal)detalle.SubTotal / ((decimal)compraItem.Cantidad));
            compraItem.NuevoCostoSinImp = ((decimal)detalle.SubTotal / ((decimal)compraItem.Cantidad));
            compraItem.CodigoBarrasCE = detalle.Codigo == null ? "" : detalle.Codigo;
            compraItem.DescripcionCE = detalle.Comentario;

            return compraItem;
        }
    }
}
