/*
 * Holds a payment method and its total for a ticket summary. Each value is written only when its
 * Specified flag is true, so both are left out by default.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class TiqueteElectronicoResumenFacturaMedioPago
    {
        public TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago TipoMedioPago { get; set; }
        [XmlIgnore] public bool TipoMedioPagoSpecified { get; set; }
        public decimal TotalMedioPago { get; set; }
        [XmlIgnore] public bool TotalMedioPagoSpecified { get; set; }
    }

    public enum TiqueteElectronicoResumenFacturaMedioPagoTipoMedioPago
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        /// <summary>
        /// The codes jump from "04" to "07"; any other text fails to deserialize.
        /// </summary>
        [XmlEnum("07")] Item07
    }
}
