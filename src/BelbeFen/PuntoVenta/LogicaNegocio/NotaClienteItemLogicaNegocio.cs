/*
 * Business rules for customer note line items. The CRUD and query methods each create a new
 * data-access object, pass the item through and return its result. The two calculation methods
 * rewrite an item's amounts in place. One works backward from a tax-inclusive total. The other
 * works forward from pre-tax price, quantity, discount and tax rate, and also applies the
 * customer's exemption.
 */
using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class NotaClienteItemLogicaNegocio
    {

        public bool Existe(NotaClienteItem notaClienteItem)
        {
            return new NotaClienteItemAccesoDatos().Existe(notaClienteItem);
        }

        public int Insertar(NotaClienteItem notaClienteItem)
        {
            return new NotaClienteItemAccesoDatos().Insertar(notaClienteItem);
        }

        public int Modificar(NotaClienteItem notaClienteItem)
        {
            return new NotaClienteItemAccesoDatos().Modificar(notaClienteItem);
        }

        public int Eliminar(NotaClienteItem notaClienteItem)
        {
            return new NotaClienteItemAccesoDatos().Eliminar(notaClienteItem);
        }

        public NotaClienteItem Obtener(NotaClienteItem notaClienteItem)
        {
            return new NotaClienteItemAccesoDatos().Obtener(notaClienteItem);
        }

        public List<NotaClienteItem> ObtenerTodos()
        {
            return new NotaClienteItemAccesoDatos().ObtenerTodos();
        }

        public List<NotaClienteItem> Consultar(NotaClienteItem notaClienteItem)
        {
            return new NotaClienteItemAccesoDatos().Consultar(notaClienteItem);
        }

        /// <summary>
        /// Clears any discount so SubTotal matches the given Total. Example: Total 113, Cantidad 1,
        /// ImpuestoPorcentaje 13 gives precioSin 113, PrecioSinImpuesto 100, SubTotal 100 and
        /// TotalImpuestos 13.
        /// </summary>
        public void CalcularMontosItemFacturaSegunTotal(NotaClienteItem facturaItem)
        {
            const int uno = 1;
            const int cien = 100;

            facturaItem.DescuentoMonto = 0;
            facturaItem.DescuentoPorcentaje = 0;
            // A null or zero quantity becomes 1, so the division on the next line cannot divide by
            // zero.
            facturaItem.Cantidad = facturaItem.Cantidad == null || facturaItem.Cantidad == 0 ? uno : facturaItem.Cantidad;
            decimal precioSin = Math.Round((facturaItem.Total / facturaItem.Cantidad).Value, 3);

            // Strips the tax from the unit price by dividing by (1 + rate/100), rounded to five
            // decimals.
            facturaItem.PrecioSinImpuesto = Math.Round((precioSin / (uno + (facturaItem.ImpuestoPorcentaje / cien))).Value, 5);
            facturaItem.SubTotal = facturaItem.PrecioSinImpuesto*facturaItem.Cantidad - facturaItem.DescuentoMonto;
            facturaItem.TotalImpuestos = facturaItem.ImpuestoPorcentaje == 0 ? 0 : Math.Round((facturaItem.SubTotal * (facturaItem.ImpuestoPorcentaje/cien)).Value,5);
            facturaItem.PrecioConImpuesto = facturaItem.PrecioSinImpuesto + (facturaItem.ImpuestoPorcentaje == 0 ? 0 : Math.Round((facturaItem.PrecioSinImpuesto * (facturaItem.ImpuestoPorcentaje/cien)).Value, 5));
            // ExoneracionMonto is read as it is, not reset, so any earlier exoneration reduces the
            // net tax.
            facturaItem.ImpuestoNeto = facturaItem.TotalImpuestos - facturaItem.ExoneracionMonto;
            facturaItem.ImpuestoPorcentajeNeto = facturaItem.ImpuestoPorcentaje;
        }

        /// <summary>
        /// Example: PrecioSinImpuesto 10, Cantidad 3, DescuentoPorcentaje 10 and a 13 percent rate
        /// give DescuentoMonto 3, SubTotal 27, TotalImpuestos 3.51 and Total 30.51.
        /// </summary>
        public void CalcularMontosItemFactura(NotaClienteItem facturaItem, NotaCliente factura)
        {
            const int cien = 100;

            facturaItem.DescuentoMonto = Math.Round(facturaItem.DescuentoPorcentaje == 0 ? 0 : ((facturaItem.PrecioSinImpuesto * facturaItem.Cantidad) * (facturaItem.DescuentoPorcentaje / cien)).Value, 5);
            // An exempt customer's rate is zeroed, so every later tax step yields 0. A null
            // customer or a null flag leaves the rate unchanged.
            if (factura.Cliente != null)
                if (factura.Cliente.Exento != null)
                    if (factura.Cliente.Exento.Value)
                    {
                        facturaItem.ImpuestoPorcentaje = 0;
                        facturaItem.TotalImpuestos = 0;
                    }
            facturaItem.ExoneracionMonto = 0;
            // This still uses the previous TotalImpuestos; both net fields are set again at the
            // end, after tax is recomputed.
            facturaItem.ImpuestoNeto = facturaItem.TotalImpuestos - facturaItem.ExoneracionMonto;
            facturaItem.ImpuestoPorcentajeNeto = facturaItem.ImpuestoPorcentaje;
            facturaItem.SubTotal = facturaItem.PrecioSinImpuesto * facturaItem.Cantidad - facturaItem.DescuentoMonto;
            // A null SubTotal, from a null price, quantity or discount, becomes 0 so the .Value
            // calls below do not throw on it.
            if (facturaItem.SubTotal == null)
                facturaItem.SubTotal = 0;
            facturaItem.TotalImpuestos = facturaItem.ImpuestoPorcentaje == 0 ? 0 : Math.Round((facturaItem.SubTotal * (facturaItem.ImpuestoPorcentaje / cien)).Value, 5);
            facturaItem.PrecioConImpuesto = facturaItem.PrecioSinImpuesto + (facturaItem.ImpuestoPorcentaje == 0 ? 0 : Math.Round((facturaItem.PrecioSinImpuesto * (facturaItem.ImpuestoPorcentaje / cien)).Value, 5));
            // Exoneration was reset to 0 above, so Total is SubTotal plus tax.
            facturaItem.Total = Math.Round(facturaItem.SubTotal.Value + facturaItem.TotalImpuestos.Value - facturaItem.ExoneracionMonto.Value, 5);
            facturaItem.ImpuestoNeto = facturaItem.TotalImpuestos - facturaItem.ExoneracionMonto;
            facturaItem.ImpuestoPorcentajeNeto = facturaItem.ImpuestoPorcentaje;
        }
    }
}
