using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Restaurante;
using Entidades.Ventas;
using LogicaNegocios.Restaurante;
using LogicaNegocios.Ventas;
using Xunit;

namespace PuntoVenta.Tests
{
    public class ItemTest
    {
        readonly ItemLogicaNegocio logica = new ItemLogicaNegocio();

        /// <summary>
        /// Single(): the item must have exactly one recipe child after each registration.
        /// </summary>
        int? Hijo(Item item) { return new ItemRecetaLogicaNegocios().Consultar(new ItemReceta { IdItem = item.IdItem }).Single().IdItemHijo; }

        [Fact]
        public void RegistrarItemConRecetaSucursalYExistencias()
        {
            var sucursal = new ClienteSucursal { IdCliente = Ayuda.Id("ClienteSucursal", "IdCliente"), Accion = "01" };
            // The branch is registered first so that its IdClienteSucursal exists for the item
            // link.
            new ClienteSucursalLogicaNegocios().Registrar(sucursal);
            var item = new Item { Nombre = "Combo", ListaItemRecetas = new List<ItemReceta> { new ItemReceta { IdItemHijo = AyudaInventario.Item("Hijo 1").IdItem } },
                ListaClienteSucursalItem = new List<ClienteSucursalItem> { new ClienteSucursalItem { IdClienteSucursal = sucursal.IdClienteSucursal, Accion = "01" } } };
            logica.RegistrarItem(item, "01", true, 7);
            Assert.Equal(item.ListaItemRecetas[0].IdItemHijo, Hijo(item));
            Assert.Equal(sucursal.IdClienteSucursal, new ClienteSucursalItemLogicaNegocios().Obtener(null, null, item.IdItem).Single().IdClienteSucursal);
            // A new item with the stock flag set gets exactly the quantity given.
            Assert.Equal(7, Ayuda.Existencias(item.IdItem));

            // "02" modifica, cambia la receta y fija (no suma) las existencias; "03" elimina sin tocarlas
            item.Nombre = "Combo b";
            item.ListaItemRecetas = new List<ItemReceta> { new ItemReceta { IdItemHijo = AyudaInventario.Item("Hijo 2").IdItem } };
            item.ListaClienteSucursalItem = null;
            logica.RegistrarItem(item, "02", true, 3);
            Assert.Equal("Combo b", logica.Obtener(new Item { IdItem = item.IdItem }).Nombre);
            Assert.Equal(item.ListaItemRecetas[0].IdItemHijo, Hijo(item));
            Assert.Equal(3, Ayuda.Existencias(item.IdItem));
            // The 99 is ignored: deleting leaves stock at 3.
            logica.RegistrarItem(item, "03", true, 99);
            // After "03", Obtener returns null instead of throwing.
            Assert.Null(logica.Obtener(new Item { IdItem = item.IdItem }));
            Assert.Equal(3, Ayuda.Existencias(item.IdItem));
        }

        [Fact]
        public void ConsultasDatosDeCompraYReportes()
        {
            int proveedor = Ayuda.Id("Item", "IdProveedor");
            // The random brand makes the name and code searches hit only this test's items.
            string marca = "Zq" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            // bajo holds 2 against a minimum of 5, and alto holds 8. bajo is shown in the menu and
            // alto is not.
            var bajo = AyudaInventario.Item("CAFE " + marca.ToUpper(), 2, x => { x.Codigo = "COD-" + marca; x.IdProveedor = proveedor; x.ExistenciaMinima = 5; x.MostrarEnMenu = true; x.CodigoProveedor = "P1"; x.CategoriaMenu = "Bebidas"; });
            var alto = AyudaInventario.Item("Sobre minimo", 8, x => { x.IdProveedor = proveedor; x.ExistenciaMinima = 5; x.MostrarEnMenu = false; x.CategoriaMenu = "Bebidas"; });
            System.Func<string, string, bool, bool, List<Item>> buscar = (nombre, codigo, like, todo) =>
                logica.ConsultarConDetalle(new Item { Nombre = nombre, Codigo = codigo }, "10", like, todo);
            // With parameter 57 at "0", the lowercase name finds nothing. The upper-case brand
            // with the last flag true, and the code with like, each find bajo.
            Ayuda.ConParametro(57, "0", () =>
            {
                Assert.Empty(buscar("cafe " + marca, null, false, false));
                Assert.Equal(2, buscar(marca.ToUpper(), null, false, true).Single().Existencias);
                Assert.Single(buscar(null, marca, true, false));
            });
            // With 57 at "1", the same lowercase search that found nothing now returns bajo.
            Ayuda.ConParametro(57, "1", () => Assert.Equal(bajo.IdItem, buscar("cafe " + marca, null, false, false).Single().IdItem));
            Assert.Single(logica.ConsultarConDetalle(new Item { Nombre = "CAFE" }, "1", false, false));
            Assert.Contains(bajo.IdItem, logica.ObtenerItems(true, true).Select(x => x.IdItem));
            Assert.DoesNotContain(alto.IdItem, logica.ObtenerItems(true, null).Select(x => x.IdItem));

            logica.ActualizarCABYS(new Item { IdItem = bajo.IdItem, Cabys = "1234567890123" });
            Assert.Equal("1234567890123", logica.Obtener(new Item { IdItem = bajo.IdItem }).Cabys);
            // el código del proveedor pasa al otro ítem y se le quita al que lo tenía
            logica.ActualizarDatos(new Item { IdItem = alto.IdItem, Costo = 20, Utilidad = 50, PrecioSinImpuesto = 30, PrecioConImpuesto = 33.9m, IdProveedor = proveedor, CodigoProveedor = "P1" });
            var leido = logica.Obtener(new Item { IdItem = alto.IdItem });
            Assert.Equal(new object[] { 20m, 50m, 30m, 33.9m, "P1", "Sobre minimo" }, new object[] { leido.Costo, leido.Utilidad, leido.PrecioSinImpuesto, leido.PrecioConImpuesto, leido.CodigoProveedor, leido.Nombre });
            Assert.Null(logica.Obtener(new Item { IdItem = bajo.IdItem }).CodigoProveedor);

            System.Func<DataSet, int?[]> ids = ds => ds.Tables[0].Rows.Cast<DataRow>().Select(r => (int?)(int)r["iditem"]).ToArray();
            // alto's total cost is 8 units × 20 = 160.
            var t = logica.ReporteInventarioBodega(bajo.IdItem + "," + alto.IdItem, 1, true, proveedor).Tables[0];
            Assert.Equal(new object[] { 2, 8m, 160m }, new[] { t.Rows.Count, t.Select("iditem = " + alto.IdItem)[0]["existencias"], t.Select("iditem = " + alto.IdItem)[0]["totalcosto"] });
            Assert.Equal(new[] { bajo.IdItem }, ids(logica.ProveedorItem(null, proveedor, true, true)));
            // alto is the only one of the pair with MostrarEnMenu false.
            Assert.Equal(new[] { alto.IdItem }, ids(logica.ItemGeneral(true, false, "Bebidas", proveedor)));
            Assert.Equal(new[] { bajo.IdItem }, ids(logica.ItemGeneral(null, true, null, proveedor)));
        }
    }
}
