using System;
using System.Linq;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class PagoTest
    {
        [Fact]
        public void RegistrarPago_RebajaLasCuentasPorPagarQuePaga()
        {
            int idProveedor = Ayuda.Id("Proveedor", "IdProveedor");
            // Inserts an account for the test supplier and returns its id.
            int Cuenta(decimal saldo)
            {
                var cuenta = new CuentaPorPagar { IdCuentaPorPagar = Ayuda.Id("CuentaPorPagar", "IdCuentaPorPagar"), IdProveedor = idProveedor, Saldo = saldo };
                new CuentaPorPagarAccesoDatos().Insertar(cuenta);
                return cuenta.IdCuentaPorPagar.Value;
            }
            int a = Cuenta(10000), b = Cuenta(4000), sinPago = Cuenta(700);
            var pago = new Pago
            {
                IdProveedor = idProveedor, FechaRegistro = DateTime.Now, Monto = 7000,
                listaPagoCuentaPorPagar = new[] { (a, 3000m), (b, 4000m), (sinPago, 0m) }.Select(x => new PagoCuentaPorPagar { IdCuentaPorPagar = x.Item1, MontoPagado = x.Item2 }).ToList()
            };
            var ln = new PagoLogicaNegocio();

            int id = ln.RegistrarPago(pago, "01");

            var cuentas = new CuentaPorPagarLogicaNegocio();
            // Each balance drops by its paid amount: 10000 - 3000 = 7000, 4000 - 4000 = 0, and 700
            // stays because nothing was paid.
            Assert.Equal(new decimal?[] { 7000, 0, 700 }, new[] { a, b, sinPago }.Select(x => cuentas.Obtener(new CuentaPorPagar { IdCuentaPorPagar = x }).Saldo));
            var leido = ln.ConsultarConDetalla(new Pago { IdPago = id }).Single();
            Assert.Equal(7000m, leido.Monto);
            // The zero-amount line for sinPago is expected to be left out of the stored detail, so
            // only a and b come back.
            Assert.Equal(new[] { a, b }, leido.listaPagoCuentaPorPagar.Select(x => x.IdCuentaPorPagar.Value));
        }
    }
}
