using System.Data;
using System.Linq;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Restaurante;
using Entidades.Ventas;
using LogicaNegocios.Restaurante;
using LogicaNegocios.Ventas;
using Xunit;

namespace PuntoVenta.Tests
{
    public class J09ItemTest
    {
        readonly ItemLogicaNegocio logica = new ItemLogicaNegocio();

        [Fact]
        public void RegistrarItemConRecetaSucursalYExistencias()
        {
            var hijo1 = Inv.Item("Hijo uno");
            var hijo2 = Inv.Item("Hijo dos");
            var sucursalJ09 = new ClienteSucursal { IdCliente = Inv.Id("ClienteSucursal", "IdCliente"), Nombre = "J09", Estado = true, Accion = "01" };
            new ClienteSucursalLogicaNegocios().Registrar(sucursalJ09);
            int? sucursal = sucursalJ09.IdClienteSucursal;
            var item = new Item { Nombre = "Combo J09", Costo = 5, Estado = true,
                ListaItemRecetas = new List<ItemReceta> { new ItemReceta { IdItemHijo = hijo1.IdItem } },
                ListaClienteSucursalItem = new List<ClienteSucursalItem> { new ClienteSucursalItem { IdClienteSucursal = sucursal, Accion = "01" } } };
            logica.RegistrarItem(item, "01", true, 7);

            Assert.Equal("Combo J09", logica.Obtener(new Item { IdItem = item.IdItem }).Nombre);
            Assert.Equal(hijo1.IdItem, new ItemRecetaLogicaNegocios().Consultar(new ItemReceta { IdItem = item.IdItem }).Single().IdItemHijo);
            Assert.Equal(sucursal, new ClienteSucursalItemLogicaNegocios().Obtener(null, null, item.IdItem).Single().IdClienteSucursal);
            Assert.Equal(7, Inv.Existencias(item.IdItem));

            // "02": modifica, cambia la receta y fija (no suma) las existencias
            item.Nombre = "Combo J09 b";
            item.ListaItemRecetas = new List<ItemReceta> { new ItemReceta { IdItemHijo = hijo2.IdItem } };
            item.ListaClienteSucursalItem = null;
            logica.RegistrarItem(item, "02", true, 3);
            Assert.Equal("Combo J09 b", logica.Obtener(new Item { IdItem = item.IdItem }).Nombre);
            Assert.Equal(hijo2.IdItem, new ItemRecetaLogicaNegocios().Consultar(new ItemReceta { IdItem = item.IdItem }).Single().IdItemHijo);
            Assert.Equal(3, Inv.Existencias(item.IdItem));

            // "03": elimina y no toca las existencias
            logica.RegistrarItem(item, "03", true, 99);
            Assert.Null(logica.Obtener(new Item { IdItem = item.IdItem }));
            Assert.Equal(3, Inv.Existencias(item.IdItem));
        }

        [Fact]
        public void ConsultarConDetalleSegunParametro57YFiltros()
        {
            string marca = "Zq" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            var item = Inv.Item("CAFE " + marca.ToUpper(), 4);
            item.Codigo = "COD-" + marca;
            logica.Modificar(item);

            Inv.ConParametro(57, "0", () =>
            {
                Assert.Empty(logica.ConsultarConDetalle(new Item { Nombre = "cafe " + marca }, "10", false, false));
                Assert.Empty(logica.ConsultarConDetalle(new Item { Nombre = marca.ToUpper() }, "10", false, false));
                var hallado = logica.ConsultarConDetalle(new Item { Nombre = marca.ToUpper() }, "10", false, true).Single();
                Assert.Equal(item.IdItem, hallado.IdItem);
                Assert.Equal(4, hallado.Existencias);
                Assert.Empty(logica.ConsultarConDetalle(new Item { Codigo = marca }, "10", false, false));
                Assert.Single(logica.ConsultarConDetalle(new Item { Codigo = marca }, "10", true, false));
            });
            Inv.ConParametro(57, "1", () =>
                Assert.Equal(item.IdItem, logica.ConsultarConDetalle(new Item { Nombre = "cafe " + marca }, "10", false, false).Single().IdItem));
            Assert.Single(logica.ConsultarConDetalle(new Item { Nombre = "CAFE" }, "1", false, false));
        }

        [Fact]
        public void ObtenerItemsActualizarCabysYDatos()
        {
            int proveedor = Inv.Id("Item", "IdProveedor");
            var enMenu = Inv.Item("En menu");
            enMenu.MostrarEnMenu = true;
            enMenu.CodigoProveedor = "P1";
            enMenu.IdProveedor = proveedor;
            logica.Modificar(enMenu);
            var otro = Inv.Item("Fuera de menu");
            otro.MostrarEnMenu = false;
            logica.Modificar(otro);

            var ids = logica.ObtenerItems(true, true).Select(x => x.IdItem).ToList();
            Assert.Contains(enMenu.IdItem, ids);
            Assert.DoesNotContain(otro.IdItem, ids);
            Assert.Contains(otro.IdItem, logica.ObtenerItems(false, null).Select(x => x.IdItem));

            logica.ActualizarCABYS(new Item { IdItem = otro.IdItem, Cabys = "1234567890123" });
            var leido = logica.Obtener(new Item { IdItem = otro.IdItem });
            Assert.Equal("1234567890123", leido.Cabys);
            Assert.Equal("Fuera de menu", leido.Nombre);

            // el código del proveedor pasa al otro ítem y se quita al que lo tenía
            logica.ActualizarDatos(new Item { IdItem = otro.IdItem, Costo = 20, Utilidad = 50, PrecioSinImpuesto = 30, PrecioConImpuesto = 33.9m, IdProveedor = proveedor, CodigoProveedor = "P1" });
            leido = logica.Obtener(new Item { IdItem = otro.IdItem });
            Assert.Equal(new decimal?[] { 20, 50, 30, 33.9m }, new[] { leido.Costo, leido.Utilidad, leido.PrecioSinImpuesto, leido.PrecioConImpuesto });
            Assert.Equal("P1", leido.CodigoProveedor);
            Assert.Null(logica.Obtener(new Item { IdItem = enMenu.IdItem }).CodigoProveedor);
        }

        [Fact]
        public void ReportesDeItems()
        {
            int proveedor = Inv.Id("Item", "IdProveedor");
            var bajo = Inv.Item("Bajo minimo", 2, proveedor);
            bajo.ExistenciaMinima = 5;
            bajo.Cabys = "9999999999999";
            bajo.CategoriaMenu = "J09";
            logica.Modificar(bajo);
            var alto = Inv.Item("Sobre minimo", 8, proveedor);
            alto.ExistenciaMinima = 5;
            alto.CategoriaMenu = "J09";
            logica.Modificar(alto);
            string ids = bajo.IdItem + "," + alto.IdItem;

            DataTable t = logica.ReporteInventarioBodega(ids, 1, true, proveedor).Tables[0];
            Assert.Equal(2, t.Rows.Count);
            var fila = t.Select("iditem = " + alto.IdItem).Single();
            Assert.Equal(8m, fila["existencias"]);
            Assert.Equal(80m, fila["totalcosto"]);

            t = logica.ProveedorItem(null, proveedor, true, true).Tables[0];
            Assert.Equal(bajo.IdItem, (int)t.Rows.Cast<DataRow>().Single()["iditem"]);
            Assert.Equal(2, logica.ProveedorItem(ids, proveedor, false, true).Tables[0].Rows.Count);

            t = logica.ItemGeneral(true, false, "J09", proveedor).Tables[0];
            Assert.Equal(alto.IdItem, (int)t.Rows.Cast<DataRow>().Single()["iditem"]);
            t = logica.ItemGeneral(null, true, null, proveedor).Tables[0];
            Assert.Equal(bajo.IdItem, (int)t.Rows.Cast<DataRow>().Single()["iditem"]);
        }
    }
}
