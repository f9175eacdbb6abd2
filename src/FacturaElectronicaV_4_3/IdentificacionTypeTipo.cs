/*
 * Lists four identification types; XmlEnum writes them as codes "01" through "04".
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_3
{
    public enum IdentificacionTypeTipo
    {
        [XmlEnum("01")] Item01,
        [XmlEnum("02")] Item02,
        [XmlEnum("03")] Item03,
        [XmlEnum("04")] Item04
    }
}
