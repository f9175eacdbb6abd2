using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class PrefacturaTest
    {
        readonly ProformaLogicaNegocio logica = new ProformaLogicaNegocio();

        [Fact]
        public void PrefacturaConLineasYTotalesEn80y58mm()
        {
            var mesa = AyudaRestaurante.Mesa();
            int id = AyudaRestaurante.Pedido(mesa.IdMesa, "Ana", AyudaRestaurante.Linea(AyudaRestaurante.Item("Casado"), 2, 1000, 13, true), AyudaRestaurante.Linea(AyudaRestaurante.Item("Fresco"), 1, 500)).IdProforma.Value;
            // Both paper widths are checked: Parametro 11 "0" prints 80 mm and "1" prints 58 mm.
            foreach (bool mm58 in new[] { false, true })
            {
                string texto = null;
                Ayuda.ConParametro(11, mm58 ? "1" : "0", () => AyudaRestaurante.ConImpresoras(null, "PrefacturaT3", () =>
                    texto = AyudaRestaurante.Impreso("PrefacturaT3", () => logica.ImprimirPedidoRestaurantePrefactura(logica.ObtenerDetalle(id)))));
                var filas = texto.Split('\n');
                Assert.Contains(filas, x => x.Trim().EndsWith("Informe de Orden"));
                // 2 × 1000 at 13% prints 1,130 each and 2,260 for the line. The 58 mm layout has
                // narrower columns.
                Assert.Contains(filas, x => x.StartsWith("Casado*") && x.EndsWith(mm58 ? " 2   1,130   2,260" : " 2     1,130     2,260"));
                Assert.Contains(filas, x => x.StartsWith("Fresco ") && x.EndsWith(" 500"));
                // The subtotal includes tax: 2000 + 500 + 260 = 2,760.
                Assert.Contains(filas, x => x.StartsWith("Subtotal......") && x.EndsWith(" 2,760"));
                // Service is 10% of the only line that charges it: 2,260 → 226. Total is 2,760 +
                // 226 = 2,986.
                Assert.Contains(filas, x => x.StartsWith("Servicio......") && x.EndsWith(" 226"));
                Assert.Contains(filas, x => x.StartsWith("Total.........") && x.EndsWith(" 2,986"));
                Assert.Contains(new string('.', mm58 ? 32 : 40), filas);
                // Only the 58 mm layout prints "Mesa" followed by the IdMesa.
                Assert.Equal(mm58, filas.Any(x => x.Trim() == "Mesa " + mesa.IdMesa));
            }
        }

        [Fact]
        public void NombresDeImpresoraDeArchivosOParametro2()
        {
            string caja = new ParametroLogicaNegocio().Obtener(new Parametro { IdParametro = 2 }).Valor;
            Func<string> restaurante = () => new LogicaNegocios.UtilidadesLogicaNegocios().ObtenerNombreImpresoraRestaurente(AyudaRestaurante.Cocina, AyudaRestaurante.Facturar);
            Func<string, string, string[]> nombres = (cocina, facturar) =>
            {
                string[] r = null;
                AyudaRestaurante.ConImpresoras(cocina, facturar, () => r = new[] { restaurante(), logica.ObtenerNombreImpresoraPrefactura() });
                return r;
            };
            // Only the trimmed first line of each file counts. A blank kitchen line falls back to
            // the invoicing file, and a blank or missing invoicing line falls back to Parametro 2.
            Assert.Equal(new[] { "K1", "F1" }, nombres("  K1 \nK2", "F1\n"));
            Assert.Equal(new[] { "F1", "F1" }, nombres("\n", "F1"));
            Assert.Equal(new[] { caja, caja }, nombres("\n", " \nF2"));
            Assert.Equal(new[] { "F1", "F1" }, nombres(null, "F1"));
            Assert.Equal(new[] { caja, caja }, nombres(null, null));
        }
    }
}
