using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class J16PrefacturaTest
    {
        readonly ProformaLogicaNegocio logica = new ProformaLogicaNegocio();

        string Imprimir(int idProforma, string tiquete58)
        {
            string texto = null;
            Rest.ConParametro(11, tiquete58, () => Rest.ConImpresoras(null, "PrefacturaT3", () =>
                texto = Rest.Impreso("PrefacturaT3", () => logica.ImprimirPedidoRestaurantePrefactura(logica.ObtenerDetalle(idProforma)))));
            return texto;
        }

        [Fact]
        public void PrefacturaConLineasYTotalesEn80y58mm()
        {
            var mesa = Rest.Mesa();
            var proforma = Rest.Pedido(mesa.IdMesa, "Ana", Rest.Linea(Rest.Item("Casado J16"), 2, 1000, 13, true), Rest.Linea(Rest.Item("Fresco J16"), 1, 500));
            foreach (var ancho in new[] { "0", "1" })
            {
                var filas = Imprimir(proforma.IdProforma.Value, ancho).Split('\n');
                Assert.Contains(filas, x => x.Trim().EndsWith("Informe de Orden"));
                Assert.Contains(filas, x => x.StartsWith("Casado J16*") && x.EndsWith(ancho == "1" ? " 2   1,130   2,260" : " 2     1,130     2,260"));
                Assert.Contains(filas, x => x.StartsWith("Fresco J16 ") && x.EndsWith("500"));
                Assert.Contains(filas, x => x.StartsWith("Subtotal......") && x.EndsWith(" 2,760"));
                Assert.Contains(filas, x => x.StartsWith("Servicio......") && x.EndsWith(" 226"));
                Assert.Contains(filas, x => x.StartsWith("Total.........") && x.EndsWith(" 2,986"));
                Assert.Contains(new string('.', ancho == "1" ? 32 : 40), filas);
                Assert.Equal(ancho == "1", filas.Any(x => x.Trim() == "Mesa " + mesa.IdMesa));
            }
        }

        [Fact]
        public void NombreImpresoraPrefactura()
        {
            string caja = new ParametroLogicaNegocio().Obtener(new Parametro { IdParametro = 2 }).Valor;
            Rest.ConImpresoras("CocinaT3", "FacturarT3\n", () => Assert.Equal("FacturarT3", logica.ObtenerNombreImpresoraPrefactura()));
            Rest.ConImpresoras("CocinaT3", " \nOtra", () => Assert.Equal(caja, logica.ObtenerNombreImpresoraPrefactura()));
            Rest.ConImpresoras("CocinaT3", null, () => Assert.Equal(caja, logica.ObtenerNombreImpresoraPrefactura()));
        }
    }
}
