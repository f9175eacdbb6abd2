using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Restaurante;
using LogicaNegocios.Restaurante;
using Xunit;

namespace PuntoVenta.Tests
{
    public class J13MovimientoInventarioTest
    {
        static MovimientoInventario Movimiento(string tipo, int? proveedor, DateTime fecha, int? caja, params Item[] items)
        {
            return new MovimientoInventario { TipoMovimiento = tipo, IdProveedor = proveedor, FechaRegistro = fecha, IdCaja = caja,
                listaMovimientoInventarioItems = items.Select(x => new MovimientoInventarioItem { IdItem = x.IdItem, IdBodega = 1, Cantidad = x.Existencias }).ToList() };
        }

        static decimal?[] Cantidades(int? idMovimiento)
        {
            return new MovimientoInventarioItemLogicaNegocio().Consultar(new MovimientoInventarioItem { IdMovimientoInventario = idMovimiento }).Select(x => x.Cantidad).ToArray();
        }

        [Fact]
        public void SalidaYEntradaDeInventario()
        {
            int proveedor = Inv.Id("Item", "IdProveedor");
            var a = Inv.Item("Mov A", 10);
            var b = Inv.Item("Mov B", 10);
            var logica = new MovimientoInventarioLogicaNegocio();
            var salida = Movimiento("02", proveedor, DateTime.Now, null, new Item { IdItem = a.IdItem, Existencias = 3 }, new Item { IdItem = b.IdItem, Existencias = 2 });
            logica.RegistrarMovimientoInventario(salida, "01");

            Assert.Equal("02", logica.Obtener(new MovimientoInventario { IdMovimientoInventario = salida.IdMovimientoInventario }).TipoMovimiento);
            Assert.Equal(new decimal?[] { -3, -2 }, Cantidades(salida.IdMovimientoInventario));
            Assert.Equal(new[] { 7m, 8m }, new[] { Inv.Existencias(a.IdItem), Inv.Existencias(b.IdItem) });
            var items = new ItemLogicaNegocio();
            Assert.Equal(proveedor, items.Obtener(new Item { IdItem = a.IdItem }).IdProveedor);
            Assert.Equal(proveedor, items.Obtener(new Item { IdItem = b.IdItem }).IdProveedor);

            var entrada = Movimiento("01", null, DateTime.Now, null, new Item { IdItem = a.IdItem, Existencias = 5 });
            logica.RegistrarMovimientoInventario(entrada, "01");
            Assert.Equal(new decimal?[] { 5 }, Cantidades(entrada.IdMovimientoInventario));
            Assert.Equal(12, Inv.Existencias(a.IdItem));
        }

        [Fact]
        public void AjustarInventarioFijaExistenciasYParametro36()
        {
            int proveedor = Inv.Id("Item", "IdProveedor");
            var logica = new MovimientoInventarioLogicaNegocio();
            var item = Inv.Item("Ajuste", 10);
            var ajuste = Movimiento("01", null, DateTime.Now, null, new Item { IdItem = item.IdItem, Existencias = 5 });
            logica.AjustarInventario(ajuste, new Item { IdItem = item.IdItem, Existencias = 12 }, "01");
            Assert.Equal(12, Inv.Existencias(item.IdItem));
            Assert.Equal(new decimal?[] { 5 }, Cantidades(ajuste.IdMovimientoInventario));

            // en una transacción que no se completa: con "0" todo vuelve atrás; con "1" el inventario y el proveedor quedan
            foreach (string valor in new[] { "0", "1" })
            {
                var otro = Inv.Item("Ajuste " + valor, 10);
                var mov = Movimiento("01", proveedor, DateTime.Now, null, new Item { IdItem = otro.IdItem, Existencias = 5 });
                Inv.ConParametro(36, valor, () =>
                {
                    using (new TransactionScope())
                        logica.AjustarInventario(mov, new Item { IdItem = otro.IdItem, Existencias = 12 }, "01");
                });
                Assert.Empty(new MovimientoInventarioItemLogicaNegocio().Consultar(new MovimientoInventarioItem { IdItem = otro.IdItem }));
                Assert.Equal(valor == "1" ? 12 : 10, Inv.Existencias(otro.IdItem));
                Assert.Equal(valor == "1" ? proveedor : (int?)null, new ItemLogicaNegocio().Obtener(new Item { IdItem = otro.IdItem }).IdProveedor);
            }
        }

        [Fact]
        public void ReportesYCantidadSegunFecha()
        {
            var logica = new MovimientoInventarioLogicaNegocio();
            var items = new MovimientoInventarioItemLogicaNegocio();
            int caja = Inv.Id("MovimientoInventario", "IdCaja") + 100;
            var hijo = Inv.Item("Rep hijo");
            var padre = Inv.Item("Rep padre", 0);
            new ItemRecetaLogicaNegocios().Registrar(new List<ItemReceta> { new ItemReceta { IdItem = padre.IdItem, IdItemHijo = hijo.IdItem } });
            var d = new DateTime(2001, 1, 1);
            logica.RegistrarMovimientoInventario(Movimiento("01", null, d, null, new Item { IdItem = padre.IdItem, Existencias = 10 }), "01");
            logica.RegistrarMovimientoInventario(Movimiento("01", null, d.AddDays(1), caja, new Item { IdItem = hijo.IdItem, Existencias = 4 }), "01");
            logica.RegistrarMovimientoInventario(Movimiento("02", null, d.AddDays(4).AddHours(10), caja, new Item { IdItem = padre.IdItem, Existencias = 3 }), "01");

            Assert.Equal(new[] { 0m, 10m, 7m }, new[] { d.AddDays(-1), d.AddDays(2), d.AddDays(4) }.Select(f => items.ObtenerCantidadInventarioSegunFecha(f, padre.IdItem.Value)));
            Assert.Equal(7, Inv.Existencias(padre.IdItem));

            Assert.Equal(2, items.ReporteMovimientoInventarioItem(d, d.AddDays(30), padre.IdItem.Value, false).Tables[0].Rows.Count);
            var t = items.ReporteMovimientoInventarioItem(d, d.AddDays(3), padre.IdItem.Value, true).Tables[0];
            Assert.Equal(new[] { padre.IdItem, hijo.IdItem }, t.Rows.Cast<DataRow>().Select(r => (int?)(int)r["iditem"]));

            // una venta del padre (2 unidades) y una anulada; con receta el hijo cuenta lo que consume el padre
            int factura = Inv.Id("Factura", "IdFactura");
            foreach (var f in new[] { new { Id = factura, Estado = "01" }, new { Id = factura + 1, Estado = "03" } })
            {
                Sql.Ejecutar("insert into factura (idfactura, fecharegistro, estado) values (@p0, @p1, @p2)", f.Id, d.AddDays(2), f.Estado);
                Sql.Ejecutar("insert into facturaitem (idfactura, numerolinea, iditem, cantidad) values (@p0, 1, @p1, 2)", f.Id, padre.IdItem);
            }
            Sql.Ejecutar("insert into movimientodinero (idmovientodinero, idcaja, idfactura) values (@p0, @p1, @p2)", Inv.Id("MovimientoDinero", "IdMovientoDinero"), caja, factura);

            Func<DataTable, int?, decimal[]> fila = (tabla, id) => tabla.Select("iditem = " + id).Select(r => new[] { "cantidadvendida", "cantidadmovimientos", "existencias" }.Select(c => Convert.ToDecimal(r[c])).ToArray()).SingleOrDefault();
            t = items.ReporteMovimientoInventarioGeneral(d, d.AddDays(30), true, true, true).Tables[0];
            Assert.Equal(new[] { 2m, 7m, 7m }, fila(t, padre.IdItem));
            Assert.Equal(new[] { 2m, 4m, 4m }, fila(t, hijo.IdItem));
            t = items.ReporteMovimientoInventarioGeneral(d, d.AddDays(30), false, false, null).Tables[0];
            Assert.Equal(new[] { 2m, 0m, 7m }, fila(t, padre.IdItem));
            Assert.Null(fila(t, hijo.IdItem));

            t = items.ReporteMovimientoInventarioPorCaja(caja, false, true, null).Tables[0];
            Assert.Equal(new[] { 2m, -3m, 7m }, fila(t, padre.IdItem));
            Assert.Equal(new[] { 0m, 4m, 4m }, fila(t, hijo.IdItem));
        }
    }
}
