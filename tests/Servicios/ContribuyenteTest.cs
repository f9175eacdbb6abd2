using System;
using System.IO;
using System.Linq;
using LogicaNegocios;
using Xunit;

namespace PuntoVenta.Tests
{
    // Datos del sustituto de Hacienda y GoMeta: stubs/HaciendaServidor/datos.json
    public class ContribuyenteTest
    {
        readonly UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();

        // Peticiones atendidas que el sustituto anota en hacienda.log (la carpeta de test.sh)
        static int Atendidas(string peticion)
        {
            // FileShare.ReadWrite because the stub keeps the log open for writing; a narrower
            // share mode would fail to open it. The path climbs from the binaries to the folder of
            // test.sh.
            using (var archivo = new FileStream(AyudaServicios.Ruta("../../../../hacienda.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var lector = new StreamReader(archivo))
                return lector.ReadToEnd().Split('\n').Count(l => l.Contains(" GET " + peticion + " -> 200"));
        }

        [Fact]
        public void ExisteClienteTomaNombreTipoYActividadesDeGometa()
        {
            // Counts before the call; comparing after it gives the requests this call made.
            int gometa = Atendidas("/cedulas/3101123456"), hacienda = Atendidas("/fe/ae?identificacion=3101123456");
            var cliente = utilidades.ExisteCliente("3101123456");
            Assert.Equal("SODA Y RESTAURANTE LA ESQUINA SOCIEDAD ANONIMA", cliente.nombre);
            Assert.Equal("02", cliente.tipoIdentificacion);
            Assert.Equal(new[] { "552005", "523901" }, cliente.actividades.Select(a => a.codigo));
            // Exactly one /cedulas request and no Hacienda request: with complete data from the
            // first source Hacienda is not consulted.
            Assert.Equal(gometa + 1, Atendidas("/cedulas/3101123456"));
            Assert.Equal(hacienda, Atendidas("/fe/ae?identificacion=3101123456"));
        }

        [Fact]
        public void ExisteClienteAcudeAHaciendaSiGometaNoTieneLosDatos()
        {
            var cliente = utilidades.ExisteCliente("112340567");
            Assert.Equal("MARIA FERNANDA ROJAS VARGAS", cliente.nombre);
            Assert.Equal("01", cliente.tipoIdentificacion);
            Assert.Equal("521101", cliente.actividades.Single().codigo);
            // GoMeta lo conoce sin tipo ni actividades y Hacienda no lo conoce
            Assert.Null(utilidades.ExisteCliente("205550123"));
        }

        [Fact]
        public void LeeLaExoneracion()
        {
            // Both lookups must yield the same fields for the same number.
            foreach (var exoneracion in new[] { utilidades.ObtenerExoneracion("AL-00012345-24"), utilidades.ConsultarExoneracion("AL-00012345-24") })
            {
                Assert.Equal("3101123456", exoneracion.identificacion);
                Assert.Equal(13, exoneracion.porcentajeExoneracion);
                Assert.Equal("03", exoneracion.tipoDocumento.codigo);
                Assert.Equal(new DateTime(2027, 3, 14, 23, 59, 59), exoneracion.fechaVencimiento);
            }
        }

        [Fact]
        public void ExoneracionDesconocida()
        {
            Assert.Null(utilidades.ObtenerExoneracion("AL-99999999-24"));
            // For an unknown number ObtenerExoneracion returns null while ConsultarExoneracion
            // throws, with "Not Found" as the message.
            Assert.Equal("Not Found", Assert.ThrowsAny<Exception>(() => utilidades.ConsultarExoneracion("AL-99999999-24")).Message);
        }
    }
}
