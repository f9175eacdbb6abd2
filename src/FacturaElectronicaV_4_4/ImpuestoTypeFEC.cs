/*
 * Defines a tax entry and the code enums it uses for XML serialization. Codigo and Monto are
 * always written. CodigoTarifaIVA and Tarifa appear only when their Specified flags are true, and
 * Exoneracion only when it is not null.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class ImpuestoTypeFEC
    {
        public CodigoImpuestoTypeFEC Codigo { get; set; }
        public CodigoTarifaIVATypeFEC CodigoTarifaIVA { get; set; }
        [XmlIgnore] public bool CodigoTarifaIVASpecified { get; set; }
        public decimal Tarifa { get; set; }
        /// <summary>
        /// Setting Tarifa alone is not enough: if TarifaSpecified is left false, the serializer
        /// drops the Tarifa element.
        /// </summary>
        [XmlIgnore] public bool TarifaSpecified { get; set; }
        public decimal Monto { get; set; }
        public ExoneracionTypeFEC Exoneracion { get; set; }
    }

    public enum CodigoImpuestoTypeFEC
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08,
        /// <summary>
        /// The codes jump from "08" to "12" and "99". A text that is not in this list makes
        /// deserialization fail.
        /// </summary>
        [XmlEnum("12")] Item12, [XmlEnum("99")] Item99
    }

    public enum CodigoTarifaIVATypeFEC
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08,
        [XmlEnum("09")] Item09, [XmlEnum("10")] Item10, [XmlEnum("11")] Item11
    }
}
