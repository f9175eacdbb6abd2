/*
 * Holds one detail line for XML serialization. Both arrays carry [XmlElement], so each code and
 * each tax is written as a repeated element with no wrapping parent.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class FacturaElectronicaLineaDetalle
    {
        public string NumeroLinea { get; set; }
        [XmlElement] public CodigoTypeFE[] CodigoComercial { get; set; }
        public decimal Cantidad { get; set; }
        public string Detalle { get; set; }
        public decimal SubTotal { get; set; }
        [XmlElement] public ImpuestoTypeFE[] Impuesto { get; set; }
        public decimal MontoTotalLinea { get; set; }
    }
}
