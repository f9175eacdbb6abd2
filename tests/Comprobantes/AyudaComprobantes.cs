using System;
using System.IO;
using System.Linq;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;

namespace PuntoVenta.Tests
{
    // Emisor 1 con el certificado de prueba (certificado.p12, PIN 1234) y el usuario ATV del sustituto, y los documentos que se le emiten
    sealed class AyudaComprobantes : IDisposable
    {
        /// <summary>
        /// Shared source of the random digits used for claves and identifications.
        /// </summary>
        static readonly Random azar = new Random();
        /// <summary>
        /// Captured at construction so Dispose can put it back; null means there was no emitter 1.
        /// </summary>
        readonly EmisorFacturaElectronica previo = new EmisorFacturaElectronicaAccesoDatos().Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });

        /// <summary>
        /// n random decimal digits kept as a string, so leading zeros survive; Digitos(3) may give
        /// "042".
        /// </summary>
        public static string Digitos(int n) => string.Concat(Enumerable.Range(0, n).Select(i => azar.Next(10)));

        /// <summary>
        /// Throws if id is null.
        /// </summary>
        public static ComprobanteElectronico Leer(int? id) => new ComprobanteElectronicoLogicaNegocio().ConsultarPorId(id.Value);

        // Pone el emisor de las pruebas; al desecharlo deja el que había
        public static AyudaComprobantes Emisor(string contrasena = "clave-atv")
        {
            // Created first so previo is read before emitter 1 is overwritten.
            var ce = new AyudaComprobantes();
            var emisor = new EmisorFacturaElectronica
            {
                IdEmisorFacturaElectronica = 1, TipoIdentificacion = "02", Identificacion = "3101123456", NombreComercial = "Soda La Esquina", IdProvincia = 1, IdCanton = 1,
                IdDistrito = 1, Telefono = 22223333, CorreoElectronico = "emisor@localhost", CodigoActividad = "552005", UsuarioATV = "usuario-atv", Contrasenna = contrasena,
                Pin = "1234", LlaveCriptograficaATV = File.ReadAllBytes(AyudaServicios.Ruta("../../../Comprobantes/certificado.p12"))
            };
            // Inserts when emitter 1 did not exist and overwrites it when it did.
            if (ce.previo == null) new EmisorFacturaElectronicaAccesoDatos().Insertar(emisor); else new EmisorFacturaElectronicaAccesoDatos().Modificar(emisor);
            return ce;
        }

        public void Dispose()
        {
            var datos = new EmisorFacturaElectronicaAccesoDatos();
            // Deletes emitter 1 if there was none before; otherwise writes the earlier one back.
            if (previo == null) datos.Eliminar(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 }); else datos.Modificar(previo);
        }

        public static int Item(string nombre = null, bool servicioDeSalud = false)
        {
            // The default name and the barcode "B" + id are unique per id.
            int id = Ayuda.Id("Item", "IdItem");
            new ItemAccesoDatos().Insertar(new Item { IdItem = id, Nombre = nombre ?? "Articulo " + id, Cabys = "2233445566778", CodigoBarras = "B" + id, Estado = true, EsServicioDeSalud = servicioDeSalud });
            return id;
        }

        // Venta de contado de 2 x 1000 + 13 % guardada como la guarda la caja
        public static Factura Venta(string tipo, int idItem) =>
            Venta(tipo, "01", new FacturaItem { IdItem = idItem, Cantidad = 2, PrecioSinImpuesto = 1000, PrecioConImpuesto = 1130, ImpuestoPorcentaje = 13, Total = 2260 });

        /// <summary>
        /// Total is the sum of the line totals, paid in full with a single payment method and no
        /// change.
        /// </summary>
        public static Factura Venta(string tipo, string medioPago, params FacturaItem[] lineas)
        {
            var factura = new Factura { ModoPago = "01", Estado = "01", Vuelto = 0, Total = lineas.Sum(x => x.Total), TipoComprobanteElectronico = tipo };
            factura.ListadoFacturaItem.AddRange(lineas);
            factura.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = medioPago, Monto = factura.Total });
            // Blocks until the sale is stored, so the returned invoice already carries its id.
            UtilidadesLogicaNegocios.RegistrarFactura(factura, "01").Wait();
            return factura;
        }

        // Comprobante con su consecutivo (terminal 1) y su clave, como lo registra quien lo emite
        public static ComprobanteElectronico Nuevo(string tipo, object idEmitio, DateTime fecha, string estado, string xml = null)
        {
            var u = new UtilidadesLogicaNegocios();
            // Consecutive on terminal 1 for that date; the type is parsed, so "08" becomes 8.
            string numero = u.ConsecutivoCE(int.Parse(tipo), 1, fecha);
            var ce = new ComprobanteElectronico
            {
                IdComprobanteElectronico = Ayuda.Id("ComprobanteElectronico", "IdComprobanteElectronico"), TipoComprobante = tipo, IdEmitio = idEmitio.ToString(), Fecha = fecha,
                Estado = estado, NumeroConsecutivo = numero, Clave = u.ClaveCE(numero, fecha, "3101123456"), XML = xml
            };
            new ComprobanteElectronicoLogicaNegocio().Insertar(ce);
            return ce;
        }

        // Nota de crédito (03) o débito (02) de una línea; electrónica: con el Local 1 emitiendo, deja su comprobante pendiente ("05")
        public static NotaCliente Nota(string tipo, Factura factura, bool electronica)
        {
            // One unit at 1000 plus 13 % gives 1130, matching the line total.
            var nota = new NotaCliente { IdFactura = factura.IdFactura, FechaRegistro = DateTime.Now, TipoComprobanteElectronico = tipo, ModoPago = "01", Total = 1130, Caja = new Caja { IdTerminal = 1 } };
            nota.ListaNotaClienteItem.Add(new NotaClienteItem
            {
                IdFactura = factura.IdFactura, NumeroLinea = 1, IdItem = factura.ListadoFacturaItem[0].IdItem, Cantidad = 1, PrecioSinImpuesto = 1000, ImpuestoPorcentaje = 13, Total = 1130
            });
            var locales = new LocalLogicaNegocio();
            var local = locales.Obtener(new Local { IdLocal = 1 });
            // Local 1's flag is switched only for this registration and restored in finally, even
            // if registration throws; the original nullable value is restored as it was.
            bool? emite = local.EmiteFacturaElectronica;
            local.EmiteFacturaElectronica = electronica;
            locales.Modificar(local);
            try
            {
                new NotaClienteLogicaNegocio().RegistraNotaCliente(nota, factura, "02");
            }
            finally
            {
                local.EmiteFacturaElectronica = emite;
                locales.Modificar(local);
            }
            return nota;
        }

        // Factura del proveedor aceptada ("1"), aceptada en parte ("2") o rechazada ("3")
        public static ConfirmacionComprobanteElectronico Confirmacion(string accion, string proveedor, bool deOtroReceptor = false)
        {
            var c = new ConfirmacionComprobanteElectronico
            {
                Clave = "506" + Digitos(47), TipoComprobante = "01", EsDeOtroReceptor = deOtroReceptor, IdentificacionProveedor = proveedor, ReceptorTipoIdentificacion = "02",
                ReceptorIdentificacion = "3101123456", TipoAccion = accion, TotalImpuesto = 130, TotalComprobante = 1130
            };
            c.ListaConfirmacionComprobanteElectronicoDetalle.Add(new ConfirmacionComprobanteElectronicoDetalle { NumeroLinea = 1, Comentario = "Harina" });
            new ComprobanteElectronicoLogicaNegocio().RegistraConfirmacionComprobante(accion, 1, c);
            return c;
        }

        // Compra a un proveedor de régimen simplificado con su factura electrónica de compra (08) pendiente
        public static ComprobanteElectronico Compra(string proveedor)
        {
            // The larger of the two next ids, so neither Compra nor CompraItem already has rows
            // under it.
            int idProveedor = Ayuda.Id("Proveedor", "IdProveedor"), idCompra = Math.Max(Ayuda.Id("Compra", "IdCompra"), Ayuda.Id("CompraItem", "IdCompra"));
            new ProveedorAccesoDatos().Insertar(new Proveedor
            {
                IdProveedor = idProveedor, Nombre = "Finca", TipoIdentificacion = "01", Identificacion = proveedor, CorreoElectronico = "finca@localhost", IdProvincia = 2, IdCanton = 1, IdDistrito = 1
            });
            // The 08 comprobante is created first so the purchase can copy its date and clave.
            var ce = Nuevo("08", idCompra, DateTime.Now, "05");
            new CompraAccesoDatos().Insertar(new Compra
            {
                IdCompra = idCompra, IdProveedor = idProveedor, FechaRegistro = ce.Fecha, ModoPago = "01", Clave = ce.Clave, CodigoActividad = "561001", TotalGravada = 1000, Impuestos = 130, TotalImpuesto13 = 130, Total = 1130
            });
            // 1000 at 13 % gives the header's 130 of tax and 1130 total.
            new CompraItemAccesoDatos().Insertar(new CompraItem { IdCompra = idCompra, NumeroLinea = 1, IdItem = Item(), Cabys = "0112233445566", Cantidad = 1, CostoSinImpuesto = 1000, ImpuestoPorcentaje = 13 });
            return ce;
        }
    }
}
