using System.Data;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using FacturaElectronicaV_4_4;
using Fe43 = Entidades.FE.EsquemaNuevo4_3;
using Xunit;

namespace PuntoVenta.Tests
{
    public class CompraItemTest
    {
        readonly CompraItemLogicaNegocio logica = new CompraItemLogicaNegocio();

        [Fact]
        public void CrearCompraItemGuardarYLeerLaCompra()
        {
            var item = AyudaInventario.Item("Compra");
            item.Costo = 100;
            item.PrecioConImpuesto = 150;
            // With no earlier purchase, the line starts at quantity 1 and the item's cost 100. The
            // total is 100 × 1.13 = 113. Both prices come from PrecioConImpuesto 150, and the
            // comment takes the item's name.
            var c = logica.CrearCompraItem(item, null);
            Assert.Equal(new object[] { 1m, 100m, 100m, 113m, 0m, 13m, 150m, 150m, "01", "Compra", true }, new object[] { c.Cantidad, c.CostoSinImpuesto,
                c.NuevoCostoSinImp, c.Total, c.DescuentoPorcentaje, c.ImpuestoPorcentaje, c.PrecioItemActualConImp, c.PrecioItemNuevoConImp, c.Accion, c.Comentario, c.ActualizarDatos });
            c.IdCompra = Ayuda.Id("CompraItem", "IdCompra");
            c.NumeroLinea = 1;
            c.DescuentoPorcentaje = 5;
            logica.Insertar(c);
            // The row is read back by IdCompra. The stored total stays 113 even though a 5%
            // discount was set before inserting.
            var fila = logica.CompraItem(c.IdCompra).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { item.IdItem, item.Codigo, "Compra", 113m }, new[] { fila["iditem"], fila["codigo"], fila["nombre"], fila["total"] });

            // una compra anterior más cara deja su costo y su descuento; más barata, no
            item.Costo = 90;
            c = logica.CrearCompraItem(item, new CompraItem());
            // 130 is above the last purchase cost of 100, so this line keeps its own cost with no
            // discount: 130 × 1.13 = 146.9.
            var d = logica.CrearCompraItem(new Item { IdItem = item.IdItem, Costo = 130, ImpuestoPorcentaje = 13 }, null);
            Assert.Equal(new decimal?[] { 100, 100, 113, 5, 130, 130, 146.9m, 0 }, new[] { c.CostoSinImpuesto, c.NuevoCostoSinImp, c.Total, c.DescuentoPorcentaje,
                d.CostoSinImpuesto, d.NuevoCostoSinImp, d.Total, d.DescuentoPorcentaje });
        }

        // 4 unidades, subtotal 200, total 226 de la línea 2 "Cafe"
        static void Linea(CompraItem c, decimal impuesto, string codigo)
        {
            // The expected numbers come from that line: unit cost 200 / 4 = 50, and price with tax
            // 226 / 4 = 56.5. The tax rate must reach both the line and its Item.
            Assert.Equal(new object[] { 4m, impuesto, impuesto, 56.5m, 226m, 50m, 50m, 0m, 2, "01", codigo, "Cafe", true }, new object[] { c.Cantidad, c.ImpuestoPorcentaje,
                c.Item.ImpuestoPorcentaje, c.PrecioItemNuevoConImp, c.Total, c.CostoSinImpuesto, c.NuevoCostoSinImp, c.DescuentoPorcentaje, c.NumeroLinea, c.Accion, c.CodigoBarrasCE, c.DescripcionCE, c.ActualizarDatos });
        }

        [Fact]
        public void CrearCompraItemDetalleDesdeLineasRecibidas()
        {
            var l43 = new Fe43.LineaDetalle { NumeroLinea = 2, Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Detalle = "Cafe" };
            // Without a commercial code or tax, the rate is 0 and the barcode is "".
            Linea(logica.CrearCompraItemDetalle(l43, null), 0, "");
            l43.CodigoComercial = new Fe43.CodigoComercial { Codigo = "ABC" };
            l43.Impuesto = new[] { new Fe43.Impuesto { Tarifa = 13 } }.ToList();
            Linea(logica.CrearCompraItemDetalle(l43, null), 13, "ABC");

            // The 4.4 schema carries NumeroLinea as the string "2", and the line must come out as
            // the int 2.
            Linea(logica.CrearCompraItemDetalleTiqV4_4(new TiqueteElectronicoLineaDetalle { NumeroLinea = "2", Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Detalle = "Cafe",
                CodigoComercial = new[] { new CodigoType { Codigo = "ABC" } }, Impuesto = new[] { new ImpuestoType { Tarifa = 13 } } }, null), 13, "ABC");

            Linea(logica.CrearCompraItemDetalleFactV4_4(new FacturaElectronicaLineaDetalle { NumeroLinea = "2", Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Detalle = "Cafe",
                CodigoComercial = new[] { new CodigoTypeFE { Codigo = "ABC" } }, Impuesto = new[] { new ImpuestoTypeFE { Tarifa = 13 } } }, null), 13, "ABC");

            // In a confirmation detail, Comentario plays the role of Detalle.
            Linea(logica.CrearCompraItemDetalle(new ConfirmacionComprobanteElectronicoDetalle { NumeroLinea = 2, Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226,
                Comentario = "Cafe", Codigo = "ABC", ImpuestoPorcentaje = 13 }, null), 13, "ABC");
        }
    }
}
