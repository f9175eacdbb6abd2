using System.Linq;
using AccesoDatos.Restaurante;
using Entidades.Restaurante;
using LogicaNegocios.Restaurante;
using Xunit;

namespace PuntoVenta.Tests
{
    public class MesaMenuTest
    {
        [Fact]
        public void RegistrarMesaUbicacionYCategorias()
        {
            var mesas = new MesaLogicaNegocios();
            string tipo = Ayuda.Unico("T");
            // RegistrarMesa must assign exactly this next id. That holds only because tests run
            // one after another.
            int siguiente = Ayuda.Id("Mesa", "IdMesa");
            var mesa = new Mesa { Numero = 7, TipoMesa = tipo };
            mesas.RegistrarMesa(mesa, "01");
            Assert.Equal(siguiente, mesa.IdMesa);
            Assert.Equal(7, mesas.Consultar(new Mesa { IdMesa = siguiente }).Single().Numero);
            // A query by the unique type returns both tables of that type, in id order.
            Assert.Equal(new int?[] { siguiente, AyudaRestaurante.Mesa(tipo).IdMesa }, mesas.Consultar(new Mesa { TipoMesa = tipo }).Select(x => x.IdMesa));
            mesas.Eliminar(mesa);
            Assert.Empty(mesas.Consultar(new Mesa { IdMesa = siguiente }));

            int idUbicacion = Ayuda.Id("UbicacionMesa", "IdUbicacionMesa");
            // The location is inserted through the data layer with an explicit id, since no
            // business method assigns one here.
            new UbicacionMesaAccesoDatos().Insertar(new UbicacionMesa { IdUbicacionMesa = idUbicacion, Descripcion = "Terraza" });
            Assert.Equal("Terraza", new UbicacionMesaLogicaNegocios().Consultar(new UbicacionMesa { IdUbicacionMesa = idUbicacion }).Single().Descripcion);

            // Categorías: "01" da el código de dos cifras siguiente, "02" modifica, "03" borra
            var categorias = new CategoriasMenuLogicaNegocios();
            // Category codes are two-digit strings: the next id 7 becomes "07". From 100 on, "00"
            // still gives three digits.
            string codigo = Ayuda.Id("CategoriaMenu", "CategoriaMenu").ToString("00");
            var categoria = new CategoriasMenu { ImprimirEnPedido = true };
            categorias.Registrar(categoria, "01");
            Assert.Equal(codigo, categoria.CategoriaMenu);
            Assert.True(categorias.Obtener(categoria).ImprimirEnPedido);
            string otra = (int.Parse(codigo) + 1).ToString("00");
            // Each new category takes the code one above the last one, whatever ImprimirEnPedido
            // holds.
            Assert.Equal(otra, AyudaRestaurante.Categoria(null));
            categorias.Eliminar(new CategoriasMenu { CategoriaMenu = otra });
            Assert.Null(categorias.Obtener(new CategoriasMenu { CategoriaMenu = otra }));
            categoria.ImprimirEnPedido = false;
            categorias.Registrar(categoria, "02");
            Assert.Contains(categorias.Consultar(new CategoriasMenu { ImprimirEnPedido = false }), x => x.CategoriaMenu == codigo);
            categorias.Registrar(categoria, "03");
            Assert.Null(categorias.Obtener(categoria));
        }
    }
}
