using System.Linq;
using Entidades;
using Entidades.Ventas;
using LogicaNegocios;
using LogicaNegocios.Ventas;
using Xunit;

namespace PuntoVenta.Tests
{
    public class ClienteSucursalTest
    {
        [Fact]
        public void SucursalesYSusItemsPorAccion()
        {
            var sucursales = new ClienteSucursalLogicaNegocios();
            var items = new ClienteSucursalItemLogicaNegocios();
            // The list assertions below compare whole lists, so they assume this client has no
            // other branches or items.
            int cliente = Ayuda.Id("ClienteSucursal", "IdCliente");
            var norte = new ClienteSucursal { IdCliente = cliente, Nombre = "Norte", Estado = true, Accion = "01" };
            var sur = new ClienteSucursal { IdCliente = cliente, Nombre = "Sur", Estado = true, Accion = "01" };
            sucursales.Registrar(norte);
            sucursales.Registrar(sur);
            var a = new ClienteSucursalItem { IdClienteSucursal = norte.IdClienteSucursal, IdItem = 1, Accion = "01" };
            var b = new ClienteSucursalItem { IdClienteSucursal = sur.IdClienteSucursal, IdItem = 2, Accion = "01" };
            items.Registrar(new[] { a, b }.ToList());
            // The results come back in insertion order: Norte, then Sur.
            Assert.Equal(new[] { "Norte", "Sur" }, sucursales.Obtener(cliente, null, null).Select(x => x.Nombre));
            Assert.Equal(new int?[] { 1, 2 }, items.Obtener(cliente, null, null).Select(x => x.IdItem));

            sur.Estado = false;
            // The chained assignment sets both sur and a to "02" (modify).
            sur.Accion = a.Accion = "02";
            a.IdItem = 3;
            b.Accion = "03";
            sucursales.Registrar(sur);
            // "03" deletes b. The extra "03" entry has no ids and must not fail or remove anything
            // else.
            items.Registrar(new[] { a, b, new ClienteSucursalItem { Accion = "03" } }.ToList());
            // Passing true keeps only active branches, and Sur was just deactivated.
            Assert.Equal("Norte", sucursales.Obtener(cliente, true, null).Single().Nombre);
            // Item 1 was updated to 3 in place, and item 2 is gone.
            Assert.Equal(new int?[] { 3 }, items.Obtener(cliente, null, null).Select(x => x.IdItem));

            sur.Accion = "03";
            sucursales.Registrar(sur);
            // A delete with no id leaves Norte alone.
            sucursales.Registrar(new ClienteSucursal { Accion = "03" });
            Assert.Equal("Norte", sucursales.Obtener(cliente, null, null).Single().Nombre);
        }

        [Fact]
        public void DescuentosDelClientePorAccion()
        {
            var logica = new DetalleDescuentoClienteLogicaNegocio();
            int cliente = Ayuda.Id("DetalleDescuentoCliente", "IdCliente");
            var d1 = new DetalleDescuentoCliente { IdCliente = cliente, TipoDescuento = "01", Accion = "01" };
            var d2 = new DetalleDescuentoCliente { IdCliente = cliente, TipoDescuento = "02", Accion = "01" };
            logica.RegistrarDetalleDescuentoCliente(d1);
            logica.RegistrarDetalleDescuentoCliente(d2);
            Assert.Equal(new[] { "01", "02" }, logica.ConsultarDetalle(null, cliente, null).Select(x => x.TipoDescuento));
            // The third argument filters by TipoDescuento.
            Assert.Equal(d2.IdDetalleDescuentoCliente, logica.ConsultarDetalle(null, cliente, "02").Single().IdDetalleDescuentoCliente);

            d1.TipoDescuento = "03";
            d1.Accion = "02";
            d2.Accion = "03";
            logica.RegistrarDetalleDescuentoCliente(d1);
            logica.RegistrarDetalleDescuentoCliente(d2);
            // d1 now holds "03" after the modify, and d2 was removed.
            Assert.Equal("03", logica.ConsultarDetalle(null, cliente, null).Single().TipoDescuento);
        }
    }
}
