/*
 * Holds a purchase invoice code entry whose type enum allows only code "01".
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class CodigoTypeFEC
    {
        public CodigoTypeTipoFEC Tipo { get; set; }
        public string Codigo { get; set; }
    }

    public enum CodigoTypeTipoFEC
    {
        [XmlEnum("01")] Item01
    }
}
