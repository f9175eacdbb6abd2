using System;
using System.IO;
using System.Linq;
using System.Text;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades.Restaurante;
using LogicaNegocios;
using LogicaNegocios.Restaurante;

namespace PuntoVenta.Tests
{
    // Ayudas de las pruebas de restaurante: ids, ítems, mesas, pedidos, Parametros y archivos de impresora restaurados, cola de impresión.
    static class AyudaRestaurante
    {
        /// <summary>
        /// Fixed paths that the printer-name lookups read. Tests must change them only through
        /// ConImpresoras, which puts the old contents back afterwards.
        /// </summary>
        public const string Cocina = @"C:\MIRILIX_System\ImpresoraCocina.txt", Facturar = @"C:\MIRILIX_System\ImpresoraFacturar.txt";

        public static Item Item(string nombre, string categoria = null)
        {
            var item = new Item { Nombre = nombre, CategoriaMenu = categoria, Estado = true };
            new ItemLogicaNegocio().RegistrarItem(item, "01", false, 0);
            return item;
        }

        public static Mesa Mesa(string tipo = "01")
        {
            // Random.Next excludes its upper bound, so table numbers fall in 100–998. They are not
            // guaranteed to be unique across runs.
            var mesa = new Mesa { Numero = new Random().Next(100, 999), TipoMesa = tipo };
            new MesaLogicaNegocios().RegistrarMesa(mesa, "01");
            return mesa;
        }

        public static string Categoria(bool? imprime)
        {
            var categoria = new CategoriasMenu { ImprimirEnPedido = imprime };
            new CategoriasMenuLogicaNegocios().Registrar(categoria, "01");
            return categoria.CategoriaMenu;
        }

        public static ProformaItem Linea(Item item, decimal cantidad, decimal precio, decimal impuesto = 0, bool servicio = false)
        {
            // Example: 2 × 1000 at 13% gives sub 2000, imp 260, Total 2260 and PrecioConImpuesto
            // 1130. DescuentoMonto stays 0 and is not taken out of Total.
            decimal sub = cantidad * precio, imp = sub * impuesto / 100;
            return new ProformaItem { IdItem = item.IdItem, Cantidad = cantidad, PrecioSinImpuesto = precio, PrecioConImpuesto = precio + precio * impuesto / 100,
                ImpuestoPorcentaje = impuesto, DescuentoMonto = 0, SubTotal = sub, TotalImpuestos = imp, Total = sub + imp, CobrarServicio = servicio, Estado = "01" };
        }

        public static Proforma Pedido(int? idMesa, string aNombre, params ProformaItem[] lineas)
        {
            // Line numbers are 1-based and follow argument order. Later asserts expect line ids 1,
            // 2, 3 in that same order.
            for (int i = 0; i < lineas.Length; i++) lineas[i].NumeroLinea = i + 1;
            var proforma = new Proforma { IdMesa = idMesa, ANombre = aNombre, Estado = "01", FechaRegsitro = DateTime.Now, Observaciones = "Obs", ListadoProformaItem = lineas.ToList() };
            return new ProformaLogicaNegocio().RegistrarProforma(proforma, "01");
        }


        // Pone los archivos de impresora (null = sin archivo), corre la acción y los deja como estaban.
        public static void ConImpresoras(string cocina, string facturar, Action accion)
        {
            // The old contents are read before anything is written. Null marks a file that did not
            // exist, so the restore step deletes it again.
            string[] rutas = { Cocina, Facturar }, antes = rutas.Select(r => File.Exists(r) ? File.ReadAllText(r) : null).ToArray();
            Action<string[]> poner = textos => { for (int i = 0; i < 2; i++) if (textos[i] == null) File.Delete(rutas[i]); else File.WriteAllText(rutas[i], textos[i]); };
            poner(new[] { cocina, facturar });
            try { accion(); }
            finally { poner(antes); }
        }

        // Vacía la cola de la impresora, corre la acción y devuelve lo que se imprimió.
        public static string Impreso(string impresora, Action accion)
        {
            string ruta = Path.Combine("ColaImpresion", impresora);
            // Deleting the queue file first means a missing file after the action shows nothing
            // was printed, which is returned as "".
            File.Delete(ruta);
            accion();
            // The queue is read with code page 860, so accented words such as "Anulación" compare
            // as written.
            return File.Exists(ruta) ? Encoding.GetEncoding(860).GetString(File.ReadAllBytes(ruta)) : "";
        }
    }
}
