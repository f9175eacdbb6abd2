using System.Linq;
using AccesoDatos.Restaurante;
using Entidades.Restaurante;
using LogicaNegocios.Restaurante;
using Xunit;

namespace PuntoVenta.Tests
{
    public class J14MesaMenuTest
    {
        [Fact]
        public void RegistrarMesaUbicacionYCategorias()
        {
            var mesas = new MesaLogicaNegocios();
            string tipo = Rest.Unico("T");
            int siguiente = Rest.Id("Mesa", "IdMesa");
            var mesa = new Mesa { Numero = 7, TipoMesa = tipo };
            mesas.RegistrarMesa(mesa, "01");
            Assert.Equal(siguiente, mesa.IdMesa);
            var otra = Rest.Mesa(tipo);
            Assert.Equal(siguiente + 1, otra.IdMesa);
            Assert.Equal(7, mesas.Consultar(new Mesa { IdMesa = mesa.IdMesa }).Single().Numero);
            Assert.Equal(new int?[] { mesa.IdMesa, otra.IdMesa }, mesas.Consultar(new Mesa { TipoMesa = tipo }).Select(x => x.IdMesa));

            // Ubicaciones: guardadas por su acceso a datos (la lógica solo consulta)
            int idUbicacion = Rest.Id("UbicacionMesa", "IdUbicacionMesa");
            string descripcion = Rest.Unico("Terraza ");
            new UbicacionMesaAccesoDatos().Insertar(new UbicacionMesa { IdUbicacionMesa = idUbicacion, Descripcion = descripcion });
            var ubicaciones = new UbicacionMesaLogicaNegocios();
            Assert.Equal(descripcion, ubicaciones.Consultar(new UbicacionMesa { IdUbicacionMesa = idUbicacion }).Single().Descripcion);
            Assert.Equal(idUbicacion, ubicaciones.Consultar(new UbicacionMesa { Descripcion = descripcion }).Single().IdUbicacionMesa);

            // Categorías: "01" da el código de dos cifras siguiente, "02" modifica, "03" borra
            var categorias = new CategoriasMenuLogicaNegocios();
            string codigo = Rest.Id("CategoriaMenu", "CategoriaMenu").ToString("00");
            var categoria = new CategoriasMenu { ImprimirEnPedido = true };
            categorias.Registrar(categoria, "01");
            Assert.Equal(codigo, categoria.CategoriaMenu);
            Assert.True(categorias.Obtener(new CategoriasMenu { CategoriaMenu = codigo }).ImprimirEnPedido);
            Assert.Equal((int.Parse(codigo) + 1).ToString("00"), Rest.Categoria(null));
            categoria.ImprimirEnPedido = false;
            categorias.Registrar(categoria, "02");
            Assert.Contains(categorias.Consultar(new CategoriasMenu { ImprimirEnPedido = false }), x => x.CategoriaMenu == codigo);
            Assert.False(categorias.Obtener(new CategoriasMenu { CategoriaMenu = codigo }).ImprimirEnPedido);
            categorias.Registrar(categoria, "03");
            Assert.Null(categorias.Obtener(new CategoriasMenu { CategoriaMenu = codigo }));
        }
    }
}
