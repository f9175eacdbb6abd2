/*
 * Holds one tax line of a purchase invoice's summary breakdown for XML serialization. The IVA
 * tariff code is written only when CodigoTarifaIVASpecified is true.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto
    {
        public CodigoImpuestoTypeFEC Codigo { get; set; }
        public CodigoTarifaIVATypeFEC CodigoTarifaIVA { get; set; }
        /// <summary>
        /// The XmlSerializer reads this flag to decide whether CodigoTarifaIVA is written, and sets
        /// it to true when it reads that element. XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [XmlIgnore] public bool CodigoTarifaIVASpecified { get; set; }
        public decimal TotalMontoImpuesto { get; set; }
    }
}
