using System;
using System.Data;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class CobroTest
    {
        /// <summary>
        /// SaldoFinal is saldo minus monto: 1000 - 400 = 600.
        /// </summary>
        static CobroCuentaPorCobrar Abono(Factura f, decimal saldo, decimal monto) => new CobroCuentaPorCobrar
        {
            IdCuentaPorCobrar = AyudaVentas.Cuenta(f).IdCuentaPorCobrar, SaldoInicial = saldo, MontoCobrado = monto, SaldoFinal = saldo - monto
        };

        static Cobro NuevoCobro(Caja caja, Factura a, Factura b)
        {
            // Monto 700 equals both the abonos (400 + 300) and the payment methods (200 + 500);
            // SaldoTotal 800 is 1500 owed minus 700.
            var cobro = new Cobro { IdCaja = caja.IdCaja, Caja = caja, FechaRegistro = DateTime.Now, Monto = 700, Vuelto = 0, SaldoTotal = 800, Estado = "01" };
            cobro.listaCobroCuentaPorCobrar.AddRange(new[] { Abono(a, 1000, 400), Abono(b, 500, 300) });
            cobro.listaCobroMedioPago.Add(new CobroMedioPago { IdMedioPago = "01", Monto = 200 });
            cobro.listaCobroMedioPago.Add(new CobroMedioPago { IdMedioPago = "02", Ultimos4Digitos = "4321", Monto = 500 });
            return cobro;
        }

        [Fact]
        public void RegistrarCobro_RebajaSaldosGuardaMediosEImprimeRecibo()
        {
            bool emisor = AyudaVentas.Emisor();
            try
            {
                var caja = AyudaVentas.Caja();
                Factura a = AyudaVentas.FacturaCredito(null, 1, 1000), b = AyudaVentas.FacturaCredito(null, 1, 500), sinAbono = AyudaVentas.FacturaCredito(null, 1, 300);
                var cobro = NuevoCobro(caja, a, b);
                // A zero abono must leave its account at 300 and is not read back as a detail
                // line.
                cobro.listaCobroCuentaPorCobrar.Add(Abono(sinAbono, 300, 0));
                var ln = new CobroLogicaNegocio();
                AyudaVentas.LimpiarCola();

                // The last argument true prints the receipt; false only opens the drawer.
                int id = ln.RegistrarCobro(cobro, "01", true);

                // 1000 - 400 = 600, 500 - 300 = 200, and the zero abono leaves 300.
                Assert.Equal(new decimal?[] { 600, 200, 300 }, new[] { a, b, sinAbono }.Select(x => AyudaVentas.Cuenta(x).Saldo));
                var leido = ln.ConsultarConDetalla(new Cobro { IdCobro = id }).Single();
                Assert.Equal(new[] { 400m, 300m }, leido.listaCobroCuentaPorCobrar.Select(x => x.MontoCobrado.Value));
                Assert.Equal(new[] { "01", "02" }, leido.listaCobroMedioPago.Select(x => x.IdMedioPago).OrderBy(x => x));
                // Each payment method takes the cobro's FechaRegistro as FechaPago, within a
                // second.
                Assert.All(leido.listaCobroMedioPago, x => Assert.Equal(cobro.FechaRegistro.Value, x.FechaPago.Value, TimeSpan.FromSeconds(1)));
                Assert.Equal(caja.Login, leido.Caja.Usuario.Login);

                string cola = AyudaVentas.Cola();
                Assert.Contains("Cobro # " + id, cola);
                Assert.Contains("Cajero: " + caja.Login, cola);
                Assert.Contains("Fact " + a.Numero.Value.ToString("000000000"), cola);
                Assert.Contains("Tarj (Ult 4 dig: 4321)", cola);

                Assert.Equal(2, ln.ReporteCobros(null, null, "02", "4321", null, null, id).Tables[0].Rows.Count);
                var medios = ln.ReporteMediosPago(DateTime.Today, DateTime.Today, "4321", caja.Login, caja.IdCaja).Tables[0].Rows.Cast<DataRow>();
                // Only the card payment carries the digits 4321, so the report shows its 500
                // alone.
                Assert.Equal(500m, Convert.ToDecimal(medios.Single()["monto"]));
            }
            finally
            {
                AyudaVentas.QuitarEmisor(emisor);
            }
        }

        [Fact]
        public void RegistrarCobro_SinTiqueteAbreCajon_AnularDevuelveSaldos()
        {
            var caja = AyudaVentas.Caja();
            Factura a = AyudaVentas.FacturaCredito(null, 1, 1000), b = AyudaVentas.FacturaCredito(null, 1, 500);
            var ln = new CobroLogicaNegocio();
            AyudaVentas.LimpiarCola();

            int id = ln.RegistrarCobro(NuevoCobro(caja, a, b), "01", false);
            string cola = AyudaVentas.Cola();
            Assert.Contains(AyudaVentas.Cajon, cola);
            Assert.DoesNotContain("Cobro #", cola);
            Assert.Equal(600m, AyudaVentas.Cuenta(a).Saldo);

            // Called with only IdCobro and "07" it annuls the cobro: balances return to 1000 and
            // 500 and the state becomes "03".
            ln.RegistrarCobro(new Cobro { IdCobro = id }, "07", false);
            Assert.Equal(new decimal?[] { 1000, 500 }, new[] { a, b }.Select(x => AyudaVentas.Cuenta(x).Saldo));
            Assert.Equal("03", ln.Obtener(new Cobro { IdCobro = id }).Estado);
        }
    }
}
