using System;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    // Montos de línea: los esperados salen a mano de la regla que escribe cada método (Math.Round redondea al par).
    public class MontosLineaTest
    {
        /// <summary>
        /// Comparing arrays reports every amount of a case in one failure.
        /// </summary>
        static void Eq(decimal?[] esperado, params decimal?[] real) { Assert.Equal(esperado, real); }

        /// <summary>
        /// Runs a method that mutates its argument in place, and returns that argument for chained
        /// assertions.
        /// </summary>
        static T Con<T>(T x, Action<T> calcular) { calcular(x); return x; }

        [Fact]
        public void CalculosDeItem()
        {
            var l = new ItemLogicaNegocio();
            // 100 / 1.13 = 88.4956 rounds to 88.50. The profit is (88.50 − 80) / 80 = 10.625%, and
            // rounding half to even gives 10.62, not 10.63.
            var i = l.CalcularUtilidad(new Item { Costo = 80, ImpuestoPorcentaje = 13, PrecioConImpuesto = 100 });
            Eq(new decimal?[] { 88.50m, 10.62m, 100 }, i.PrecioSinImpuesto, i.Utilidad, l.CalcularMonton(new Item { Costo = 80, Utilidad = 25 }).PrecioSinImpuesto);
            // la utilidad se suma una vez al costo (o al precio sin impuesto dado) y luego el impuesto
            i = l.CalcularPrecioConImpuesto(new Item { Costo = 100, Utilidad = 50, ImpuestoPorcentaje = 13 });
            // 100 × 1.5 = 150 and 150 × 1.13 = 169.5. A given price of 90 becomes 90 × 1.13 =
            // 101.7. With no tax rate, the price stays 150.
            Eq(new decimal?[] { 150, 169.5m, 101.7m, 150, 150 }, i.PrecioSinImpuesto, i.PrecioConImpuesto,
                l.CalcularPrecioConImpuesto(new Item { Costo = 100, PrecioSinImpuesto = 90, ImpuestoPorcentaje = 13 }).PrecioConImpuesto,
                l.CalcularPrecioConImpuesto(new Item { Costo = 100, Utilidad = 50 }).PrecioConImpuesto, l.CalcularPrecioSinImpuesto(new Item { Costo = 100, Utilidad = 50 }).PrecioSinImpuesto);
            // A 10% client discount takes 100 to 90, and 90 × 1.13 = 101.7.
            i = l.CalcularMontosSegunDescuentoCliente(new Item { PrecioSinImpuesto = 100, ImpuestoPorcentaje = 13 }, 10);
            Eq(new decimal?[] { 90, 101.7m }, i.PrecioSinImpuesto, i.PrecioConImpuesto);
            // The profit is expressed as a percentage: 80 → 100 is 25.
            Eq(new decimal?[] { 100, 80, 25, 113, 100 }, l.ObtenerPrecioSinImpuesto(80, 25), l.ObtenerPrecioSinImpuesto(80, 0),
                l.CalcularUtilidad(80m, 100m), l.CalcularPrecioConImpuesto(100m, 13m), l.CalcularPrecioConImpuesto(100m, 0m));
        }

        [Fact]
        public void MontosDeProformaYNotaCliente()
        {
            var l = new ProformaItemLogicaNegocio();
            // 100 / 3 = 33.333 con impuesto (3 decimales); / 1.13 a 5 decimales
            var p = Con(new ProformaItem { Total = 100, Cantidad = 3, ImpuestoPorcentaje = 13, DescuentoPorcentaje = 5 }, l.CalcularMontosItemProformaSegunTotal);
            // The 5% discount is not applied when working from the total. The subtotal is 29.49823
            // × 3 = 88.49469, and the tax is 99.999 − 88.49469 = 11.50431, taken from 3 × 33.333
            // rather than 100.
            Eq(new decimal?[] { 0, 29.49823m, 88.49469m, 11.50431m, 33.333m }, p.DescuentoMonto, p.PrecioSinImpuesto, p.SubTotal, p.TotalImpuestos, p.PrecioConImpuesto);
            p = Con(new ProformaItem { PrecioSinImpuesto = 50, Cantidad = 4, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 13 }, l.CalcularMontosItemProforma);
            // 50 × 4 = 200, less 10% (20), gives 180. The tax is 13% of 180 = 23.4.
            Eq(new decimal?[] { 20, 180, 23.4m, 203.4m }, p.DescuentoMonto, p.SubTotal, p.TotalImpuestos, p.Total);

            var n = new NotaClienteItemLogicaNegocio();
            var a = Con(new NotaClienteItem { Total = 50, ImpuestoPorcentaje = 13, ExoneracionMonto = 0 }, n.CalcularMontosItemFacturaSegunTotal);
            // A missing quantity becomes 1. 50 / 1.13 = 44.24779, so the tax is 5.75221. With no
            // exemption, ImpuestoNeto equals the tax.
            Eq(new decimal?[] { 1, 44.24779m, 44.24779m, 5.75221m, 50, 5.75221m }, a.Cantidad, a.PrecioSinImpuesto, a.SubTotal, a.TotalImpuestos, a.PrecioConImpuesto, a.ImpuestoNeto);
            Func<bool, NotaClienteItem> nota = exento => Con(new NotaClienteItem { PrecioSinImpuesto = 12.5m, Cantidad = 3, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 13, TotalImpuestos = 4 },
                x => n.CalcularMontosItemFactura(x, new NotaCliente { Cliente = new Cliente { Exento = exento } }));
            a = nota(false);
            // The preset TotalImpuestos of 4 is overwritten. 12.5 × 3 = 37.5, less 3.75 leaves
            // 33.75. 13% of that is 4.3875. The unit price is 12.5 × 1.13 = 14.125.
            Eq(new decimal?[] { 3.75m, 33.75m, 4.3875m, 14.125m, 38.1375m, 4.3875m }, a.DescuentoMonto, a.SubTotal, a.TotalImpuestos, a.PrecioConImpuesto, a.Total, a.ImpuestoNeto);
            a = nota(true);
            // An exempt client zeroes the rate, the tax and the net tax, so price and total carry
            // no tax.
            Eq(new decimal?[] { 0, 0, 12.5m, 33.75m, 0 }, a.ImpuestoPorcentaje, a.TotalImpuestos, a.PrecioConImpuesto, a.Total, a.ImpuestoNeto);
        }

        [Fact]
        public void MontosDeCompra()
        {
            var l = new CompraItemLogicaNegocio();
            var c = Con(new CompraItem { Total = 339, Cantidad = 3, ImpuestoPorcentaje = 13, DescuentoPorcentaje = 5, PrecioItemNuevoConImp = 120 }, l.CalcularMontosItemCompraSegunTotal);
            // 339 / 3 = 113 per unit, and / 1.13 gives 100. The 5% discount is not applied. The
            // tax is 339 − 300 = 39.
            Eq(new decimal?[] { 0, 100, 300, 100, 39 }, c.DescuentoMonto, c.CostoSinImpuesto, c.SubTotal, c.NuevoCostoSinImp, c.ImpuestoMonto);
            // sin precio nuevo con impuesto también calcula
            Assert.Equal(100m, Con(new CompraItem { Total = 339, Cantidad = 3, ImpuestoPorcentaje = 13 }, l.CalcularMontosItemCompraSegunTotal).CostoSinImpuesto);

            // 50 x 4 con descuento: costo nuevo 45; precio = 45 * (1 + utilidad) * (1 + impuesto)
            Func<decimal, decimal, decimal, bool, CompraItem> compra = (desc, imp, util, recalcular) => Con(new CompraItem { CostoSinImpuesto = 50, Cantidad = 4,
                DescuentoPorcentaje = desc, ImpuestoPorcentaje = imp, Utilidad = util, PrecioItemNuevoConImp = 1 }, x => l.CalcularMontosItemCompra(x, recalcular));
            c = compra(10, 13, 20, true);
            // The average cost with tax is 45 × 1.13 = 50.85. The price is 45 × 1.2 × 1.13 =
            // 61.02.
            Eq(new decimal?[] { 20, 180, 45, 23.4m, 203.4m, 50.85m, 61.02m }, c.DescuentoMonto, c.SubTotal, c.NuevoCostoSinImp, c.ImpuestoMonto, c.Total, c.CostoPromedioConImp, c.PrecioItemNuevoConImp);
            c = compra(10, 0, 20, true);
            // Without tax, the total is 180 and the price is 45 × 1.2 = 54. When recalcular is
            // false, the preset price of 1 stays.
            Eq(new decimal?[] { 0, 180, 54, 50, 1 }, c.ImpuestoMonto, c.Total, c.PrecioItemNuevoConImp, compra(0, 13, 0, true).PrecioItemNuevoConImp, compra(0, 13, 20, false).PrecioItemNuevoConImp);

            // utilidad: round(60 / 1.13, 2) = 53.10, menos el costo 47, sobre 47, a 3 decimales
            Assert.Equal(12.979m, Con(new CompraItem { NuevoCostoSinImp = 47, ImpuestoPorcentaje = 13, PrecioItemNuevoConImp = 60 }, l.CalcularUtilidad).Utilidad);
            Func<decimal, decimal, decimal?> venta = (util, imp) => Con(new CompraItem { NuevoCostoSinImp = 45, Utilidad = util, ImpuestoPorcentaje = imp }, l.CalcularPrecioVenta).PrecioItemNuevoConImp;
            Eq(new decimal?[] { 61.02m, 45 }, venta(20, 13), venta(0, 13));
        }
    }
}
