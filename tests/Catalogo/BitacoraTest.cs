using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using Entidades.Sistema;
using LogicaNegocios.Sistema;
using Newtonsoft.Json;
using Xunit;

namespace PuntoVenta.Tests
{
    public class BitacoraTest
    {
        [Fact]
        public void BitacoraGuardaElItemComoJsonYSeConsulta()
        {
            var bitacora = new BitacoraLogicaNegocios();
            string nombre = Ayuda.Unico("Cafe ");
            // The item is stored as JSON with an empty Usuario and the current time.
            Assert.Equal(1, bitacora.InsertarBitacoraItem(new Item { IdItem = 77, Nombre = nombre, PrecioConImpuesto = 1130m, Estado = true }, "02"));
            // Contains(nombre) picks this run's row from other Accion "02" entries.
            Bitacora fila = Assert.Single(bitacora.Consultar(new Bitacora { Accion = "02" }), b => b.Objeto.Contains(nombre));
            Item item = JsonConvert.DeserializeObject<Item>(fila.Objeto);
            Assert.Equal((77, nombre, 1130m, true), (item.IdItem.Value, item.Nombre, item.PrecioConImpuesto.Value, item.Estado.Value));
            Assert.Equal("", fila.Usuario);
            // The window tolerates clock drift between the test and the database.
            Assert.InRange(fila.Fecha.Value, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));

            int id = Ayuda.Id("Bitacora", "IdBitacora");
            string usuario = Ayuda.Unico("u");
            // Insert takes an explicit id, so it is fetched first as MAX+1.
            Assert.Equal(1, bitacora.Insertar(new Bitacora { IdBitacora = id, Accion = "03", Fecha = DateTime.Now, Usuario = usuario, Objeto = "{}" }));
            Assert.Equal(id, Assert.Single(bitacora.Consultar(new Bitacora { Usuario = usuario })).IdBitacora);
        }
    }
}
