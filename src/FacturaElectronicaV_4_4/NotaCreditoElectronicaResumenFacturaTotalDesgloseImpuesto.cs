/*
 * Holds one credit-note tax summary line. CodigoTarifaIVA is written only when its flag is true;
 * the other two members are always written.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto
    {
        public CodigoImpuestoTypeNC Codigo { get; set; }
        public CodigoTarifaIVATypeNC CodigoTarifaIVA { get; set; }
        [XmlIgnore] public bool CodigoTarifaIVASpecified { get; set; }
        public decimal TotalMontoImpuesto { get; set; }
    }
}
