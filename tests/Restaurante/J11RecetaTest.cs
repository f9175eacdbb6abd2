using System.Collections.Generic;
using System.Linq;
using Entidades.Restaurante;
using Entidades.Ventas;
using LogicaNegocios.Restaurante;
using LogicaNegocios.Ventas;
using Xunit;

namespace PuntoVenta.Tests
{
    public class J11RecetaTest
    {
        [Fact]
        public void RegistrarRecetaYReemplazarla()
        {
            var recetas = new ItemRecetaLogicaNegocios();
            var intercambiables = new ItemRecetaIntercambiableLogicaNegocios();
            var combo = Rest.Item("Combo J11");
            var papas = Rest.Item("Papas J11");
            var yuca = Rest.Item("Yuca J11");
            var ensalada = Rest.Item("Ensalada J11");
            var refresco = Rest.Item("Refresco J11");
            recetas.Registrar(new List<ItemReceta>
            {
                new ItemReceta { IdItem = combo.IdItem, IdItemHijo = papas.IdItem,
                    ListaItemRecetaIntercambiable = { new ItemRecetaIntercambiable { IdItemIntercambiable = yuca.IdItem } } },
                new ItemReceta { IdItem = combo.IdItem, IdItemHijo = refresco.IdItem }
            });
            var leida = recetas.Consultar(new ItemReceta { IdItem = combo.IdItem });
            Assert.Equal(new[] { "Papas J11", "Refresco J11" }, leida.Select(x => x.NombreItem));
            Assert.Equal("Yuca J11", leida[0].ListaItemRecetaIntercambiable.Single().NombreItem);
            Assert.Empty(leida[1].ListaItemRecetaIntercambiable);

            // La segunda llamada, con la receta leída y editada, la reemplaza entera con sus intercambiables
            int? viejo = leida[0].IdItemReceta;
            leida[0].ListaItemRecetaIntercambiable = new List<ItemRecetaIntercambiable> { new ItemRecetaIntercambiable { IdItemIntercambiable = ensalada.IdItem } };
            recetas.Registrar(new List<ItemReceta> { leida[0] });
            var nueva = recetas.Consultar(new ItemReceta { IdItem = combo.IdItem }).Single();
            Assert.Equal(papas.IdItem, nueva.IdItemHijo);
            Assert.Equal("Ensalada J11", nueva.ListaItemRecetaIntercambiable.Single().NombreItem);
            Assert.Empty(intercambiables.Consultar(new ItemRecetaIntercambiable { IdItemReceta = viejo }));
            Assert.Empty(recetas.Consultar(new ItemReceta { IdItemReceta = viejo }));
        }

        [Fact]
        public void IntercambiablesModificarYEliminarPorReceta()
        {
            var logica = new ItemRecetaIntercambiableLogicaNegocios();
            var uno = Rest.Item("Arroz J11");
            var dos = Rest.Item("Pure J11");
            int receta = Rest.Id("ItemReceta", "IdItemReceta") + 1000;
            int id = Rest.Id("ItemRecetaIntercambiable", "IdItemRecetaIntercambiable");
            var fila = new ItemRecetaIntercambiable { IdItemRecetaIntercambiable = id, IdItemReceta = receta, IdItemIntercambiable = uno.IdItem };
            logica.Insertar(fila);
            logica.Insertar(new ItemRecetaIntercambiable { IdItemRecetaIntercambiable = id + 1, IdItemReceta = receta, IdItemIntercambiable = uno.IdItem });
            fila.IdItemIntercambiable = dos.IdItem;
            logica.Modificar(fila);
            Assert.Equal(new[] { "Pure J11", "Arroz J11" }, logica.Consultar(new ItemRecetaIntercambiable { IdItemReceta = receta }).Select(x => x.NombreItem));
            Assert.Equal(2, logica.EliminarPorItemReceta(receta));
            Assert.Empty(logica.Consultar(new ItemRecetaIntercambiable { IdItemReceta = receta }));
        }

        [Fact]
        public void RecetasDeLineasDePedidoYFactura()
        {
            var proforma = new ProformaItemRecetaLogicaNegocios();
            int idProforma = Rest.Id("ProformaItemReceta", "IdProformaPadre") + 1000;
            int id = Rest.Id("ProformaItemReceta", "IdProformaItemReceta");
            foreach (int linea in new[] { 1, 1, 2 })
                proforma.Insertar(new ProformaItemReceta { IdProformaItemReceta = id++, IdProformaPadre = idProforma, IdProformaItem = linea, IdItemPadre = 5, NumeroLineaPadre = linea });
            Assert.Equal(2, proforma.Eliminar(1, idProforma));
            Assert.Equal(2, proforma.Consultar(new ProformaItemReceta { IdProformaPadre = idProforma }).Single().IdProformaItem);

            var factura = new FacturaItemRecetaLogicaNegocios();
            int idFactura = Rest.Id("FacturaItemReceta", "IdFactura") + 1000;
            int idReceta = Rest.Id("FacturaItemReceta", "IdFacturaItemReceta");
            factura.Insertar(new FacturaItemReceta { IdFacturaItemReceta = idReceta, IdFactura = idFactura, NumeroLineaPadre = 3, IdItemPadre = 9 });
            var leida = factura.Consultar(new FacturaItemReceta { IdFactura = idFactura }).Single();
            Assert.Equal(new int?[] { idReceta, 3, 9 }, new[] { leida.IdFacturaItemReceta, leida.NumeroLineaPadre, leida.IdItemPadre });
        }
    }
}
