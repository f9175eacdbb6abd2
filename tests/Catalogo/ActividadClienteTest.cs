using System;
using System.Collections.Generic;
using System.Linq;
using Entidades.Sistema;
using Xunit;

namespace PuntoVenta.Tests
{
    public class ActividadClienteTest
    {
        [Fact]
        public void ActividadesDelClienteEnSistema()
        {
            var ln = new LogicaNegocios.Sistema.ActividadClienteLogicaNegocios();
            // Both the Sistema class and the global-namespace class must pass the same checks in
            // Probar.
            Probar(ln.Registrar, ln.Consultar);
        }

        [Fact]
        public void ActividadesDelClienteEnEspacioGlobal()
        {
            var ln = new global::ActividadClienteLogicaNegocios();
            Probar(ln.Registrar, ln.Consultar);
        }

        static void Probar(Action<List<ActividadCliente>> registrar, Func<int?, string, List<ActividadCliente>> consultar)
        {
            // The id is MAX+1, so this client has no activities before the test runs.
            int cliente = Ayuda.Id("ActividadCliente", "IdCliente");
            registrar(new List<ActividadCliente>
            {
                new ActividadCliente { IdCliente = cliente, Codigo = "552005", Descripcion = "Restaurantes", Accion = "01" },
                new ActividadCliente { IdCliente = cliente, Codigo = "6201.0", Descripcion = new string('p', 120), Accion = "01" }
            });
            // A code registered as "552005" reads back as "5520.0". A search by the old code finds
            // nothing.
            Assert.Equal(new[] { "5520.0", "6201.0" }, consultar(cliente, null).Select(a => a.Codigo).OrderBy(c => c));
            Assert.Single(consultar(cliente, "5520.0"));
            Assert.Empty(consultar(cliente, "552005"));

            // Accion "01" on the existing 6201.0 row leaves it unchanged. Accion "02" overwrites
            // the description of 5520.0.
            registrar(new List<ActividadCliente>
            {
                new ActividadCliente { IdCliente = cliente, Codigo = "6201.0", Descripcion = "Otra", Accion = "01" },
                new ActividadCliente { IdCliente = cliente, Codigo = "5520.0", Descripcion = "Sodas", Accion = "02" }
            });
            var lista = consultar(cliente, null);
            Assert.Equal(2, lista.Count);
            Assert.Equal("Sodas", lista.Single(a => a.Codigo == "5520.0").Descripcion);
            // The 120-character description was stored cut to 90.
            Assert.Equal(new string('p', 90), lista.Single(a => a.Codigo == "6201.0").Descripcion);

            // Accion "03" removes the row.
            registrar(new List<ActividadCliente> { new ActividadCliente { IdCliente = cliente, Codigo = "6201.0", Accion = "03" } });
            Assert.Equal("5520.0", Assert.Single(consultar(cliente, null)).Codigo);
        }
    }
}
