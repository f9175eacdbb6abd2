using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class NotaClienteTest
    {
        // Nota de crédito; referencia "01" anula la factura entera, "03" corrige el monto
        static NotaCliente Nota(Caja caja, Factura factura, string referencia, decimal total, int idItem, decimal cantidad)
        {
            var nota = new NotaCliente
            {
                IdFactura = factura.IdFactura, FechaRegistro = DateTime.Now, TipoComprobanteElectronico = "03", InformacionReferenciaTipoDocumento = referencia, Total = total, Caja = caja
            };
            // One line carrying the whole amount of the note.
            nota.ListaNotaClienteItem.Add(new NotaClienteItem { IdFactura = factura.IdFactura, IdItem = idItem, Cantidad = cantidad, Total = total });
            return nota;
        }

        [Fact]
        public void RegistraNotaCliente_AnulaFacturaEnteraOAbonaSaldo()
        {
            var caja = AyudaVentas.Caja();
            int idItem = AyudaVentas.Item(10);
            var ln = new NotaClienteLogicaNegocio();

            var entera = AyudaVentas.FacturaCredito(idItem, 2, 2000);
            var nota = Nota(caja, entera, "01", 2000, idItem, 2);
            ln.RegistraNotaCliente(nota, entera, "02");
            // Full annulment marks invoice and account "03" and returns both units: 10 + 2 = 12.
            Assert.Equal("03", new FacturaLogicaNegocio().Obtener(new Factura { IdFactura = entera.IdFactura }).Estado);
            Assert.Equal("03", AyudaVentas.Cuenta(entera).Estado);
            Assert.Equal(12m, Ayuda.Existencias(idItem));
            var leida = ln.ConsultarConDetalle(new NotaCliente { IdNotaCliente = nota.IdNotaCliente }).Single();
            // With a local that does not issue electronic invoices EstadoHacienda is "01"; the
            // electronic test expects "02".
            Assert.Equal(new[] { "02", "01" }, new[] { leida.Estado, leida.EstadoHacienda });
            Assert.Equal(1, leida.ListaNotaClienteItem.Single(x => x.IdBodega == 1).NumeroLinea);

            // FacturaCredito leaves stock at 12, so only the note changes it.
            var parcial = AyudaVentas.FacturaCredito(idItem, 3, 3000);
            ln.RegistraNotaCliente(Nota(caja, parcial, "03", 1000, idItem, 1), parcial, "02");
            // 3000 - 1000 = 2000; a partial note leaves the invoice open ("01") and returns one
            // unit: 13.
            Assert.Equal(2000m, AyudaVentas.Cuenta(parcial).Saldo);
            Assert.Equal("01", new FacturaLogicaNegocio().Obtener(new Factura { IdFactura = parcial.IdFactura }).Estado);
            Assert.Equal(13m, Ayuda.Existencias(idItem));

            // Sin rebajar inventario: el saldo baja con sus decimales y las existencias no cambian
            ln.RegistraNotaCliente(Nota(caja, parcial, "03", 0.5m, idItem, 1), parcial, "02", false);
            // With false the balance drops by 0.5 (2000 to 1999.5) and stock stays 13.
            Assert.Equal(1999.5m, AyudaVentas.Cuenta(parcial).Saldo);
            Assert.Equal(13m, Ayuda.Existencias(idItem));
        }

        [Fact]
        public void RegistraNotaCliente_ElectronicaQuedaPendienteYExigeCabys()
        {
            var locales = new LocalLogicaNegocio();
            var local = locales.Obtener(new Local { IdLocal = 1 });
            // The flag is restored in finally, since other tests depend on the local's setting.
            bool? emite = local.EmiteFacturaElectronica;
            bool emisor = AyudaVentas.Emisor();
            try
            {
                local.EmiteFacturaElectronica = true;
                locales.Modificar(local);
                var caja = AyudaVentas.Caja();
                int conCabys = AyudaVentas.Item(5), sinCabys = AyudaVentas.Item(5, null);
                var factura = AyudaVentas.FacturaCredito(conCabys, 1, 1000);
                var ln = new NotaClienteLogicaNegocio();

                var mala = Nota(caja, factura, "03", 100, sinCabys, 1);
                // An item without CABYS is rejected before anything is stored, and the message
                // names the item.
                var error = Assert.ThrowsAny<Exception>(() => ln.RegistraNotaCliente(mala, factura, "02"));
                Assert.Contains("sin código CABYS", error.Message);
                Assert.Contains("Articulo " + sinCabys, error.Message);
                Assert.Null(ln.Obtener(new NotaCliente { IdNotaCliente = mala.IdNotaCliente }));

                var nota = Nota(caja, factura, "03", 100, conCabys, 1);
                ln.RegistraNotaCliente(nota, factura, "02");
                var leida = ln.ConsultarConDetalle(new NotaCliente { IdNotaCliente = nota.IdNotaCliente }).Single();
                Assert.Equal("02", leida.EstadoHacienda);
                Assert.Equal("2233445566778", leida.ListaNotaClienteItem.Single().Cabys);
                // The electronic document is tied to the note by IdEmitio and starts in state
                // "05".
                var ce = new ComprobanteElectronicoLogicaNegocio().Consultar(new ComprobanteElectronico { Clave = leida.Clave }).Single();
                Assert.Equal(new[] { "03", nota.IdNotaCliente.ToString(), "05" }, new[] { ce.TipoComprobante, ce.IdEmitio, ce.Estado });
                Assert.Equal(leida.NumeroComprobanteElectronico, ce.NumeroConsecutivo);
                // Twenty digits: a fixed ten-character prefix followed by a ten-digit counter.
                Assert.Matches("^0010000103[0-9]{10}$", ce.NumeroConsecutivo);
                // Fifty digits in all: 3 + 6 for the note's date + 12 + 20 for the consecutive +
                // "1" + 8.
                Assert.Matches("^506" + nota.FechaRegistro.Value.ToString("ddMMyy") + "[0-9]{12}" + ce.NumeroConsecutivo + "1[0-9]{8}$", ce.Clave);
            }
            finally
            {
                local.EmiteFacturaElectronica = emite;
                locales.Modificar(local);
                AyudaVentas.QuitarEmisor(emisor);
            }
        }
    }
}
