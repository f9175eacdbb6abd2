/*
 * Gives the receiver's reply message for schema 4.2, serialized under its own root namespace.
 * MontoTotalImpuesto is written only when its Specified flag is true, while the other fields have
 * no such flag.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_2
{
    [XmlRoot(Namespace = "https://tribunet.hacienda.go.cr/docs/esquemas/2017/v4.2/mensajeReceptor", IsNullable = false)]
    public class MensajeReceptor
    {
        public string Clave { get; set; }
        public string NumeroCedulaEmisor { get; set; }
        public DateTime FechaEmisionDoc { get; set; }
        public MensajeReceptorMensaje Mensaje { get; set; }
        public string DetalleMensaje { get; set; }
        public string MontoTotalImpuesto { get; set; }
        [XmlIgnore]
        public bool MontoTotalImpuestoSpecified { get; set; }
        public string TotalFactura { get; set; }
        public string NumeroCedulaReceptor { get; set; }
        public string NumeroConsecutivoReceptor { get; set; }
    }

    /// <summary>
    /// Codes are single digits "1" to "3", unlike the two-digit codes in the other enums.
    /// </summary>
    public enum MensajeReceptorMensaje
    {
        [XmlEnum("1")] Item1,
        [XmlEnum("2")] Item2,
        [XmlEnum("3")] Item3
    }
}
