using System;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using Xunit;

namespace PuntoVenta.Tests
{
    public class ConsecutivoTest
    {
        [Fact]
        public void ConsecutivoCE_CuentaPorLocalTerminalYTipo_ClaveCE_LlevaFechaYCedula()
        {
            var u = new UtilidadesLogicaNegocios();
            var parametros = new ParametroLogicaNegocio();
            // Parameter 1 sets the local part of the consecutive; it is saved to be restored in
            // finally.
            var semilla = parametros.Obtener(new Parametro { IdParametro = 1 });
            // The next terminal id, so the counters for t and t + 1 both start at 1.
            int t = Ayuda.Id("ConsecutivoComprobanteElectronico", "IdTerminal");
            var fecha = new DateTime(2024, 3, 5);
            // 3-digit local, 5-digit terminal, 2-digit type and 10-digit counter make 20
            // characters. For example, ("001", 7, "01", 12345678) gives "001" "00007" "01"
            // "0012345678".
            Func<string, int, string, int, string> numero = (local, terminal, tipo, n) => local + terminal.ToString("00000") + tipo + n.ToString("0000000000");
            using (AyudaComprobantes.Emisor())
            {
                try
                {
                    Assert.Equal(numero("001", t, "01", 1), u.ConsecutivoCE(1, t, fecha));
                    Assert.Equal(numero("001", t, "01", 2), u.ConsecutivoCE(1, t, fecha));
                    Assert.Equal(numero("001", t, "04", 1), u.ConsecutivoCE(4, t, fecha));
                    Assert.Equal(numero("001", t + 1, "01", 1), u.ConsecutivoCE(1, t + 1, fecha));
                    parametros.Modificar(new Parametro { IdParametro = 1, Valor = "2" });
                    // Under local 002 the counter starts again at 1.
                    Assert.Equal(numero("002", t, "01", 1), u.ConsecutivoCE(1, t, fecha));
                }
                finally
                {
                    parametros.Modificar(semilla);
                }
                // Back on local 001 the count resumes at 3, so each local keeps its own counters.
                Assert.Equal(numero("001", t, "01", 3), u.ConsecutivoCE(1, t, fecha));
            }

            string c = numero("001", 7, "01", 12345678);
            string clave = u.ClaveCE(c, fecha, "3101123456");
            // "506" + ddMMyy + identification padded to 12 + the 20-character consecutive + "1" +
            // 8 digits gives 3+6+12+20+1+8 = 50. Here the last 8 digits equal the end of the
            // counter.
            Assert.Equal("506" + "050324" + "003101123456" + c + "1" + "12345678", clave);
            Assert.Equal(50, clave.Length);
        }
    }
}
