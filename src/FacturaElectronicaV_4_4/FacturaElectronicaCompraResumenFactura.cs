/*
 * Holds the summary totals of a 4.4 purchase invoice as decimals. Most totals pair with an
 * XmlIgnore Specified flag. XmlSerializer writes such a total only when its flag is true, since a
 * decimal cannot be null and would otherwise always appear, even as zero. TotalVenta,
 * TotalVentaNeta, TotalOtrosCargos and TotalComprobante have no flag and are always written. Tax
 * breakdowns and payment methods repeat as bare elements.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class FacturaElectronicaCompraResumenFactura
    {
        /// <summary>
        /// Has no Specified flag, since a null reference already leaves the element out.
        /// </summary>
        public CodigoMonedaTypeFEC CodigoTipoMoneda { get; set; }
        public decimal TotalServGravados { get; set; }
        [XmlIgnore] public bool TotalServGravadosSpecified { get; set; }
        public decimal TotalServExentos { get; set; }
        [XmlIgnore] public bool TotalServExentosSpecified { get; set; }
        public decimal TotalServExonerado { get; set; }
        [XmlIgnore] public bool TotalServExoneradoSpecified { get; set; }
        public decimal TotalServNoSujeto { get; set; }
        [XmlIgnore] public bool TotalServNoSujetoSpecified { get; set; }
        public decimal TotalMercanciasGravadas { get; set; }
        [XmlIgnore] public bool TotalMercanciasGravadasSpecified { get; set; }
        public decimal TotalMercanciasExentas { get; set; }
        [XmlIgnore] public bool TotalMercanciasExentasSpecified { get; set; }
        public decimal TotalMercExonerada { get; set; }
        [XmlIgnore] public bool TotalMercExoneradaSpecified { get; set; }
        public decimal TotalMercNoSujeta { get; set; }
        [XmlIgnore] public bool TotalMercNoSujetaSpecified { get; set; }
        public decimal TotalGravado { get; set; }
        [XmlIgnore] public bool TotalGravadoSpecified { get; set; }
        public decimal TotalExento { get; set; }
        [XmlIgnore] public bool TotalExentoSpecified { get; set; }
        public decimal TotalExonerado { get; set; }
        [XmlIgnore] public bool TotalExoneradoSpecified { get; set; }
        public decimal TotalNoSujeto { get; set; }
        [XmlIgnore] public bool TotalNoSujetoSpecified { get; set; }
        public decimal TotalVenta { get; set; }
        public decimal TotalDescuentos { get; set; }
        [XmlIgnore] public bool TotalDescuentosSpecified { get; set; }
        public decimal TotalVentaNeta { get; set; }
        /// <summary>
        /// Writes one TotalDesgloseImpuesto element per tax group, repeated with no wrapper.
        /// </summary>
        [XmlElement] public FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto[] TotalDesgloseImpuesto { get; set; }
        public decimal TotalImpuesto { get; set; }
        [XmlIgnore] public bool TotalImpuestoSpecified { get; set; }
        public decimal TotalImpAsumEmisorFabrica { get; set; }
        [XmlIgnore] public bool TotalImpAsumEmisorFabricaSpecified { get; set; }
        /// <summary>
        /// Has no Specified flag, so it is written even when zero.
        /// </summary>
        public decimal TotalOtrosCargos { get; set; }
        [XmlElement] public FacturaElectronicaCompraResumenFacturaMedioPago[] MedioPago { get; set; }
        public decimal TotalComprobante { get; set; }
    }
}
