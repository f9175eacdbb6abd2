using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class CatalogoTest
    {
        [Fact]
        public void RegistrosDeCatalogoSeGuardanModificanConsultanYEliminan()
        {
            var locales = new LocalLogicaNegocio();
            // Ids are MAX+1, so the test does not collide with existing rows.
            int id = Ayuda.Id("Local", "IdLocal");
            string nombre = Ayuda.Unico("Local ");
            Assert.Equal(1, locales.Insertar(new Local { IdLocal = id, Nombre = nombre, Direccion = "Heredia", EmiteFacturaElectronica = true, Host = "smtp.local", Puerto = 587, EnableSsl = true }));
            Assert.True(locales.Existe(new Local { IdLocal = id }));
            Local leido = locales.Obtener(new Local { IdLocal = id });
            // Host is not part of this comparison.
            Assert.Equal((nombre, "Heredia", true, 587, true), (leido.Nombre, leido.Direccion, leido.EmiteFacturaElectronica, leido.Puerto, leido.EnableSsl));
            leido.Nombre = nombre + "b";
            leido.EnableSsl = false;
            Assert.Equal(1, locales.Modificar(leido));
            // The name is unique per run, so exactly one row matches the modified name.
            Local hallado = Assert.Single(locales.Consultar(new Local { Nombre = nombre + "b" }));
            Assert.Equal((id, false, "Heredia"), (hallado.IdLocal.Value, hallado.EnableSsl.Value, hallado.Direccion));
            Assert.Contains(locales.ObtenerTodos(), l => l.IdLocal == id && l.Nombre == nombre + "b");

            var usuariosLocal = new UsuarioLocalLogicaNegocio();
            string login = Ayuda.Unico("u");
            usuariosLocal.Insertar(new UsuarioLocal { Login = login, IdLocal = id });
            Assert.Equal(login, Assert.Single(usuariosLocal.Consultar(new UsuarioLocal { IdLocal = id })).Login);
            Assert.Contains(usuariosLocal.ObtenerTodos(), u => u.Login == login && u.IdLocal == id);
            // The UsuarioLocal row is deleted before its Local, so no row is left pointing at a
            // removed Local.
            usuariosLocal.Eliminar(new UsuarioLocal { Login = login });

            Assert.Equal(1, locales.Eliminar(new Local { IdLocal = id }));
            Assert.False(locales.Existe(new Local { IdLocal = id }));
            // Once the row is deleted, Obtener gives null.
            Assert.Null(locales.Obtener(new Local { IdLocal = id }));

            var parametros = new ParametroLogicaNegocio();
            int idParametro = Ayuda.Id("Parametro", "IdParametro");
            string valor = Ayuda.Unico("v");
            parametros.Insertar(new Parametro { IdParametro = idParametro, Valor = valor });
            Assert.Equal(idParametro, Assert.Single(parametros.Consultar(new Parametro { Valor = valor })).IdParametro);
            parametros.Modificar(new Parametro { IdParametro = idParametro, Valor = "1" });
            Assert.Equal("1", parametros.Obtener(new Parametro { IdParametro = idParametro }).Valor);
            parametros.Eliminar(new Parametro { IdParametro = idParametro });
            Assert.Null(parametros.Obtener(new Parametro { IdParametro = idParametro }));
            // This expects Parametro 2 to already exist in the database with the value "Caja".
            Assert.Equal("Caja", parametros.ObtenerTodos().Single(p => p.IdParametro == 2).Valor);
        }
    }
}
