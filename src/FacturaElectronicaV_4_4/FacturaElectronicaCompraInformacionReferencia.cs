/*
 * Holds a reference to another document from a purchase invoice: type "14" or "15", number, date,
 * an optional code and a reason.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class FacturaElectronicaCompraInformacionReferencia
    {
        public TipoDocReferenciaTypeFEC TipoDocIR { get; set; }
        public string Numero { get; set; }
        public DateTime FechaEmisionIR { get; set; }
        public CodigoReferenciaTypeFEC Codigo { get; set; }
        /// <summary>
        /// Codigo, whose only value is "04", is written only when CodigoSpecified is true.
        /// </summary>
        [XmlIgnore] public bool CodigoSpecified { get; set; }
        public string Razon { get; set; }
    }

    public enum TipoDocReferenciaTypeFEC
    {
        [XmlEnum("14")] Item14, [XmlEnum("15")] Item15
    }

    public enum CodigoReferenciaTypeFEC
    {
        [XmlEnum("04")] Item04
    }
}
