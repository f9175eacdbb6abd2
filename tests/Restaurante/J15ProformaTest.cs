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
    public class J15ProformaTest
    {
        readonly ProformaLogicaNegocio logica = new ProformaLogicaNegocio();
        readonly ProformaItemLogicaNegocio lineas = new ProformaItemLogicaNegocio();
        readonly ProformaItemRecetaLogicaNegocios recetas = new ProformaItemRecetaLogicaNegocios();

        [Fact]
        public void RegistrarPedidoConLineasYReceta()
        {
            var casado = Rest.Item("Casado J15");
            var fresco = Rest.Item("Fresco J15");
            int numero = Rest.Id("Proforma", "Numero");
            var conReceta = Rest.Linea(casado, 1, 3000);
            conReceta.ListadoProformaItemReceta.Add(new ProformaItemReceta());
            var proforma = Rest.Pedido(Rest.Mesa().IdMesa, "Ana", conReceta, Rest.Linea(fresco, 2, 800));

            Assert.Equal(numero, proforma.Numero);
            var leida = logica.ObtenerDetalle(proforma.IdProforma.Value);
            Assert.Equal(numero, leida.Numero);
            Assert.Equal(new int?[] { 1, 2 }, leida.ListadoProformaItem.Select(x => x.IdProformaItem));
            Assert.Equal(new[] { "Casado J15", "Fresco J15" }, leida.ListadoProformaItem.Select(x => x.Item.Nombre));
            var receta = recetas.Consultar(new ProformaItemReceta { IdProformaPadre = proforma.IdProforma }).Single();
            Assert.Equal(new int?[] { 1, casado.IdItem, 1 }, new[] { receta.IdProformaItem, receta.IdItemPadre, receta.NumeroLineaPadre });
        }

        [Fact]
        public void ModificarLineasPorAccionYAnularLasAEliminar()
        {
            var a = Rest.Item("A J15");
            var b = Rest.Item("B J15");
            var proforma = Rest.Pedido(Rest.Mesa().IdMesa, "Beto", Rest.Linea(a, 1, 100), Rest.Linea(b, 1, 200), Rest.Linea(a, 1, 300));
            var bConReceta = proforma.ListadoProformaItem[1];
            recetas.Insertar(new ProformaItemReceta { IdProformaItemReceta = Rest.Id("ProformaItemReceta", "IdProformaItemReceta"), IdProformaPadre = proforma.IdProforma, IdProformaItem = 2 });

            var cambiada = proforma.ListadoProformaItem[0];
            cambiada.accion = "02";
            cambiada.Cantidad = 5;
            bConReceta.accion = "03";
            var nueva = Rest.Linea(b, 4, 50);
            nueva.accion = "01";
            nueva.ListadoProformaItemReceta.Add(new ProformaItemReceta());
            var anulada = proforma.ListadoProformaItem[2];
            anulada.RazonAnulacion = "Se cayo";
            proforma.ListadoProformaItem = new List<ProformaItem> { cambiada, bConReceta, nueva };
            proforma.listadoProformaItemAEliminar.Add(anulada);
            proforma.ANombre = "Beto B";
            logica.RegistrarProforma(proforma, "02");

            Assert.Equal("Beto B", logica.Obtener(new Proforma { IdProforma = proforma.IdProforma }).ANombre);
            var leidas = lineas.Consultar(new ProformaItem { IdProforma = proforma.IdProforma }, null);
            Assert.Equal(new int?[] { 1, 3, 4 }, leidas.Select(x => x.IdProformaItem));
            Assert.Equal(new decimal?[] { 5, 1, 4 }, leidas.Select(x => x.Cantidad));
            Assert.Equal(new[] { "01", "05", "01" }, leidas.Select(x => x.Estado));
            Assert.Equal("Se cayo", leidas[1].RazonAnulacion);
            Assert.Equal(new int?[] { 4 }, recetas.Consultar(new ProformaItemReceta { IdProformaPadre = proforma.IdProforma }).Select(x => x.IdProformaItem));

            // Si viene de otra proforma: borra todas las líneas y las vuelve a insertar, sin anular las de eliminar
            proforma.VieneDeProforma = true;
            proforma.ListadoProformaItem = new List<ProformaItem> { Rest.Linea(b, 9, 10) };
            logica.RegistrarProforma(proforma, "02");
            Assert.Equal(9, lineas.Consultar(new ProformaItem { IdProforma = proforma.IdProforma }, null).Single().Cantidad);
        }

        [Fact]
        public void AnularYEliminarPedido()
        {
            var a = Rest.Item("Anular J15");
            var proforma = Rest.Pedido(Rest.Mesa().IdMesa, "Caro", Rest.Linea(a, 1, 100), Rest.Linea(a, 2, 100));
            proforma.listadoProformaItemAEliminar.Add(proforma.ListadoProformaItem[1]);
            proforma.ListadoProformaItem.RemoveAt(1);
            proforma.Observaciones = " - O'Neil no pago";
            logica.RegistrarProforma(proforma, "07");

            var leida = logica.ObtenerDetalle(proforma.IdProforma.Value);
            Assert.Equal("06", leida.Estado);
            Assert.Equal("Obs - O'Neil no pago", leida.Observaciones);
            Assert.All(leida.ListadoProformaItem, x => Assert.Equal(new[] { "05", " - O'Neil no pago" }, new[] { x.Estado, x.RazonAnulacion }));

            logica.RegistrarProforma(proforma, "03");
            Assert.Null(logica.Obtener(new Proforma { IdProforma = proforma.IdProforma }));
        }

        [Fact]
        public void ConsultasDePedidosYLineas()
        {
            var a = Rest.Item("Consulta J15");
            string tipo = Rest.Unico("M");
            var mesa = Rest.Mesa(tipo);
            string nombre = Rest.Unico("Cliente ");
            var pendiente = Rest.Linea(a, 1, 100);
            pendiente.PendienteImprimir = true;
            pendiente.NombreImpresora = "Cocina";
            var anulada = Rest.Linea(a, 2, 100);
            anulada.PendienteImprimir = true;
            anulada.Estado = "05";
            var vieja = Rest.Pedido(mesa.IdMesa, nombre, Rest.Linea(a, 1, 1));
            var proforma = Rest.Pedido(mesa.IdMesa, nombre, pendiente, anulada, Rest.Linea(a, 3, 100));
            int id = proforma.IdProforma.Value;

            Assert.Equal(id, logica.ConsultarPorMesa(mesa.IdMesa.Value, "01").IdProforma);
            Assert.Equal(3, logica.ConsultarPorMesa(mesa.IdMesa.Value, null).ListadoProformaItem.Count);
            Assert.Null(logica.ConsultarPorMesa(mesa.IdMesa.Value, "06"));
            Assert.Equal(new int?[] { vieja.IdProforma, id }, logica.ConsultarPorTipoMesa(tipo, "01", 0).Select(x => x.IdProforma));
            Assert.Empty(logica.ConsultarPorTipoMesa(tipo, "01", mesa.IdMesa.Value + 1));
            Assert.Equal(new int?[] { id, vieja.IdProforma }, logica.ObtenerPorEstado("'01','02'", "", nombre, "10", false).Select(x => x.IdProforma));
            Assert.Equal(id, logica.ObtenerPorEstado("'01'", proforma.Numero.ToString(), "", "", null).Single().IdProforma);
            Assert.Equal(id, logica.ObtenerPorEstado("'01'", "", nombre.Substring(3), "1", null).Single().IdProforma);
            Assert.Empty(logica.ObtenerPorEstado("'06'", "", nombre, "10", null));
            Assert.Empty(logica.ObtenerPorEstado("'01'", "", nombre, "10", true));
            var aImprimir = logica.ObtenerPendienteImprimir().Single(x => x.IdProforma == id).listaItemsAImprimir;
            Assert.Equal(1, aImprimir.Single().IdProformaItem);
            DataTable reporte = logica.ReporteProforma(id).Tables[0];
            Assert.Equal(new[] { "Consulta J15", "Consulta J15", "Consulta J15" }, reporte.Rows.Cast<DataRow>().Select(r => (string)r["nombre"]));

            Assert.Equal(new int?[] { 1, 3 }, lineas.Consultar(new ProformaItem { IdProforma = id }, "'05'").Select(x => x.IdProformaItem));
            Assert.Equal("Consulta J15", lineas.Consultar(new ProformaItem { IdProforma = id, IdProformaItem = 3 }, "'05','02'").Single().Item.Nombre);
            Assert.Equal(1, lineas.ObtenerListaComandas("01", null, true, id, "Cocina").Single().IdProformaItem);
            Assert.Equal(new int?[] { 2 }, lineas.ObtenerListaComandas("05", "04", null, id, null).Select(x => x.IdProformaItem));
            Assert.Equal(3, lineas.ProformaItem(id).Tables[0].Rows.Count);
        }

        [Fact]
        public void TotalesSinAnuladasYConServicio()
        {
            var item = new Item();
            var conServicio = Rest.Linea(item, 2, 1000, 13, true);
            conServicio.DescuentoMonto = 50;
            var sinServicio = Rest.Linea(item, 1, 500);
            sinServicio.Estado = null;
            var servida = Rest.Linea(item, 1, 100, 0, true);
            servida.Estado = "03";
            var anulada = Rest.Linea(item, 1, 7000, 13, true);
            anulada.Estado = "05";
            var proforma = new Proforma();
            logica.CalcularTotalesRestaurante(proforma, new List<ProformaItem> { conServicio, sinServicio, servida, anulada });
            Assert.Equal(2600m, proforma.SubTotal);
            Assert.Equal(260m, proforma.TotalImpuestos);
            Assert.Equal(50m, proforma.DescuentoMonto);
            Assert.Equal(236m, proforma.MontoServicio);
            Assert.Equal(3096m, proforma.Total);
        }
    }
}
