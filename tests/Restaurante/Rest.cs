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
    // Ayudas de las pruebas de restaurante: ids y nombres nuevos, ítems, mesas, pedidos, Parametros y archivos de impresora restaurados, cola de impresión.
    static class Rest
    {
        public const string Cocina = @"C:\MIRILIX_System\ImpresoraCocina.txt", Facturar = @"C:\MIRILIX_System\ImpresoraFacturar.txt";

        public static int Id(string tabla, string campo)
        {
            return new UtilidadesLogicaNegocios().ObtenerValorMaximo(tabla, campo, "1 = 1");
        }

        public static string Unico(string prefijo)
        {
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        public static Item Item(string nombre, string categoria = null)
        {
            var item = new Item { Nombre = nombre, CategoriaMenu = categoria, Estado = true };
            new ItemLogicaNegocio().RegistrarItem(item, "01", false, 0);
            return item;
        }

        public static Mesa Mesa(string tipo = "01")
        {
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

        // Línea con montos fijos: cantidad x precio sin impuesto, impuesto en %.
        public static ProformaItem Linea(Item item, decimal cantidad, decimal precio, decimal impuesto = 0, bool servicio = false)
        {
            decimal sub = cantidad * precio, imp = sub * impuesto / 100;
            return new ProformaItem { IdItem = item.IdItem, NumeroLinea = 0, Cantidad = cantidad, PrecioSinImpuesto = precio, PrecioConImpuesto = precio + precio * impuesto / 100,
                ImpuestoPorcentaje = impuesto, DescuentoMonto = 0, SubTotal = sub, TotalImpuestos = imp, Total = sub + imp, CobrarServicio = servicio, Estado = "01" };
        }

        public static Proforma Pedido(int? idMesa, string aNombre, params ProformaItem[] lineas)
        {
            for (int i = 0; i < lineas.Length; i++) lineas[i].NumeroLinea = i + 1;
            var proforma = new Proforma { IdMesa = idMesa, ANombre = aNombre, Estado = "01", FechaRegsitro = DateTime.Now, Observaciones = "Obs", ListadoProformaItem = lineas.ToList() };
            return new ProformaLogicaNegocio().RegistrarProforma(proforma, "01");
        }

        public static void ConParametro(int id, string valor, Action accion)
        {
            var logica = new ParametroLogicaNegocio();
            var antes = logica.Obtener(new Parametro { IdParametro = id });
            logica.Modificar(new Parametro { IdParametro = id, Valor = valor });
            try { accion(); }
            finally { logica.Modificar(antes); }
        }

        // Pone los archivos de impresora (null = sin archivo), corre la acción y deja los archivos como estaban.
        public static void ConImpresoras(string cocina, string facturar, Action accion)
        {
            string[] rutas = { Cocina, Facturar }, valores = { cocina, facturar };
            var antes = rutas.Select(r => File.Exists(r) ? File.ReadAllText(r) : null).ToArray();
            try
            {
                for (int i = 0; i < 2; i++) Poner(rutas[i], valores[i]);
                accion();
            }
            finally
            {
                for (int i = 0; i < 2; i++) Poner(rutas[i], antes[i]);
            }
        }

        static void Poner(string ruta, string texto)
        {
            if (texto == null) File.Delete(ruta);
            else File.WriteAllText(ruta, texto);
        }

        // Vacía la cola de la impresora, corre la acción y devuelve lo que se imprimió en ella.
        public static string Impreso(string impresora, Action accion)
        {
            string ruta = Path.Combine("ColaImpresion", impresora);
            File.Delete(ruta);
            accion();
            return File.Exists(ruta) ? Encoding.GetEncoding(860).GetString(File.ReadAllBytes(ruta)) : "";
        }
    }
}
