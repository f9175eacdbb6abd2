/*
 * Describes a receiver's message about a received document as an XML root element in the namespace
 * given by XmlRoot. FechaEmisionDoc is written as an xs:dateTime, and the enums as their XmlEnum
 * texts. MontoTotalImpuesto appears only when its flag is set, and null strings are left out.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    [XmlRoot(Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.4/mensajeReceptor", IsNullable = false)]
    public class MensajeReceptor
    {
        public string Clave { get; set; }
        public string NumeroCedulaEmisor { get; set; }
        public DateTime FechaEmisionDoc { get; set; }
        public MensajeReceptorMensaje Mensaje { get; set; }
        public string DetalleMensaje { get; set; }
        public decimal MontoTotalImpuesto { get; set; }
        /// <summary>
        /// Must be set to true together with MontoTotalImpuesto, or the amount is omitted. When
        /// reading, the serializer sets it when the element is present.
        /// </summary>
        [XmlIgnore] public bool MontoTotalImpuestoSpecified { get; set; }
        public string CodigoActividad { get; set; }
        public MensajeReceptorCondicionImpuesto CondicionImpuesto { get; set; }
        public decimal TotalFactura { get; set; }
        public string NumeroCedulaReceptor { get; set; }
        public string NumeroConsecutivoReceptor { get; set; }
    }

    public enum MensajeReceptorMensaje
    {
        /// <summary>
        /// Serialized as the single-digit texts "1" to "3", unlike the two-digit codes used
        /// elsewhere in this namespace.
        /// </summary>
        [XmlEnum("1")] Item1, [XmlEnum("2")] Item2, [XmlEnum("3")] Item3
    }

    public enum MensajeReceptorCondicionImpuesto
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05
    }
}
