/*
 * Holds a payment method entry for the purchase summary; its type ("01" or "99") and its total are
 * each written only when their Specified flag is true.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class FacturaElectronicaCompraResumenFacturaMedioPago
    {
        public FacturaElectronicaCompraResumenFacturaMedioPagoTipoMedioPago TipoMedioPago { get; set; }
        [XmlIgnore] public bool TipoMedioPagoSpecified { get; set; }
        public decimal TotalMedioPago { get; set; }
        [XmlIgnore] public bool TotalMedioPagoSpecified { get; set; }
    }

    public enum FacturaElectronicaCompraResumenFacturaMedioPagoTipoMedioPago
    {
        [XmlEnum("01")] Item01, [XmlEnum("99")] Item99
    }
}
