/*
 * Holds a commercial code whose type enum serializes only as code "01".
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class CodigoType
    {
        public CodigoTypeTipo Tipo { get; set; }
        public string Codigo { get; set; }
    }

    public enum CodigoTypeTipo
    {
        [XmlEnum("01")] Item01
    }
}
