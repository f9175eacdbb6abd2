using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Ventas;
using LogicaNegocios.Ventas;
using Xunit;

namespace PuntoVenta.Tests
{
    public class ProformaTest
    {
        readonly ProformaLogicaNegocio logica = new ProformaLogicaNegocio();
        readonly ProformaItemLogicaNegocio lineas = new ProformaItemLogicaNegocio();
        readonly ProformaItemRecetaLogicaNegocios recetas = new ProformaItemRecetaLogicaNegocios();

        [Fact]
        public void RegistrarPedidoConLineasYReceta()
        {
            var casado = AyudaRestaurante.Item("Casado");
            // The proforma number is expected to equal the next value at registration, which
            // depends on tests not running in parallel.
            int numero = Ayuda.Id("Proforma", "Numero");
            var conReceta = AyudaRestaurante.Linea(casado, 1, 3000);
            conReceta.ListadoProformaItemReceta.Add(new ProformaItemReceta());
            var proforma = AyudaRestaurante.Pedido(AyudaRestaurante.Mesa().IdMesa, "Ana", conReceta, AyudaRestaurante.Linea(AyudaRestaurante.Item("Fresco"), 2, 800));

            var leida = logica.ObtenerDetalle(proforma.IdProforma.Value);
            Assert.Equal(numero, leida.Numero);
            Assert.Equal(new int?[] { 1, 2 }, leida.ListadoProformaItem.Select(x => x.IdProformaItem));
            Assert.Equal(new[] { "Casado", "Fresco" }, leida.ListadoProformaItem.Select(x => x.Item.Nombre));
            var receta = recetas.Consultar(new ProformaItemReceta { IdProformaPadre = proforma.IdProforma }).Single();
            Assert.Equal(new int?[] { 1, casado.IdItem, 1 }, new[] { receta.IdProformaItem, receta.IdItemPadre, receta.NumeroLineaPadre });
        }

        [Fact]
        public void ModificarLineasPorAccionYAnularLasAEliminar()
        {
            var a = AyudaRestaurante.Item("A");
            var proforma = AyudaRestaurante.Pedido(AyudaRestaurante.Mesa().IdMesa, "Beto", AyudaRestaurante.Linea(a, 1, 100), AyudaRestaurante.Linea(a, 1, 200), AyudaRestaurante.Linea(a, 1, 300));
            recetas.Insertar(new ProformaItemReceta { IdProformaItemReceta = Ayuda.Id("ProformaItemReceta", "IdProformaItemReceta"), IdProformaPadre = proforma.IdProforma, IdProformaItem = 2 });
            var l = proforma.ListadoProformaItem;
            // accion "02" updates the line, "03" deletes it with its recipe, and "01" inserts it.
            // Lines in listadoProformaItemAEliminar are kept but annulled as "05" with their
            // reason.
            l[0].accion = "02";
            l[0].Cantidad = 5;
            l[1].accion = "03";
            l[2].RazonAnulacion = "Se cayo";
            proforma.listadoProformaItemAEliminar.Add(l[2]);
            var nueva = AyudaRestaurante.Linea(a, 4, 50);
            nueva.accion = "01";
            nueva.ListadoProformaItemReceta.Add(new ProformaItemReceta());
            proforma.ListadoProformaItem = new List<ProformaItem> { l[0], l[1], nueva };
            proforma.ANombre = "Beto B";
            logica.RegistrarProforma(proforma, "02");

            Assert.Equal("Beto B", logica.Obtener(proforma).ANombre);
            var leidas = lineas.Consultar(new ProformaItem { IdProforma = proforma.IdProforma }, null);
            // The new line gets id 4, not 2: a deleted line's id is not reused within a proforma.
            Assert.Equal(new int?[] { 1, 3, 4 }, leidas.Select(x => x.IdProformaItem));
            Assert.Equal(new decimal?[] { 5, 1, 4 }, leidas.Select(x => x.Cantidad));
            Assert.Equal(new[] { "01|", "05|Se cayo", "01|" }, leidas.Select(x => x.Estado + "|" + x.RazonAnulacion));
            Assert.Equal(4, recetas.Consultar(new ProformaItemReceta { IdProformaPadre = proforma.IdProforma }).Single().IdProformaItem);

            // Si viene de otra proforma: borra todas las líneas con sus recetas y vuelve a insertar las dadas
            proforma.VieneDeProforma = true;
            // All old lines are removed before the new ones are inserted, so this single line
            // takes id 1 again.
            proforma.ListadoProformaItem = new List<ProformaItem> { AyudaRestaurante.Linea(a, 9, 10) };
            proforma.ListadoProformaItem[0].ListadoProformaItemReceta.Add(new ProformaItemReceta());
            logica.RegistrarProforma(proforma, "02");
            Assert.Equal(9, lineas.Consultar(new ProformaItem { IdProforma = proforma.IdProforma }, null).Single().Cantidad);
            Assert.Equal(1, recetas.Consultar(new ProformaItemReceta { IdProformaPadre = proforma.IdProforma }).Single().IdProformaItem);
        }

        [Fact]
        public void AnularYEliminarPedido()
        {
            var a = AyudaRestaurante.Item("Anular");
            var proforma = AyudaRestaurante.Pedido(AyudaRestaurante.Mesa().IdMesa, "Caro", AyudaRestaurante.Linea(a, 1, 100), AyudaRestaurante.Linea(a, 2, 100));
            proforma.listadoProformaItemAEliminar.Add(proforma.ListadoProformaItem[1]);
            proforma.ListadoProformaItem.RemoveAt(1);
            // The apostrophe checks that quotes reach the database intact. Action "07" appends
            // this text to the proforma's "Obs", sets the proforma to "06" and sets every line to
            // "05" with the text as its reason.
            proforma.Observaciones = " - O'Neil no pago";
            logica.RegistrarProforma(proforma, "07");

            var leida = logica.ObtenerDetalle(proforma.IdProforma.Value);
            Assert.Equal("06|Obs - O'Neil no pago", leida.Estado + "|" + leida.Observaciones);
            Assert.All(leida.ListadoProformaItem, x => Assert.Equal("05| - O'Neil no pago", x.Estado + "|" + x.RazonAnulacion));

            // Action "03" removes the proforma together with all its lines.
            logica.RegistrarProforma(proforma, "03");
            Assert.Null(logica.Obtener(proforma));
            Assert.Empty(lineas.Consultar(new ProformaItem { IdProforma = proforma.IdProforma }, null));
        }

        [Fact]
        public void ConsultasDePedidosYLineas()
        {
            var a = AyudaRestaurante.Item("Consulta");
            string tipo = Ayuda.Unico("M"), nombre = Ayuda.Unico("Cliente ");
            var mesa = AyudaRestaurante.Mesa(tipo);
            var pendiente = AyudaRestaurante.Linea(a, 1, 100);
            var anulada = AyudaRestaurante.Linea(a, 2, 100);
            pendiente.PendienteImprimir = anulada.PendienteImprimir = true;
            pendiente.NombreImpresora = "Cocina";
            anulada.Estado = "05";
            int vieja = AyudaRestaurante.Pedido(mesa.IdMesa, nombre, AyudaRestaurante.Linea(a, 1, 1)).IdProforma.Value;
            var proforma = AyudaRestaurante.Pedido(mesa.IdMesa, nombre, pendiente, anulada, AyudaRestaurante.Linea(a, 3, 100));
            int id = proforma.IdProforma.Value;

            Assert.Equal(3, logica.ConsultarPorMesa(mesa.IdMesa.Value, "01").ListadoProformaItem.Count(x => x.IdProforma == id));
            Assert.Null(logica.ConsultarPorMesa(mesa.IdMesa.Value, "06"));
            Assert.Equal(new[] { vieja, id }, logica.ConsultarPorTipoMesa(tipo, "01", 0).Select(x => x.IdProforma.Value));
            // A partial name finds both orders, newest first.
            Assert.Equal(new[] { id, vieja }, logica.ObtenerPorEstado("'01','02'", "", nombre.Substring(3), "10", false).Select(x => x.IdProforma.Value));
            Assert.Equal(id, logica.ObtenerPorEstado("'01'", proforma.Numero.ToString(), "", "1", null).Single().IdProforma);
            Assert.Empty(logica.ObtenerPorEstado("'01'", "", nombre, "10", true));
            Assert.Equal(1, logica.ObtenerPendienteImprimir().Single(x => x.IdProforma == id).listaItemsAImprimir.Single().IdProformaItem);
            Assert.Equal(3, logica.ReporteProforma(id).Tables[0].Rows.Cast<DataRow>().Count(r => (string)r["nombre"] == "Consulta"));

            Assert.Equal(new int?[] { 1, 3 }, lineas.Consultar(new ProformaItem { IdProforma = id }, "'05'").Select(x => x.IdProformaItem));
            Assert.Equal(1, lineas.ObtenerListaComandas("01", null, true, id, "Cocina").Single().IdProformaItem);
            Assert.Equal(2, lineas.ObtenerListaComandas("05", "04", null, id, null).Single().IdProformaItem);
            Assert.Equal(3, lineas.ProformaItem(id).Tables[0].Rows.Count);
        }

        [Fact]
        public void TotalesSinAnuladasYConServicio()
        {
            var item = new Item();
            var conServicio = AyudaRestaurante.Linea(item, 2, 1000, 13, true);
            conServicio.DescuentoMonto = 50;
            var sinEstado = AyudaRestaurante.Linea(item, 1, 500);
            sinEstado.Estado = null;
            var servida = AyudaRestaurante.Linea(item, 1, 100, 0, true);
            servida.Estado = "03";
            var anulada = AyudaRestaurante.Linea(item, 1, 7000, 13, true);
            anulada.Estado = "05";
            var proforma = new Proforma();
            logica.CalcularTotalesRestaurante(proforma, new List<ProformaItem> { conServicio, sinEstado, servida, anulada });
            // The annulled line is left out and the rest add up: SubTotal 2000 + 500 + 100 = 2600,
            // and service 226 + 10 = 236. Total = 2600 + 260 + 236 = 3096, with the 50 shown only
            // as DescuentoMonto.
            Assert.Equal(new decimal?[] { 2600, 260, 50, 236, 3096 }, new[] { proforma.SubTotal, proforma.TotalImpuestos, proforma.DescuentoMonto, proforma.MontoServicio, proforma.Total });
        }
    }
}
