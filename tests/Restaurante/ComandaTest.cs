using System;
using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Restaurante;
using Entidades.Ventas;
using LogicaNegocios;
using Xunit;

namespace PuntoVenta.Tests
{
    /// <summary>
    /// Every expected text is wrapped in "\n" so that only a whole printed line can match, not part
    /// of a longer one.
    /// </summary>
    public class ComandaTest
    {
        readonly ProformaLogicaNegocio logica = new ProformaLogicaNegocio();
        readonly UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();
        readonly Usuario mesero = new Usuario { Nombre = "Mario" };

        // Líneas pendientes de imprimir: Sopa (categoría que imprime), Vino (que no), Pan (sin categoría), Flan (categoría sin fila)
        Proforma Pedido(Mesa mesa)
        {
            var sopa = AyudaRestaurante.Linea(AyudaRestaurante.Item("Sopa", AyudaRestaurante.Categoria(true)), 1, 100);
            sopa.Observaciones = "sal";
            sopa.EsParaLlevar = true;
            var lineas = new[] { sopa, AyudaRestaurante.Linea(AyudaRestaurante.Item("Vino", AyudaRestaurante.Categoria(false)), 1, 1), AyudaRestaurante.Linea(AyudaRestaurante.Item("Pan"), 2, 1), AyudaRestaurante.Linea(AyudaRestaurante.Item("Flan", Ayuda.Unico("Z")), 1, 1) };
            foreach (var linea in lineas) linea.PendienteImprimir = true;
            int id = AyudaRestaurante.Pedido(mesa.IdMesa, "", lineas).IdProforma.Value;
            // The order is read back through ObtenerPendienteImprimir so that listaItemsAImprimir
            // holds exactly what the comanda will print.
            return logica.ObtenerPendienteImprimir().Single(x => x.IdProforma == id);
        }

        [Fact]
        public void ComandaSoloConLasCategoriasQueImprimen()
        {
            var mesa = AyudaRestaurante.Mesa();
            var proforma = Pedido(mesa);
            AyudaRestaurante.ConImpresoras("ComandaT3", "CajaT3", () =>
            {
                string texto = AyudaRestaurante.Impreso("ComandaT3", () => logica.ImprimirComanda(proforma, mesero));
                // "2 - Pan " ends in a space because the line's observation is empty. Vino's
                // category has ImprimirEnPedido false, so it must not appear.
                foreach (string linea in new[] { "Mesa " + mesa.Numero, "Mesero: Mario", "1 - Sopa Observaciones: sal llevar", "2 - Pan ", "1 - Flan " })
                    Assert.Contains("\n" + linea + "\n", texto);
                Assert.DoesNotContain("Vino", texto);

                proforma.ANombre = "Luis";
                // With Parametro 11 set to "1", the header uses IdMesa and the customer name, and
                // "llevar" moves to its own line.
                Ayuda.ConParametro(11, "1", () => texto = AyudaRestaurante.Impreso("ComandaT3", () => logica.ImprimirComanda(proforma, mesero)));
                Assert.Contains("Barra " + mesa.IdMesa + " cliente Luis\n", texto);
                Assert.Contains("\n1 - Sopa Observaciones: sal\nllevar\n", texto);

                // Only Vino is left, and its category does not print, so nothing is queued and the
                // result is "".
                proforma.listaItemsAImprimir.RemoveAll(x => x.Item.Nombre != "Vino");
                Assert.Equal("", AyudaRestaurante.Impreso("ComandaT3", () => logica.ImprimirComanda(proforma, mesero)));
            });
        }

        [Fact]
        public void ComandaNuevoEnImpresoraDadaODeLosArchivos()
        {
            var barra = AyudaRestaurante.Mesa("02");
            var proforma = Pedido(barra);
            proforma.ANombre = "Ana";
            // An explicit printer name is used as given. A type "02" table prints as "Barra" with
            // its Numero, not its IdMesa.
            string texto = AyudaRestaurante.Impreso("NuevoT3", () => logica.ImprimirComandaNuevo(proforma, mesero, "NuevoT3"));
            Assert.Contains("Orden\n", texto);
            Assert.Contains("\0Barra " + barra.Numero + "\nCliente Ana\n", texto);
            Assert.Contains("\n1 - Sopa Obs: sal. Para llevar\n", texto);
            Assert.Contains("\n2 - Pan \n", texto);
            Assert.DoesNotContain("Vino", texto);

            var mesa = AyudaRestaurante.Mesa();
            proforma = Pedido(mesa);
            // When the printer name is empty, the queue comes from the first line of the kitchen
            // file.
            AyudaRestaurante.ConImpresoras("CocinaT3", null, () =>
                Assert.Contains("\0Mesa " + mesa.Numero + "\n", AyudaRestaurante.Impreso("CocinaT3", () => logica.ImprimirComandaNuevo(proforma, mesero, ""))));
        }

        [Fact]
        public void ComandaPorCocinaYAnulacionDeFactura()
        {
            // This invoice is never saved. The comanda and the annulment are built from this
            // object alone.
            var factura = new Factura { Numero = 15, NumeroOrden = 77, ANombreDe = "Rita", FechaRegistro = DateTime.Now, Orden = new Orden { PrioridadDescripcion = "Urgente" } };
            factura.ListadoFacturaItem = new List<FacturaItem>
            {
                new FacturaItem { TipoCocina = "01", DescripcionItem = "Hamburguesa*", Cantidad = 2, Obaservaciones = "sin cebolla",
                    ListadoFacturaItemHijos = { new FacturaItem { DescripcionItem = "Pan" },
                        new FacturaItem { DescripcionItem = "Yuca", ItemReceta = new ItemReceta { ItemRecetaIntercambiable = new ItemRecetaIntercambiable() } } },
                    ListadoFacturaItemExtras = { new FacturaItem { DescripcionItem = "Queso", Cantidad = 1 }, new FacturaItem { DescripcionItem = "Natilla", Cantidad = 2 } } },
                new FacturaItem { TipoCocina = "02", Item = new Item { Nombre = "Helado*" }, DescripcionItem = "x", Cantidad = 1 },
                new FacturaItem { DescripcionItem = "Refresco", Cantidad = 1 },
                new FacturaItem { TipoCocina = "01", DescripcionItem = "Papas", Cantidad = 1, ListadoFacturaItemExtras = null }
            };
            AyudaRestaurante.ConImpresoras("CocinaT3", null, () =>
            {
                string texto = AyudaRestaurante.Impreso("CocinaT3", () => utilidades.ImprimirComanda(factura, "Pepe"));
                // Each ticket ends with the same command sequence, so splitting on it gives one
                // string per kitchen type: "01", then "02".
                var tiquetes = texto.Split(new[] { "\x1DVA\x03" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, tiquetes.Length);
                Assert.Contains("Orden Cocina\n\x1B" + "a\0Num:77\nUrgente\nCliente Rita\n", tiquetes[0]);
                Assert.Contains("Cajero: Pepe\n", tiquetes[0]);
                // A trailing "*" is dropped from printed names. A child line with an
                // interchangeable recipe gets "--", and extras are listed with their own
                // quantities.
                Assert.Contains("\n2 - Hamburguesa Obs: sin cebolla.\n    Pan\n    --Yuca\nExtras:\n    Cantidad: 1 - Queso\n    Cantidad: 2 - Natilla\n", tiquetes[0]);
                Assert.Contains("\n1 - Papas\n", tiquetes[0]);
                Assert.Contains("Orden Heladería\n", tiquetes[1]);
                // The name comes from Item.Nombre when it is set, not from DescripcionItem ("x").
                Assert.Contains("\n1 - Helado\n", tiquetes[1]);
                Assert.DoesNotContain("Helado", tiquetes[0]);
                Assert.DoesNotContain("Papas", tiquetes[1]);
                // Refresco has no TipoCocina, so it goes on no ticket at all.
                Assert.DoesNotContain("Refresco", texto);

                texto = AyudaRestaurante.Impreso("CocinaT3", () => utilidades.ImprimirAnulacionFactura(factura, "Pepe", "Cobro doble"));
                Assert.Contains("Anulación factura 15\n\x1B" + "a\0Num:77\nCliente Rita\n", texto);
                Assert.Contains("\nUsuario: Pepe\n\x1D!\0Justificación: Cobro doble\n", texto);
                // Once an electronic voucher number is set, it replaces Numero in the annulment
                // header.
                factura.NumeroComprobanteElectronico = "00100001040000000015";
                Assert.Contains("Anulación factura 00100001040000000015\n", AyudaRestaurante.Impreso("CocinaT3", () => utilidades.ImprimirAnulacionFactura(factura, "Pepe", "x")));
            });
        }
    }
}
