/*
 * Holds a debit note code entry whose type serializes as "01" to "04" or "99"; the enum default is
 * "01".
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class CodigoTypeND
    {
        public CodigoTypeTipoND Tipo { get; set; }
        public string Codigo { get; set; }
    }

    public enum CodigoTypeTipoND
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("99")] Item99
    }
}
