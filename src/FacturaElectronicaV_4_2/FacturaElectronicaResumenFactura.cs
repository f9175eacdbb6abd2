/*
 * Holds the invoice summary totals for schema 4.2 as strings. Each optional field has a paired
 * XmlIgnore Specified flag. XmlSerializer writes such a field only when its flag is true, so code
 * filling the summary must set both. TotalVenta, TotalVentaNeta and TotalComprobante have no flag
 * and are written whenever they are not null.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_2
{
    public class FacturaElectronicaResumenFactura
    {
        /// <summary>
        /// Defaults to CRC, the first member, but is written only when CodigoMonedaSpecified is
        /// true.
        /// </summary>
        public FacturaElectronicaResumenFacturaCodigoMoneda CodigoMoneda { get; set; }
        [XmlIgnore] public bool CodigoMonedaSpecified { get; set; }
        public string TipoCambio { get; set; }
        [XmlIgnore] public bool TipoCambioSpecified { get; set; }
        public string TotalServGravados { get; set; }
        [XmlIgnore] public bool TotalServGravadosSpecified { get; set; }
        public string TotalServExentos { get; set; }
        [XmlIgnore] public bool TotalServExentosSpecified { get; set; }
        public string TotalMercanciasGravadas { get; set; }
        [XmlIgnore] public bool TotalMercanciasGravadasSpecified { get; set; }
        public string TotalMercanciasExentas { get; set; }
        [XmlIgnore] public bool TotalMercanciasExentasSpecified { get; set; }
        public string TotalGravado { get; set; }
        [XmlIgnore] public bool TotalGravadoSpecified { get; set; }
        public string TotalExento { get; set; }
        [XmlIgnore] public bool TotalExentoSpecified { get; set; }
        public string TotalVenta { get; set; }
        public string TotalDescuentos { get; set; }
        [XmlIgnore] public bool TotalDescuentosSpecified { get; set; }
        public string TotalVentaNeta { get; set; }
        public string TotalImpuesto { get; set; }
        [XmlIgnore] public bool TotalImpuestoSpecified { get; set; }
        public string TotalComprobante { get; set; }
    }

    /// <summary>
    /// Members carry no XmlEnum, so their names are written as they stand.
    /// </summary>
    public enum FacturaElectronicaResumenFacturaCodigoMoneda
    {
        CRC,
        USD
    }
}
