/*
 * Describes a tax entry for a 4.2 detail line; its code enum allows only "01".
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_2
{
    public class ImpuestoType
    {
        public ImpuestoTypeCodigo Codigo { get; set; }
        public string Tarifa { get; set; }
        public string Monto { get; set; }
    }

    public enum ImpuestoTypeCodigo
    {
        [XmlEnum("01")] Item01
    }
}
