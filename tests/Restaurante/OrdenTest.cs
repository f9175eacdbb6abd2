using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Ventas;
using LogicaNegocios.Ventas;
using Xunit;

namespace PuntoVenta.Tests
{
    public class OrdenTest
    {
        [Fact]
        public void OrdenDeCocinaConDosLineas()
        {
            // Adding 5000 keeps this order number apart from existing ones, so the lookups by
            // number can expect exactly this one order.
            int numeroOrden = Ayuda.Id("Factura", "NumeroOrden") + 5000;
            var factura = new Factura { NumeroOrden = numeroOrden, Estado = "01", ModoPago = "01", ANombreDe = "Rita", ListadoFacturaItem = new List<FacturaItem>
            {
                new FacturaItem { DescripcionItem = "Gallo pinto", TipoCocina = "01", Cantidad = 1, ListadoFacturaItemHijos = { new FacturaItem { IdItem = 7, Cantidad = 2 } } },
                new FacturaItem { DescripcionItem = "Helado", TipoCocina = "02", Cantidad = 2 }
            } };
            int idFactura = new FacturaLogicaNegocio().RegistrarFactura(factura, "01");
            var ordenes = new OrdenLogicaNegocios();
            var orden = new Orden { IdOrden = Ayuda.Id("Orden", "IdOrden"), IdFactura = idFactura, Estado = "01", PrioridadDescripcion = "Alta" };
            ordenes.Insertar(orden);
            // NumeroLinea is read after RegistrarFactura, which is expected to have numbered the
            // lines.
            foreach (var linea in factura.ListadoFacturaItem)
                new OrdenItemLogicaNegocios().Insertar(new OrdenItem { IdOrden = orden.IdOrden, IdFactura = idFactura, NumeroLinea = linea.NumeroLinea });

            // The second argument is a quoted list of states for an SQL IN. While the order is
            // "01", the first filter must include "01" or "02" to find it, and "03" must not
            // match.
            Assert.Contains(ordenes.Consultar("01", "'01'"), x => x.IdOrden == orden.IdOrden);
            Assert.Contains(ordenes.Consultar("02", "'01','02'"), x => x.IdOrden == orden.IdOrden);
            Assert.DoesNotContain(ordenes.Consultar("03", "'01'"), x => x.IdOrden == orden.IdOrden);
            Assert.DoesNotContain(ordenes.Consultar(null, "'02'"), x => x.IdOrden == orden.IdOrden);
            var conDetalle = ordenes.ConsultarConDetalle(idFactura);
            Assert.Equal("Alta", conDetalle.PrioridadDescripcion);
            Assert.Equal(new[] { "Gallo pinto", "Helado" }, conDetalle.ListadoFacturaItem.Select(x => x.DescripcionItem));
            Assert.Equal(orden.IdOrden, ordenes.ConsultarConDetalle("01", numeroOrden.ToString()).Single().IdOrden);
            Assert.Empty(ordenes.ConsultarConDetalle("02", numeroOrden.ToString()));

            orden.Estado = "02";
            Assert.Equal(1, ordenes.ModificarEstado(orden));
            Assert.Contains(ordenes.Consultar(null, "'02'"), x => x.IdOrden == orden.IdOrden);
            Assert.Equal("02", ordenes.ConsultarConDetalle(idFactura).Estado);
            // Items come back in line order, each with its kitchen type, through the links
            // inserted above.
            Assert.Equal(new[] { "01", "02" }, new OrdenItemLogicaNegocios().ListaFacturaItem(orden.IdOrden.Value).Select(x => x.TipoCocina));
            // La línea con receta dejó su fila de receta de factura, con el ingrediente y su cantidad
            var receta = new FacturaItemRecetaLogicaNegocios().Consultar(new FacturaItemReceta { IdFactura = idFactura }).Single();
            Assert.Equal((1, 7, 2m), (receta.NumeroLineaPadre.Value, receta.IdItemHijo.Value, receta.Cantidad.Value));
        }
    }
}
