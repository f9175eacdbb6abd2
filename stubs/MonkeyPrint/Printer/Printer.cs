// Sustituto de la impresora de recibos MonkeyPrint (ESC/POS): arma los bytes en la página de códigos dada
// y PrintDocument los manda a la cola de impresión (Spooler.ColaImpresion).
using System.Collections.Generic;
using System.Text;

namespace MonkeyPrint.Printer
{
    public class Printer
    {
        private readonly string nombreImpresora;
        private readonly Encoding codificacion;
        private readonly List<byte> datos = new List<byte>();

        public Printer(string printerName, string codePage)
        {
            nombreImpresora = printerName;
            codificacion = Encoding.GetEncoding(codePage);
            Comando(0x1B, 0x40);
            int tabla = TablaEscPos(codificacion.CodePage);
            if (tabla >= 0)
            {
                Comando(0x1B, 0x74, (byte)tabla);
            }
        }

        public int ColsNomal { get; } = 48;

        public void AlignLeft() => Comando(0x1B, 0x61, 0);

        public void AlignCenter() => Comando(0x1B, 0x61, 1);

        public void NormalWidth() => Comando(0x1D, 0x21, 0x00);

        public void DoubleWidth2() => Comando(0x1D, 0x21, 0x11);

        public void Append(string value)
        {
            datos.AddRange(codificacion.GetBytes(value ?? ""));
            NewLine();
        }

        public void NewLine() => Comando(0x0A);

        public void FullPaperCut() => Comando(0x1D, 0x56, 0x41, 0x03);

        public void PrintDocument()
        {
            Spooler.ColaImpresion.Enviar(nombreImpresora, datos.ToArray());
            datos.Clear();
        }

        private void Comando(params byte[] bytes) => datos.AddRange(bytes);

        private static int TablaEscPos(int paginaCodigos)
        {
            switch (paginaCodigos)
            {
                case 437: return 0;
                case 850: return 2;
                case 860: return 3;
                case 863: return 4;
                case 865: return 5;
                case 1252: return 16;
                case 858: return 19;
                default: return -1;
            }
        }
    }
}
