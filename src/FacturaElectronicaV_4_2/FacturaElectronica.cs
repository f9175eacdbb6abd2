/*
 * Gives the XML shape of a version 4.2 electronic invoice. XmlSerializer writes the root in the
 * namespace given and each property as a child element in declaration order. Enum members carry
 * XmlEnum, so the XML holds codes such as "01" instead of member names.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_2
{
    [XmlRoot(Namespace = "https://tribunet.hacienda.go.cr/docs/esquemas/2017/v4.2/facturaElectronica", IsNullable = false)]
    public class FacturaElectronica
    {
        public string Clave { get; set; }
        public string NumeroConsecutivo { get; set; }
        public DateTime FechaEmision { get; set; }
        public EmisorType Emisor { get; set; }
        public ReceptorType Receptor { get; set; }
        public FacturaElectronicaCondicionVenta CondicionVenta { get; set; }
        public string PlazoCredito { get; set; }
        /// <summary>
        /// XmlElement writes each payment method as a repeated MedioPago element with no wrapping
        /// element.
        /// </summary>
        [XmlElement("MedioPago")]
        public FacturaElectronicaMedioPago[] MedioPago { get; set; }
        /// <summary>
        /// DetalleServicio becomes a wrapper element holding one LineaDetalle per array item.
        /// </summary>
        [XmlArrayItem("LineaDetalle", IsNullable = false)]
        public FacturaElectronicaLineaDetalle[] DetalleServicio { get; set; }
        public FacturaElectronicaResumenFactura ResumenFactura { get; set; }
        public FacturaElectronicaNormativa Normativa { get; set; }
        public FacturaElectronicaOtros Otros { get; set; }
    }

    public enum FacturaElectronicaCondicionVenta
    {
        [XmlEnum("01")] Item01,
        [XmlEnum("02")] Item02,
        [XmlEnum("03")] Item03,
        [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05,
        [XmlEnum("06")] Item06,
        /// <summary>
        /// Code 99 stands apart from the 01 to 06 run.
        /// </summary>
        [XmlEnum("99")] Item99
    }

    public enum FacturaElectronicaMedioPago
    {
        [XmlEnum("01")] Item01,
        [XmlEnum("02")] Item02,
        [XmlEnum("03")] Item03,
        [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05,
        [XmlEnum("99")] Item99
    }
}
