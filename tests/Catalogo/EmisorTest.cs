using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Sistema;
using LogicaNegocios.Sistema;
using Xunit;

namespace PuntoVenta.Tests
{
    public class EmisorTest
    {
        [Fact]
        public void EmisorSeGuardaConSusActividadesYSuCodigoPasaACiiu4()
        {
            var emisores = new EmisorFacturaElectronicaLogicaNegocio();
            var actividades = new ActividadLogicaNegocios();
            int id = Ayuda.Id("EmisorFacturaElectronica", "IdEmisorFacturaElectronica");
            // Codes are unique per run, so Consultar only sees this test's activities.
            string c1 = Ayuda.Unico("A"), c2 = Ayuda.Unico("B");
            var emisor = new EmisorFacturaElectronica
            {
                IdEmisorFacturaElectronica = id, TipoIdentificacion = "02", Identificacion = "3101123456", NombreComercial = "Soda",
                CodigoActividad = "5520.0", LlaveCriptograficaATV = new byte[] { 1, 2, 250 }, Pin = "1234",
                ListaActividades = { new Actividad { Codigo = c1, Descripcion = new string('x', 120), Estado = "A", Accion = "01" } }
            };
            Assert.Equal(1, emisores.Insertar(emisor));
            EmisorFacturaElectronica leido = emisores.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = id });
            Assert.Equal(("Soda", "5520.0", "1234"), (leido.NombreComercial, leido.CodigoActividad, leido.Pin));
            // The key bytes must round-trip exactly, including a value above 127.
            Assert.Equal(new byte[] { 1, 2, 250 }, leido.LlaveCriptograficaATV);
            // The 120-character description was stored cut to 90.
            Assert.Equal(90, Assert.Single(actividades.Consultar(c1)).Descripcion.Length);

            emisor.NombreComercial = "Soda Tica";
            emisor.CodigoActividad = "552005";
            emisor.ListaActividades = new List<Actividad>
            {
                new Actividad { Codigo = c1, Estado = "I", Accion = "02" },
                new Actividad { Codigo = c2, Descripcion = "Restaurante", Estado = "A", Accion = "01" }
            };
            Assert.Equal(1, emisores.Modificar(emisor));
            Assert.Equal("I", actividades.Consultar(c1)[0].Estado);
            Assert.Equal("Restaurante", Assert.Single(actividades.Consultar(c2)).Descripcion);
            Assert.Equal(("Soda Tica", "552005"), (emisores.ObtenerEmisorMobile(id).NombreComercial, emisores.ObtenerEmisorMobile(id).CodigoActividad));

            // The code written as "552005" is read back through Obtener as "5520.0".
            Assert.Equal("5520.0", emisores.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = id }).CodigoActividad);
            Assert.Equal("5520.0", emisores.ObtenerEmisorMobile(id).CodigoActividad);
            // A fresh MAX+1 id has no emisor, so Obtener gives null.
            Assert.Null(emisores.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = Ayuda.Id("EmisorFacturaElectronica", "IdEmisorFacturaElectronica") }));

            // Accion "03" deletes both activities before the emisor itself is removed.
            actividades.Registrar(new List<Actividad> { new Actividad { Codigo = c1, Accion = "03" }, new Actividad { Codigo = c2, Accion = "03" } });
            Assert.Empty(actividades.Consultar(c1));
            emisores.Eliminar(emisor);
        }
    }
}
