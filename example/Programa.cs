// Ejemplo de llamador de la biblioteca: una venta de restaurante desde la mesa hasta Hacienda.
// Se corre con `bash test.sh example`, que crea la base desde db/ y arranca el sustituto de Hacienda (ver README).
using System;
using System.IO;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Restaurante;
using LogicaNegocios;
using LogicaNegocios.Restaurante;

class Programa
{
    static void Main()
    {
        var utilidades = new UtilidadesLogicaNegocios();

        // Lo que la venta necesita: el Local (de la semilla), el emisor con su certificado, un artículo y una mesa
        Local local = new LocalLogicaNegocio().Obtener(new Local { IdLocal = 1 });
        new EmisorFacturaElectronicaLogicaNegocio().Insertar(new EmisorFacturaElectronica
        {
            IdEmisorFacturaElectronica = 1, TipoIdentificacion = "02", Identificacion = "3101123456", NombreComercial = local.Nombre,
            IdProvincia = 1, IdCanton = 1, IdDistrito = 1, OtrasSennas = "Centro", Telefono = 22223333, CorreoElectronico = "emisor@localhost",
            CodigoActividad = "552005", UsuarioATV = "usuario-atv", Contrasenna = "clave-atv",
            LlaveCriptograficaATV = File.ReadAllBytes("example/certificado.p12"), Pin = "1234"
        });
        var casado = new Item { Nombre = "Casado", Cabys = "2233445566778", ImpuestoPorcentaje = 13, PrecioSinImpuesto = 3000, PrecioConImpuesto = 3390, Estado = true };
        new ItemLogicaNegocio().RegistrarItem(casado, "01", true, 20);
        var mesa = new Mesa { Numero = 5, TipoMesa = "01" };
        new MesaLogicaNegocios().RegistrarMesa(mesa, "01");

        // El pedido de la mesa y su comanda a la cocina
        var proformas = new ProformaLogicaNegocio();
        var pedido = new Proforma { IdMesa = mesa.IdMesa, ANombre = "Ana", Estado = "01", FechaRegsitro = DateTime.Now };
        pedido.ListadoProformaItem.Add(new ProformaItem
        {
            IdItem = casado.IdItem, NumeroLinea = 1, Cantidad = 2, PrecioSinImpuesto = 3000, PrecioConImpuesto = 3390, ImpuestoPorcentaje = 13,
            DescuentoMonto = 0, SubTotal = 6000, TotalImpuestos = 780, Total = 6780, Estado = "01", PendienteImprimir = true
        });
        pedido = proformas.RegistrarProforma(pedido, "01");
        proformas.ImprimirComanda(proformas.ObtenerPendienteImprimir().Single(x => x.IdProforma == pedido.IdProforma), new Usuario { Nombre = "Mario" });
        Console.WriteLine("Pedido " + pedido.Numero + " de la mesa " + mesa.Numero + ": comanda en " + Path.GetFullPath("ColaImpresion"));

        // La factura de contado y su factura electrónica
        var factura = new Factura { ModoPago = "01", Estado = "01", Vuelto = 0, Total = 6780, TipoComprobanteElectronico = "01", ANombreDe = "Ana" };
        factura.ListadoFacturaItem.Add(new FacturaItem { IdItem = casado.IdItem, Cantidad = 2, PrecioSinImpuesto = 3000, PrecioConImpuesto = 3390, ImpuestoPorcentaje = 13, Total = 6780 });
        factura.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "01", Monto = 6780 });
        UtilidadesLogicaNegocios.RegistrarFactura(factura, "01").Wait();
        string consecutivo = utilidades.ConsecutivoCE(1, 1, factura.FechaRegistro.Value);
        ComprobanteElectronico ce = new ComprobanteElectronicoLogicaNegocio().RegistrarComprobanteElectronico(factura, consecutivo, 1);

        Console.WriteLine("Factura " + factura.Numero + ", consecutivo " + consecutivo);
        Console.WriteLine("Clave: " + ce.Clave);
        Console.WriteLine("Estado en Hacienda: " + (ce.Estado == "02" ? "aceptado" : ce.Estado == "03" ? "rechazado" : "pendiente (" + ce.Estado + ")"));
    }
}
