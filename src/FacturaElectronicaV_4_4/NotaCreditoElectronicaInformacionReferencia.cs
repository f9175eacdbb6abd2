/*
 * Holds a credit note's reference to another document, with two enums that map to the schema's
 * code texts.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class NotaCreditoElectronicaInformacionReferencia
    {
        public TipoDocReferenciaTypeNC TipoDocIR { get; set; }
        public string Numero { get; set; }
        public DateTime FechaEmisionIR { get; set; }
        public CodigoReferenciaTypeNC Codigo { get; set; }
        /// <summary>
        /// Codigo is written only when this flag is true. TipoDocIR has no flag, so it is always
        /// written and defaults to Item01.
        /// </summary>
        [XmlIgnore] public bool CodigoSpecified { get; set; }
        public string Razon { get; set; }
    }

    public enum TipoDocReferenciaTypeNC
    {
        [XmlEnum("01")] Item01, [XmlEnum("04")] Item04
    }

    public enum CodigoReferenciaTypeNC
    {
        /// <summary>
        /// The list has no "03", so member values follow position rather than code: Item04 has the
        /// value 2.
        /// </summary>
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("04")] Item04, [XmlEnum("05")] Item05,
        [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08, [XmlEnum("09")] Item09,
        [XmlEnum("10")] Item10, [XmlEnum("11")] Item11, [XmlEnum("12")] Item12, [XmlEnum("99")] Item99
    }
}
