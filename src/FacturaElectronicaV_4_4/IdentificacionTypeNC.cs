/*
 * Holds an identification's type and number. The type enum is serialized as its XmlEnum text, so
 * Item03 is written as "03".
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class IdentificacionTypeNC
    {
        public IdentificacionTypeTipoNC Tipo { get; set; }
        public string Numero { get; set; }
    }

    public enum IdentificacionTypeTipoNC
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06
    }
}
