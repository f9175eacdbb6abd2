/*
 * Holds a purchase invoice discount; the code enum has only "06", so a written discount carries
 * that code.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class DescuentoTypeFEC
    {
        public decimal MontoDescuento { get; set; }
        public CodigoDescuentoTypeFEC CodigoDescuento { get; set; }
        public string NaturalezaDescuento { get; set; }
    }

    public enum CodigoDescuentoTypeFEC
    {
        [XmlEnum("06")] Item06
    }
}
