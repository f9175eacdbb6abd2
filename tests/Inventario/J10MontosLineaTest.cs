using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    // Montos de línea: los valores esperados salen a mano de la regla que escribe cada método.
    public class J10MontosLineaTest
    {
        static void Igual(decimal?[] esperado, params decimal?[] real)
        {
            Assert.Equal(esperado, real);
        }

        [Fact]
        public void CalculosDeItem()
        {
            var l = new ItemLogicaNegocio();
            // precio con impuesto -> sin impuesto redondeado a 2 -> utilidad sobre el costo (redondeo al par)
            var i = l.CalcularUtilidad(new Item { Costo = 80, ImpuestoPorcentaje = 13, PrecioConImpuesto = 100 });
            Igual(new decimal?[] { 88.50m, 10.62m }, i.PrecioSinImpuesto, i.Utilidad);
            Assert.Equal(0, l.CalcularUtilidad(new Item { Costo = 0, ImpuestoPorcentaje = 13, PrecioConImpuesto = 100 }).Utilidad);
            Assert.Equal(100, l.CalcularMonton(new Item { Costo = 80, Utilidad = 25 }).PrecioSinImpuesto);
            // la utilidad se anula: sin precio sin impuesto sale del costo; con él, se le suma el impuesto
            i = l.CalcularPrecioConImpuesto(new Item { Costo = 100, Utilidad = 50, ImpuestoPorcentaje = 13 });
            Igual(new decimal?[] { 100, 113 }, i.PrecioSinImpuesto, i.PrecioConImpuesto);
            Assert.Equal(101.7m, l.CalcularPrecioConImpuesto(new Item { Costo = 100, PrecioSinImpuesto = 90, ImpuestoPorcentaje = 13 }).PrecioConImpuesto);
            Assert.Equal(100, l.CalcularPrecioConImpuesto(new Item { Costo = 100, PrecioSinImpuesto = 90, ImpuestoPorcentaje = 0 }).PrecioConImpuesto);
            Assert.Equal(100, l.CalcularPrecioSinImpuesto(new Item { Costo = 100, Utilidad = 50 }).PrecioSinImpuesto);

            i = l.CalcularMontosSegunDescuentoCliente(new Item { PrecioSinImpuesto = 100, ImpuestoPorcentaje = 13 }, 10);
            Igual(new decimal?[] { 90, 101.7m }, i.PrecioSinImpuesto, i.PrecioConImpuesto);
            i = l.CalcularMontosSegunDescuentoCliente(new Item { PrecioSinImpuesto = 100, ImpuestoPorcentaje = 0 }, 0);
            Igual(new decimal?[] { 100, 100 }, i.PrecioSinImpuesto, i.PrecioConImpuesto);

            Igual(new decimal?[] { 100, 80, 0 }, l.ObtenerPrecioSinImpuesto(80, 25), l.ObtenerPrecioSinImpuesto(80, 0), l.ObtenerPrecioSinImpuesto(0, 25));
            Igual(new decimal?[] { 25, 0 }, l.CalcularUtilidad(80m, 100m), l.CalcularUtilidad(0m, 100m));
            Igual(new decimal?[] { 113, 100, 0 }, l.CalcularPrecioConImpuesto(100m, 13m), l.CalcularPrecioConImpuesto(100m, 0m), l.CalcularPrecioConImpuesto(0m, 13m));
        }

        [Fact]
        public void MontosDeProforma()
        {
            var l = new ProformaItemLogicaNegocio();
            // total 100 por 3: precio con impuesto 33.333 (3 decimales), sin impuesto /1.13 a 5 decimales
            var p = new ProformaItem { Total = 100, Cantidad = 3, ImpuestoPorcentaje = 13, DescuentoPorcentaje = 5 };
            l.CalcularMontosItemProformaSegunTotal(p);
            Igual(new decimal?[] { 0, 29.49823m, 88.49469m, 11.50431m, 33.333m }, p.DescuentoMonto, p.PrecioSinImpuesto, p.SubTotal, p.TotalImpuestos, p.PrecioConImpuesto);

            p = new ProformaItem { PrecioSinImpuesto = 50, Cantidad = 4, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 13 };
            l.CalcularMontosItemProforma(p);
            Igual(new decimal?[] { 20, 180, 23.4m, 203.4m }, p.DescuentoMonto, p.SubTotal, p.TotalImpuestos, p.Total);
            p = new ProformaItem { PrecioSinImpuesto = 50, Cantidad = 4, DescuentoPorcentaje = 0, ImpuestoPorcentaje = 0 };
            l.CalcularMontosItemProforma(p);
            Igual(new decimal?[] { 0, 200, 0, 200 }, p.DescuentoMonto, p.SubTotal, p.TotalImpuestos, p.Total);
        }

        [Fact]
        public void MontosDeNotaCliente()
        {
            var l = new NotaClienteItemLogicaNegocio();
            var n = new NotaClienteItem { Total = 50, Cantidad = null, ImpuestoPorcentaje = 13, ExoneracionMonto = 0 };
            l.CalcularMontosItemFacturaSegunTotal(n);
            Igual(new decimal?[] { 1, 44.24779m, 44.24779m, 5.75221m, 50, 5.75221m }, n.Cantidad, n.PrecioSinImpuesto, n.SubTotal, n.TotalImpuestos, n.PrecioConImpuesto, n.ImpuestoNeto);

            n = new NotaClienteItem { PrecioSinImpuesto = 12.5m, Cantidad = 3, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 13 };
            l.CalcularMontosItemFactura(n, new NotaCliente { Cliente = new Cliente { Exento = false } });
            Igual(new decimal?[] { 3.75m, 33.75m, 4.3875m, 14.125m, 38.1375m, 4.3875m, 0 }, n.DescuentoMonto, n.SubTotal, n.TotalImpuestos, n.PrecioConImpuesto, n.Total, n.ImpuestoNeto, n.ExoneracionMonto);
            // cliente exento: sin impuesto
            n = new NotaClienteItem { PrecioSinImpuesto = 12.5m, Cantidad = 3, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 13, TotalImpuestos = 4 };
            l.CalcularMontosItemFactura(n, new NotaCliente { Cliente = new Cliente { Exento = true } });
            Igual(new decimal?[] { 0, 0, 12.5m, 33.75m, 0 }, n.ImpuestoPorcentaje, n.TotalImpuestos, n.PrecioConImpuesto, n.Total, n.ImpuestoNeto);
        }

        [Fact]
        public void MontosDeCompra()
        {
            var l = new CompraItemLogicaNegocio();
            var c = new CompraItem { Total = 339, Cantidad = 3, ImpuestoPorcentaje = 13, DescuentoPorcentaje = 5, PrecioItemNuevoConImp = 120 };
            l.CalcularMontosItemCompraSegunTotal(c);
            Igual(new decimal?[] { 0, 100, 300, 100, 39 }, c.DescuentoMonto, c.CostoSinImpuesto, c.SubTotal, c.NuevoCostoSinImp, c.ImpuestoMonto);

            // costo 50 x 4, 10 % de descuento, 13 % de impuesto, 20 % de utilidad sobre el costo nuevo 45
            c = new CompraItem { CostoSinImpuesto = 50, Cantidad = 4, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 13, Utilidad = 20 };
            l.CalcularMontosItemCompra(c, true);
            Igual(new decimal?[] { 20, 180, 45, 23.4m, 203.4m, 50.85m, 61.02m }, c.DescuentoMonto, c.SubTotal, c.NuevoCostoSinImp, c.ImpuestoMonto, c.Total, c.CostoPromedioConImp, c.PrecioItemNuevoConImp);
            c = new CompraItem { CostoSinImpuesto = 50, Cantidad = 4, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 0, Utilidad = 20 };
            l.CalcularMontosItemCompra(c, true);
            Igual(new decimal?[] { 0, 180, 54 }, c.ImpuestoMonto, c.Total, c.PrecioItemNuevoConImp);
            c = new CompraItem { CostoSinImpuesto = 50, Cantidad = 4, DescuentoPorcentaje = 0, ImpuestoPorcentaje = 13, Utilidad = 0 };
            l.CalcularMontosItemCompra(c, true);
            Assert.Equal(50, c.PrecioItemNuevoConImp);
            c = new CompraItem { CostoSinImpuesto = 50, Cantidad = 4, DescuentoPorcentaje = 0, ImpuestoPorcentaje = 13, Utilidad = 20, PrecioItemNuevoConImp = 1 };
            l.CalcularMontosItemCompra(c, false);
            Assert.Equal(1, c.PrecioItemNuevoConImp);

            // utilidad: precio nuevo / 1.13 a 2 decimales, menos el costo, sobre el costo, a 3 decimales
            c = new CompraItem { NuevoCostoSinImp = 47, ImpuestoPorcentaje = 13, PrecioItemNuevoConImp = 60 };
            l.CalcularUtilidad(c);
            Assert.Equal(12.979m, c.Utilidad);
            c = new CompraItem { NuevoCostoSinImp = 0, ImpuestoPorcentaje = 13, PrecioItemNuevoConImp = 60 };
            l.CalcularUtilidad(c);
            Assert.Equal(0, c.Utilidad);

            c = new CompraItem { NuevoCostoSinImp = 45, Utilidad = 20, ImpuestoPorcentaje = 13 };
            l.CalcularPrecioVenta(c);
            Assert.Equal(61.02m, c.PrecioItemNuevoConImp);
            c = new CompraItem { NuevoCostoSinImp = 45, Utilidad = 20, ImpuestoPorcentaje = 0 };
            l.CalcularPrecioVenta(c);
            Assert.Equal(54, c.PrecioItemNuevoConImp);
            c = new CompraItem { NuevoCostoSinImp = 45, Utilidad = 0, ImpuestoPorcentaje = 13 };
            l.CalcularPrecioVenta(c);
            Assert.Equal(45, c.PrecioItemNuevoConImp);
        }
    }
}
