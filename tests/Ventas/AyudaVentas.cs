using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using AccesoDatos;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;

namespace PuntoVenta.Tests
{
    // Filas propias con ids nuevos y la cola de impresión
    static class AyudaVentas
    {
        /// <summary>
        /// An active item with a fresh id and existencias units in bodega 1; passing null for cabys
        /// builds an item without CABYS.
        /// </summary>
        public static int Item(decimal existencias, string cabys = "2233445566778")
        {
            int id = Ayuda.Id("Item", "IdItem");
            new ItemLogicaNegocio().Insertar(new Item { IdItem = id, Nombre = "Articulo " + id, Cabys = cabys, Estado = true });
            new BodegaInventarioLogicaNegocio().RegistrarBodegaInventario(new BodegaInventario { IdBodega = 1, IdItem = id }, existencias, true);
            return id;
        }

        public static string Usuario()
        {
            // Twelve hex characters of a Guid give a fresh login per call, so tests never share a
            // user.
            string login = "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
            new UsuarioAccesoDatos().Insertar(new Usuario { Login = login, Nombre = "Cajero " + login });
            return login;
        }

        /// <summary>
        /// "01" is the state ObtenerCajaAbierta treats as open and "02" one it skips; pass login to
        /// give one user several cajas.
        /// </summary>
        public static Caja Caja(string estado = "01", string login = null)
        {
            login = login ?? Usuario();
            var caja = new Caja { IdCaja = Ayuda.Id("Caja", "IdCaja"), IdTerminal = 1, Login = login, Estado = estado, Usuario = new Usuario { Login = login } };
            new CajaAccesoDatos().Insertar(caja);
            return caja;
        }

        // Factura a crédito de una línea con su cuenta por cobrar (no toca inventario)
        public static Factura FacturaCredito(int? idItem, decimal cantidad, decimal total)
        {
            // ModoPago "02" is credit; the account starts with Saldo equal to Total.
            var factura = new Factura { IdFactura = Ayuda.Id("Factura", "IdFactura"), Numero = Ayuda.Id("Factura", "Numero"), ModoPago = "02", Estado = "01", Total = total, FechaRegistro = DateTime.Now };
            new FacturaAccesoDatos().Insertar(factura);
            new FacturaItemAccesoDatos().Insertar(new FacturaItem { IdFactura = factura.IdFactura, NumeroLinea = 1, IdItem = idItem, Cantidad = cantidad, Total = total });
            new CuentaPorCobrarAccesoDatos().Insertar(new CuentaPorCobrar { IdCuentaPorCobrar = Ayuda.Id("CuentaPorCobrar", "IdCuentaPorCobrar"), IdFactura = factura.IdFactura, Saldo = total, Estado = "01" });
            return factura;
        }

        public static CuentaPorCobrar Cuenta(Factura factura) =>
            new CuentaPorCobrarLogicaNegocio().ConsultarConDetalle(new CuentaPorCobrar { IdFactura = factura.IdFactura }).Single();

        // El emisor 1 de tiquetes y claves; true si lo creó esta llamada
        public static bool Emisor() => Sql.Ejecutar("insert into emisorfacturaelectronica (idemisorfacturaelectronica, tipoidentificacion, identificacion,"
            + " nombrecomercial, telefono, correoelectronico) values (1, '02', '3101123456', 'Emisor', 22223333, 'emisor@localhost') on conflict do nothing") == 1;

        public static void QuitarEmisor(bool creado)
        {
            // Deletes only a row the matching Emisor call created, leaving a pre-existing emisor
            // untouched.
            if (creado) Sql.Ejecutar("delete from emisorfacturaelectronica where idemisorfacturaelectronica = 1");
        }

        /// <summary>
        /// The default is relative, so it resolves against the process working directory.
        /// </summary>
        static string Carpeta => ConfigurationManager.AppSettings["CarpetaColaImpresion"] ?? "ColaImpresion";

        public static void LimpiarCola()
        {
            if (Directory.Exists(Carpeta)) foreach (string archivo in Directory.GetFiles(Carpeta)) File.Delete(archivo);
        }

        /// <summary>
        /// All queued files joined into one string; an empty string when the folder does not exist.
        /// </summary>
        public static string Cola() => !Directory.Exists(Carpeta) ? "" :
            string.Concat(Directory.GetFiles(Carpeta).Select(x => Encoding.GetEncoding(860).GetString(File.ReadAllBytes(x))));

        public const string Cajon = "\u001Bp\0\u0019";
    }
}
