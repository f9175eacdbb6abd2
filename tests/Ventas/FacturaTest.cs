using System;
using System.Linq;
using System.Threading.Tasks;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using Xunit;

namespace PuntoVenta.Tests
{
    public class FacturaTest
    {
        /// <summary>
        /// Each unit costs 1000 tax included: 3 units give Total 3000.
        /// </summary>
        static FacturaItem Linea(int idItem, decimal cantidad, string descripcion = null) =>
            new FacturaItem { IdItem = idItem, DescripcionItem = descripcion, Cantidad = cantidad, PrecioConImpuesto = 1000, Total = cantidad * 1000 };

        static Factura Venta(string modoPago, params FacturaItem[] lineas)
        {
            var factura = new Factura { ModoPago = modoPago, Estado = "01", Vuelto = 0, Total = lineas.Sum(x => x.Total) };
            factura.ListadoFacturaItem.AddRange(lineas);
            return factura;
        }

        [Fact]
        public async Task RegistrarFactura_ContadoYCredito_RebajaInventarioYImprime()
        {
            int idItem = AyudaVentas.Item(10);
            var contado = Venta("01", Linea(idItem, 2), Linea(idItem, 1));
            // Two cash payments of 2000 and 1000 must be stored as a single row of 3000.
            contado.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "01", Monto = 2000 });
            contado.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "01", Monto = 1000 });
            var credito = Venta("02", Linea(idItem, 3));

            int idContado = await UtilidadesLogicaNegocios.RegistrarFactura(contado, "01");
            int idCredito = await UtilidadesLogicaNegocios.RegistrarFactura(credito, "01");

            Assert.Equal(3000m, new FacturaLogicaNegocio().Obtener(new Factura { IdFactura = idContado }).Total);
            // Two lines for the same item keep their own line numbers.
            Assert.Equal(new int?[] { 1, 2 }, new FacturaItemLogicaNegocio().Consultar(new FacturaItem { IdFactura = idContado }).Select(x => x.NumeroLinea));
            Assert.Equal(3000m, new FacturaMedioPagoLogicaNegocio().Consultar(new FacturaMedioPago { IdFactura = idContado }).Single().Monto);
            // A cash sale creates no account receivable.
            Assert.Empty(new CuentaPorCobrarLogicaNegocio().ConsultarConDetalle(new CuentaPorCobrar { IdFactura = idContado }));
            var cuenta = AyudaVentas.Cuenta(credito);
            Assert.Equal(3000m, cuenta.Saldo);
            Assert.Equal("01", cuenta.Estado);
            // Both sales reduce stock: 10 - 2 - 1 - 3 = 4.
            Assert.Equal(4m, Ayuda.Existencias(idItem));

            AyudaVentas.LimpiarCola();
            Assert.Equal(2, await UtilidadesLogicaNegocios.ImprimirAsinc(credito));
            string cola = AyudaVentas.Cola();
            Assert.Contains("Factura # " + credito.Numero, cola);
            Assert.Contains("Condicion: Credito", cola);
            Assert.Contains("Articulo " + idItem + "  ", cola);
            Assert.Contains("TIQUETE DE RIFA", cola);

            // Una línea que la base rechaza deshace toda la factura, inventario incluido
            var mala = Venta("01", Linea(idItem, 1), Linea(idItem, 1, new string('x', 300)));
            await Assert.ThrowsAnyAsync<Exception>(() => UtilidadesLogicaNegocios.RegistrarFactura(mala, "01"));
            // Relies on RegistrarFactura having set mala.IdFactura before the failing line; no
            // invoice may remain and stock stays at 4.
            Assert.Null(new FacturaLogicaNegocio().Obtener(new Factura { IdFactura = mala.IdFactura }));
            Assert.Equal(4m, Ayuda.Existencias(idItem));
        }

        [Fact]
        public void ObtenerCajaAbierta_DevuelveLaCajaAbiertaDelUsuario()
        {
            string login = AyudaVentas.Usuario();
            // A closed caja of the same user and an open caja of another user must both be passed
            // over.
            AyudaVentas.Caja("02", login);
            var abierta = AyudaVentas.Caja("01", login);
            AyudaVentas.Caja("01");

            var caja = new UtilidadesLogicaNegocios().ObtenerCajaAbierta(login);
            Assert.Equal(abierta.IdCaja, caja.IdCaja);
            Assert.Equal("Cajero " + login, caja.Usuario.Nombre);
            // A user with no caja gets null.
            Assert.Null(new UtilidadesLogicaNegocios().ObtenerCajaAbierta(AyudaVentas.Usuario()));
        }
    }
}
