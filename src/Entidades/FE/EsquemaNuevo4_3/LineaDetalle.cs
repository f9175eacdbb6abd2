/*
 * Holds one invoice detail line: numbering, a commercial code, double quantity and amounts, detail
 * text and a list of taxes.
 */
using System.Collections.Generic;

namespace Entidades.FE.EsquemaNuevo4_3
{
    public class LineaDetalle
    {
        public int NumeroLinea { get; set; }
        public CodigoComercial CodigoComercial { get; set; }
        public double Cantidad { get; set; }
        public string Detalle { get; set; }
        public double SubTotal { get; set; }
        public List<Impuesto> Impuesto { get; set; }
        public double MontoTotalLinea { get; set; }
    }
}
