using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using FacturaElectronicaV_4_4;
using Fe43 = Entidades.FE.EsquemaNuevo4_3;
using Xunit;

namespace PuntoVenta.Tests
{
    public class J24CompraItemTest
    {
        readonly CompraItemLogicaNegocio logica = new CompraItemLogicaNegocio();

        [Fact]
        public void CrearCompraItemGuardarYLeerLaCompra()
        {
            var item = Inv.Item("Compra J24");
            item.Costo = 100;
            item.PrecioConImpuesto = 150;
            item.CodigoBarras = "B24";
            var c = logica.CrearCompraItem(item, null);
            Assert.Equal(new decimal?[] { 1, 100, 100, 113, 0, 13, 150, 150 }, new[] { c.Cantidad, c.CostoSinImpuesto, c.NuevoCostoSinImp, c.Total, c.DescuentoPorcentaje, c.ImpuestoPorcentaje, c.PrecioItemActualConImp, c.PrecioItemNuevoConImp });
            Assert.Equal(new[] { "01", "Compra J24", "B24" }, new[] { c.Accion, c.Comentario, c.CodigoBarras });
            Assert.True(c.ActualizarDatos);

            int compra = Inv.Id("CompraItem", "IdCompra");
            c.IdCompra = compra;
            c.NumeroLinea = 1;
            c.DescuentoPorcentaje = 5;
            logica.Insertar(c);
            var fila = logica.CompraItem(compra).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { item.IdItem, item.Codigo, "Compra J24", 113m }, new[] { fila["iditem"], fila["codigo"], fila["nombre"], fila["total"] });

            // una compra anterior más cara conserva su costo y su descuento; una más barata no cuenta
            item.Costo = 90;
            c = logica.CrearCompraItem(item, new CompraItem());
            Assert.Equal(new decimal?[] { 100, 100, 113, 5 }, new[] { c.CostoSinImpuesto, c.NuevoCostoSinImp, c.Total, c.DescuentoPorcentaje });
            item.Costo = 130;
            c = logica.CrearCompraItem(item, null);
            Assert.Equal(new decimal?[] { 130, 130, 146.9m, 0 }, new[] { c.CostoSinImpuesto, c.NuevoCostoSinImp, c.Total, c.DescuentoPorcentaje });
            c = logica.CrearCompraItem(new Item { IdItem = Inv.Id("Item", "IdItem") }, null);
            Assert.Equal(new decimal?[] { 0, 0, 0 }, new[] { c.CostoSinImpuesto, c.Total, c.ImpuestoPorcentaje });
        }

        static void LineaRecibida(CompraItem c, decimal impuesto, string codigo)
        {
            Assert.Equal(new decimal?[] { 4, impuesto, impuesto, 56.5m, 226, 50, 50, 0 }, new[] { c.Cantidad, c.ImpuestoPorcentaje, c.Item.ImpuestoPorcentaje, c.PrecioItemNuevoConImp, c.Total, c.CostoSinImpuesto, c.NuevoCostoSinImp, c.DescuentoPorcentaje });
            Assert.Equal(new object[] { 2, "01", codigo, "Cafe", true }, new object[] { c.NumeroLinea, c.Accion, c.CodigoBarrasCE, c.DescripcionCE, c.ActualizarDatos });
        }

        [Fact]
        public void CrearCompraItemDetalleDesdeLineasRecibidas()
        {
            LineaRecibida(logica.CrearCompraItemDetalle(new Fe43.LineaDetalle { NumeroLinea = 2, Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Detalle = "Cafe",
                CodigoComercial = new Fe43.CodigoComercial { Codigo = "ABC" }, Impuesto = new List<Fe43.Impuesto> { new Fe43.Impuesto { Tarifa = 13 } } }, null), 13, "ABC");
            LineaRecibida(logica.CrearCompraItemDetalle(new Fe43.LineaDetalle { NumeroLinea = 2, Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Detalle = "Cafe" }, null), 0, "");

            LineaRecibida(logica.CrearCompraItemDetalleTiqV4_4(new TiqueteElectronicoLineaDetalle { NumeroLinea = "2", Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Detalle = "Cafe",
                CodigoComercial = new[] { new CodigoType { Codigo = "ABC" } }, Impuesto = new[] { new ImpuestoType { Tarifa = 13 } } }, null), 13, "ABC");
            LineaRecibida(logica.CrearCompraItemDetalleTiqV4_4(new TiqueteElectronicoLineaDetalle { NumeroLinea = "2", Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Detalle = "Cafe" }, null), 0, "");

            LineaRecibida(logica.CrearCompraItemDetalleFactV4_4(new FacturaElectronicaLineaDetalle { NumeroLinea = "2", Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Detalle = "Cafe",
                CodigoComercial = new[] { new CodigoTypeFE { Codigo = "ABC" } }, Impuesto = new[] { new ImpuestoTypeFE { Tarifa = 13 } } }, null), 13, "ABC");

            LineaRecibida(logica.CrearCompraItemDetalle(new ConfirmacionComprobanteElectronicoDetalle { NumeroLinea = 2, Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226,
                Comentario = "Cafe", Codigo = "ABC", ImpuestoPorcentaje = 13 }, null), 13, "ABC");
            LineaRecibida(logica.CrearCompraItemDetalle(new ConfirmacionComprobanteElectronicoDetalle { NumeroLinea = 2, Cantidad = 4, SubTotal = 200, MontoTotalLinea = 226, Comentario = "Cafe" }, null), 0, "");
        }
    }
}
