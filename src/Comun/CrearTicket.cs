/*
 * Builds a receipt as a byte buffer. The public methods format text into lines sized to ancho,
 * which is 40 by default. Each line is encoded, followed by a line feed, and mixed with printer
 * command bytes. Partir does all the word wrapping, and the item and total rows take their column
 * widths from ancho. ImprimirTicket hands the whole buffer to the print queue and then resets it,
 * so one instance can print several tickets.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Comun
{
    /// <summary>
    /// Ticket de texto para impresora de recibos de 80 mm (ESC/POS), enviado a la cola de impresión
    /// </summary>
    public class CrearTicket
    {
        /// <summary>
        /// Shared by all instances; every text line is encoded with code page 860 before it is
        /// buffered.
        /// </summary>
        private static readonly Encoding codificacion = Encoding.GetEncoding(860);
        /// <summary>
        /// Holds the bytes accumulated since construction or the last ImprimirTicket; every public
        /// method only appends to it.
        /// </summary>
        private readonly List<byte> datos = new List<byte>();
        private readonly int ancho;

        public CrearTicket() : this(40)
        {
        }

        /// <summary>
        /// Protected so subclasses can choose another width; CrearTicket58 passes 32.
        /// </summary>
        protected CrearTicket(int ancho)
        {
            this.ancho = ancho;
            Iniciar();
        }

        public void TextoIzquierda(string texto)
        {
            foreach (string linea in Partir(texto, ancho))
            {
                Linea(linea);
            }
        }

        public void TextoCentro(string texto)
        {
            foreach (string linea in Partir(texto, ancho))
            {
                // Integer division rounds the left margin down: a 5-character line at width 40
                // gets 17 spaces.
                Linea(linea.Length == 0 ? "" : new string(' ', (ancho - linea.Length) / 2) + linea);
            }
        }

        public void lineasPunto()
        {
            Linea(new string('.', ancho));
        }

        public void lineasAsteriscos()
        {
            Linea(new string('*', ancho));
        }

        public void EncabezadoVenta()
        {
            Columnas("Articulo", "Cant", "Precio", "Total");
        }

        public void AgregaArticulo(string articulo, decimal cantidad, decimal precio, decimal importe)
        {
            List<string> nombre = Partir(articulo, ancho);
            // Partir always returns at least one line, so this index is valid even for a null or
            // empty name.
            string ultima = nombre[nombre.Count - 1];
            for (int i = 0; i < nombre.Count - 1; i++)
            {
                Linea(nombre[i]);
            }
            // A last piece that does not fit the name column goes on a line of its own, and the
            // numeric row then gets a blank name. For example, a 21-character name at width 40
            // exceeds 15.
            if (ultima.Length > AnchoNombre)
            {
                Linea(ultima);
                ultima = "";
            }
            // Quantity shows up to two decimals with no trailing zeros (2.5 -> "2.5", 3 -> "3").
            // Prices are rounded to whole units with comma thousands separators.
            Columnas(ultima, cantidad.ToString("0.##", CultureInfo.InvariantCulture), Monto(precio, false), Monto(importe, false));
        }

        /// <summary>
        /// Texto a la izquierda y monto a la derecha; conDecimales imprime el monto con dos decimales
        /// </summary>
        public void AgregarTotales(string texto, decimal total, bool conDecimales)
        {
            string monto = Monto(total, conDecimales);
            texto = texto ?? "";
            // The +1 keeps at least one space between label and amount. When they do not fit
            // together, the label is wrapped onto its own lines and the amount gets a line alone.
            if (texto.Length + monto.Length + 1 > ancho)
            {
                TextoIzquierda(texto);
                texto = "";
            }
            // Right-aligns the amount: "TOTAL" with "12,345.50" at width 40 pads the amount to 35
            // characters.
            Linea(texto + monto.PadLeft(ancho - texto.Length));
        }

        public void AgrandarLetra()
        {
            Comando(0x1B, 0x21, 0x10);
        }

        public void CortaTicket()
        {
            Comando(0x1D, 0x56, 0x41, 0x03);
        }

        public void AbreCajon()
        {
            Comando(0x1B, 0x70, 0x00, 0x19, 0xFA);
        }

        public void ImprimirTicket(string impresora)
        {
            // After sending, clearing and re-running Iniciar leave the buffer as a new instance
            // has it; if Enviar throws, the buffer keeps its content.
            Spooler.ColaImpresion.Enviar(impresora, datos.ToArray());
            datos.Clear();
            Iniciar();
        }

        /// <summary>
        /// Width of the price and total columns: for ancho 40, (40 - 5) * 3 / 10 = 10; for 32 it is
        /// 8.
        /// </summary>
        private int AnchoNumero => (ancho - 5) * 3 / 10;

        /// <summary>
        /// The name column gets what is left after the 5-wide quantity column and the two number
        /// columns, so the row is exactly ancho wide: 40 - 5 - 20 = 15, or 32 - 5 - 16 = 11.
        /// </summary>
        private int AnchoNombre => ancho - 5 - 2 * AnchoNumero;

        private void Columnas(string nombre, string cantidad, string precio, string total)
        {
            // PadRight and PadLeft only add spaces, so a value longer than its column widens the
            // line instead of being cut.
            Linea(nombre.PadRight(AnchoNombre) + cantidad.PadLeft(5) + precio.PadLeft(AnchoNumero) + total.PadLeft(AnchoNumero));
        }

        private static string Monto(decimal monto, bool conDecimales)
        {
            return monto.ToString(conDecimales ? "#,##0.00" : "#,##0", CultureInfo.InvariantCulture);
        }

        private static List<string> Partir(string texto, int ancho)
        {
            List<string> lineas = new List<string>();
            // Carriage returns are dropped and line feeds become spaces, so the wrapping below
            // sees a single line.
            texto = (texto ?? "").Replace("\r", "").Replace("\n", " ");
            while (texto.Length > ancho)
            {
                // Searches backward from index ancho, so a space right at the limit counts: at
                // width 10, "Hola mundo feliz" is cut at 10 into "Hola mundo" and "feliz".
                int corte = texto.LastIndexOf(' ', ancho);
                // No space at all, or only one at the start, means a word longer than the line, so
                // it is cut hard at ancho.
                if (corte <= 0)
                {
                    corte = ancho;
                }
                lineas.Add(texto.Substring(0, corte).TrimEnd());
                // TrimStart drops the space the cut fell on, so the next line does not begin with
                // it.
                texto = texto.Substring(corte).TrimStart();
            }
            lineas.Add(texto);
            return lineas;
        }

        private void Iniciar()
        {
            // Runs at construction and after each print, so every buffer sent starts with these
            // command bytes.
            Comando(0x1B, 0x40, 0x1B, 0x74, 0x03);
        }

        private void Linea(string texto)
        {
            datos.AddRange(codificacion.GetBytes(texto));
            // Each text line ends with a line feed byte.
            Comando(0x0A);
        }

        private void Comando(params byte[] bytes)
        {
            datos.AddRange(bytes);
        }
    }
}
