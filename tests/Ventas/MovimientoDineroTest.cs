using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class MovimientoDineroTest
    {
        [Fact]
        public void RegistrarMovimientoDinero_GuardaYAbreCajonOImprimeSegunParametro15()
        {
            var parametros = new ParametroLogicaNegocio();
            var p15 = parametros.Obtener(new Parametro { IdParametro = 15 });
            string valor = p15.Valor;
            // Writes the whole p15 row back, so the original value can be restored the same way.
            void Parametro15(string v) { p15.Valor = v; parametros.Modificar(p15); }
            bool emisor = AyudaVentas.Emisor();
            try
            {
                var caja = AyudaVentas.Caja();
                int idFactura = Ayuda.Id("Factura", "IdFactura");
                var ln = new MovimientoDineroLogicaNegocio();
                DateTime ahora = DateTime.Now;

                // With "0" only the drawer opens and no slip is printed.
                Parametro15("0");
                AyudaVentas.LimpiarCola();
                // idFactura is the next unused invoice id, so no other movement refers to it.
                var entrada = new MovimientoDinero { IdCaja = caja.IdCaja, IdFactura = idFactura, FechaRegistro = ahora, TipoMovimientoDinero = "01", Monto = 5000, Motivo = "Fondo" };
                ln.RegistrarMovimientoDinero(entrada, "01");
                string cola = AyudaVentas.Cola();
                Assert.Contains(AyudaVentas.Cajon, cola);
                Assert.DoesNotContain("Movimiento #", cola);

                // With "2" the slip is printed and the drawer still opens.
                Parametro15("2");
                AyudaVentas.LimpiarCola();
                // One minute later, so the newest-first order of ConsultarConDetalle is fixed.
                var salida = new MovimientoDinero { IdCaja = caja.IdCaja, FechaRegistro = ahora.AddMinutes(1), TipoMovimientoDinero = "02", Monto = 1500, Motivo = "Pago de hielo" };
                ln.RegistrarMovimientoDinero(salida, "01");
                cola = AyudaVentas.Cola();
                // Relies on RegistrarMovimientoDinero filling in IdMovientoDinero.
                Assert.Contains("Movimiento # " + salida.IdMovientoDinero, cola);
                Assert.Contains("Tipo: Salida", cola);
                Assert.Contains("Motivo : Pago de hielo", cola);
                Assert.Contains(AyudaVentas.Cajon, cola);

                Assert.Equal(new[] { entrada.IdMovientoDinero }, ln.ObtenerPorFactura(idFactura).Select(x => x.IdMovientoDinero));
                Assert.Equal(new[] { salida.IdMovientoDinero, entrada.IdMovientoDinero }, ln.ConsultarConDetalle(new MovimientoDinero { IdCaja = caja.IdCaja }).Select(x => x.IdMovientoDinero));
            }
            finally
            {
                // Restored even on failure, since other tests read parametro 15.
                Parametro15(valor);
                AyudaVentas.QuitarEmisor(emisor);
            }
        }
    }
}
