using System;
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
    public class MovimientoInventarioTest
    {
        readonly MovimientoInventarioLogicaNegocio logica = new MovimientoInventarioLogicaNegocio();
        readonly MovimientoInventarioItemLogicaNegocio lineas = new MovimientoInventarioItemLogicaNegocio();

        // un movimiento con una línea por (ítem, cantidad) en la bodega 1
        static MovimientoInventario Mov(string tipo, int? proveedor, DateTime fecha, int? caja, params object[] lineas)
        {
            // The arguments are read as (Item, quantity) pairs. A trailing unpaired value is
            // dropped by Length / 2.
            return new MovimientoInventario { TipoMovimiento = tipo, IdProveedor = proveedor, FechaRegistro = fecha, IdCaja = caja, listaMovimientoInventarioItems = Enumerable.Range(0, lineas.Length / 2)
                .Select(i => new MovimientoInventarioItem { IdItem = ((Item)lineas[2 * i]).IdItem, IdBodega = 1, Cantidad = Convert.ToDecimal(lineas[2 * i + 1]) }).ToList() };
        }

        decimal?[] Cantidades(MovimientoInventario m)
        {
            // The quantities come back as stored, in line order.
            return lineas.Consultar(new MovimientoInventarioItem { IdMovimientoInventario = m.IdMovimientoInventario }).Select(x => x.Cantidad).ToArray();
        }

        [Fact]
        public void SalidaDeInventarioConProveedor()
        {
            int proveedor = Ayuda.Id("Item", "IdProveedor");
            Item a = AyudaInventario.Item("Mov A", 10), b = AyudaInventario.Item("Mov B", 10);
            var salida = Mov("02", proveedor, DateTime.Now, null, a, 3, b, 2);
            logica.RegistrarMovimientoInventario(salida, "01");
            // A "02" exit stores its quantities as negatives and takes them off stock: 10 − 3 = 7,
            // 10 − 2 = 8.
            Assert.Equal(new decimal?[] { -3, -2 }, Cantidades(salida));
            Assert.Equal(new[] { 7m, 8m }, new[] { Ayuda.Existencias(a.IdItem), Ayuda.Existencias(b.IdItem) });
            // The movement's supplier is written onto each item.
            Assert.All(new[] { a, b }, x => Assert.Equal(proveedor, new ItemLogicaNegocio().Obtener(x).IdProveedor));
        }

        [Fact]
        public void AjustarInventarioFijaExistenciasYParametro36()
        {
            int proveedor = Ayuda.Id("Item", "IdProveedor");
            var item = AyudaInventario.Item("Ajuste", 10);
            var ajuste = Mov("01", null, DateTime.Now, null, item, 5);
            // An adjustment sets stock to the Item's Existencias, 12, while the line keeps the
            // quantity given, 5.
            logica.AjustarInventario(ajuste, new Item { IdItem = item.IdItem, Existencias = 12 }, "01");
            Assert.Equal(12, Ayuda.Existencias(item.IdItem));
            Assert.Equal(new decimal?[] { 5 }, Cantidades(ajuste));

            // en una transacción que no se completa: con "0" todo vuelve atrás; con "1" quedan el inventario y el proveedor
            foreach (string valor in new[] { "0", "1" })
            {
                var otro = AyudaInventario.Item("Ajuste " + valor, 10);
                Ayuda.ConParametro(36, valor, () =>
                {
                    // The scope is disposed without Complete, so the ambient transaction rolls
                    // back.
                    using (new TransactionScope())
                        logica.AjustarInventario(Mov("01", proveedor, DateTime.Now, null, otro, 5), new Item { IdItem = otro.IdItem, Existencias = 12 }, "01");
                });
                // In both cases, no movement line survives the rollback.
                Assert.Empty(lineas.Consultar(new MovimientoInventarioItem { IdItem = otro.IdItem }));
                Assert.Equal(valor == "1" ? 12 : 10, Ayuda.Existencias(otro.IdItem));
                Assert.Equal(valor == "1" ? proveedor : null, new ItemLogicaNegocio().Obtener(otro).IdProveedor);
            }
        }

        [Fact]
        public void ReportesYCantidadSegunFecha()
        {
            int caja = Ayuda.Id("MovimientoInventario", "IdCaja") + 100;
            Item hijo = AyudaInventario.Item("Rep hijo"), padre = AyudaInventario.Item("Rep padre", 0);
            new ItemRecetaLogicaNegocios().Registrar(new[] { new ItemReceta { IdItem = padre.IdItem, IdItemHijo = hijo.IdItem } }.ToList());
            var d = new DateTime(2001, 1, 1);
            logica.RegistrarMovimientoInventario(Mov("01", null, d, null, padre, 10), "01");
            logica.RegistrarMovimientoInventario(Mov("01", null, d.AddDays(1), caja, hijo, 4), "01");
            logica.RegistrarMovimientoInventario(Mov("02", null, d.AddDays(4).AddHours(10), caja, padre, 3), "01");
            // Stock on a date counts that whole day: 0 before the entry, 10 after it, and 7 at the
            // start of the day of the exit made at 10:00.
            Assert.Equal(new[] { 0m, 10m, 7m }, new[] { -1, 2, 4 }.Select(n => lineas.ObtenerCantidadInventarioSegunFecha(d.AddDays(n), padre.IdItem.Value)));
            var t = lineas.ReporteMovimientoInventarioItem(d, d.AddDays(3), padre.IdItem.Value, true).Tables[0];
            // The padre report also lists the recipe child, after the padre.
            Assert.Equal(new[] { padre.IdItem, hijo.IdItem }, t.Rows.Cast<DataRow>().Select(r => (int?)(int)r["iditem"]));

            // el padre se vende (2) en una factura cobrada en la caja y en otra anulada; con receta el hijo cuenta lo que consume el padre
            int factura = Ayuda.Id("Factura", "IdFactura");
            foreach (var f in new[] { factura, factura + 1 })
            {
                // The second invoice has state "03". The expected sold quantities below count only
                // the first one.
                Sql.Ejecutar("insert into factura (idfactura, fecharegistro, estado) values (@p0, @p1, @p2)", f, d.AddDays(2), f == factura ? "01" : "03");
                Sql.Ejecutar("insert into facturaitem (idfactura, numerolinea, iditem, cantidad) values (@p0, 1, @p1, 2)", f, padre.IdItem);
            }
            // Only the first invoice is tied to the cash register through a money movement.
            Sql.Ejecutar("insert into movimientodinero (idmovientodinero, idcaja, idfactura) values (@p0, @p1, @p2)", Ayuda.Id("MovimientoDinero", "IdMovientoDinero"), caja, factura);
            Func<DataSet, Item, decimal[]> fila = (ds, item) => ds.Tables[0].Select("iditem = " + item.IdItem)
                .Select(r => new[] { "cantidadvendida", "cantidadmovimientos", "existencias" }.Select(c => Convert.ToDecimal(r[c])).ToArray()).SingleOrDefault();
            var ds1 = lineas.ReporteMovimientoInventarioGeneral(d, d.AddDays(30), true, true, true);
            // Padre: sold 2, moves 10 − 3 = 7, stock 7. Hijo: sold 2 through the recipe, moves 4,
            // stock 4.
            Assert.Equal(new[] { 2m, 7m, 7m, 2m, 4m, 4m }, fila(ds1, padre).Concat(fila(ds1, hijo)));
            var ds3 = lineas.ReporteMovimientoInventarioPorCaja(caja, false, true, null);
            // By cash register, padre only counts the exit made there, −3. Hijo's entry was made
            // in that register, so it shows 4.
            Assert.Equal(new[] { 2m, -3m, 7m, 0m, 4m, 4m }, fila(ds3, padre).Concat(fila(ds3, hijo)));
        }
    }
}
