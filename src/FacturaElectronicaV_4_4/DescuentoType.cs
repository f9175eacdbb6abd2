/*
 * Holds a discount's amount, code and free-text nature. The code enum writes "01" to "09" or "99".
 * An unset code serializes as "01", the default member.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class DescuentoType
    {
        public decimal MontoDescuento { get; set; }
        public CodigoDescuentoType CodigoDescuento { get; set; }
        public string NaturalezaDescuento { get; set; }
    }

    public enum CodigoDescuentoType
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08,
        [XmlEnum("09")] Item09, [XmlEnum("99")] Item99
    }
}
