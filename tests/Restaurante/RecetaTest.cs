using System.Collections.Generic;
using System.Linq;
using Entidades.Restaurante;
using Entidades.Ventas;
using LogicaNegocios.Restaurante;
using LogicaNegocios.Ventas;
using Xunit;

namespace PuntoVenta.Tests
{
    public class RecetaTest
    {
        [Fact]
        public void RegistrarRecetaYReemplazarla()
        {
            var recetas = new ItemRecetaLogicaNegocios();
            int? combo = AyudaRestaurante.Item("Combo").IdItem, papas = AyudaRestaurante.Item("Papas").IdItem, yuca = AyudaRestaurante.Item("Yuca").IdItem;
            // Every line of one item's recipe is registered together; the first carries one
            // interchangeable.
            recetas.Registrar(new List<ItemReceta>
            {
                new ItemReceta { IdItem = combo, IdItemHijo = papas, ListaItemRecetaIntercambiable = { new ItemRecetaIntercambiable { IdItemIntercambiable = yuca } } },
                new ItemReceta { IdItem = combo, IdItemHijo = AyudaRestaurante.Item("Refresco").IdItem }
            });
            var leida = recetas.Consultar(new ItemReceta { IdItem = combo });
            Assert.Equal(new[] { "Papas", "Refresco" }, leida.Select(x => x.NombreItem));
            Assert.Equal("Yuca", leida[0].ListaItemRecetaIntercambiable.Single().NombreItem);
            Assert.Empty(leida[1].ListaItemRecetaIntercambiable);

            // La segunda llamada, con la receta leída y editada, la reemplaza entera con sus intercambiables
            leida[0].ListaItemRecetaIntercambiable = new List<ItemRecetaIntercambiable> { new ItemRecetaIntercambiable { IdItemIntercambiable = AyudaRestaurante.Item("Ensalada").IdItem } };
            // Passing a single line replaces the whole recipe. The Refresco line and the Yuca
            // interchangeable both go away.
            recetas.Registrar(new List<ItemReceta> { leida[0] });
            var nueva = recetas.Consultar(new ItemReceta { IdItem = combo }).Single();
            Assert.Equal(papas, nueva.IdItemHijo);
            Assert.Equal("Ensalada", nueva.ListaItemRecetaIntercambiable.Single().NombreItem);
            var intercambiables = new ItemRecetaIntercambiableLogicaNegocios();
            Assert.Empty(intercambiables.Consultar(new ItemRecetaIntercambiable { IdItemIntercambiable = yuca }));

            // Intercambiables guardados aparte, cada uno con su id; y se borran uno a uno, como la línea de receta
            intercambiables.Registrar(new List<ItemRecetaIntercambiable> { new ItemRecetaIntercambiable { IdItemReceta = nueva.IdItemReceta, IdItemIntercambiable = yuca } });
            var otros = intercambiables.Consultar(new ItemRecetaIntercambiable { IdItemReceta = nueva.IdItemReceta });
            Assert.Equal(new[] { "Ensalada", "Yuca" }, otros.Select(x => x.NombreItem));
            intercambiables.Eliminar(otros[1]);
            // Deleting the recipe line leaves its remaining interchangeable row in place. The last
            // assert still reads it through the old IdItemReceta.
            recetas.Eliminar(nueva);
            Assert.Empty(recetas.Consultar(new ItemReceta { IdItem = combo }));
            Assert.Equal("Ensalada", intercambiables.Consultar(new ItemRecetaIntercambiable { IdItemReceta = nueva.IdItemReceta }).Single().NombreItem);
        }
    }
}
