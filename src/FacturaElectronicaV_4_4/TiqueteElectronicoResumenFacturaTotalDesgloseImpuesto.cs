/*
 * Holds one ticket tax summary line. CodigoTarifaIVA is written only when its flag is true; Codigo
 * and TotalMontoImpuesto are always written.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class TiqueteElectronicoResumenFacturaTotalDesgloseImpuesto
    {
        public CodigoImpuestoType Codigo { get; set; }
        public CodigoTarifaIVAType CodigoTarifaIVA { get; set; }
        [XmlIgnore] public bool CodigoTarifaIVASpecified { get; set; }
        public decimal TotalMontoImpuesto { get; set; }
    }
}
