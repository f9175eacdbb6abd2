/*
 * Describes a detail line of a 4.2 invoice whose numbers are kept as strings and written exactly
 * as given.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_2
{
    public class FacturaElectronicaLineaDetalle
    {
        public string NumeroLinea { get; set; }
        /// <summary>
        /// Writes one Codigo element per array item, with no wrapper.
        /// </summary>
        [XmlElement("Codigo")]
        public CodigoType[] Codigo { get; set; }
        public string Cantidad { get; set; }
        public UnidadMedidaType UnidadMedida { get; set; }
        public string UnidadMedidaComercial { get; set; }
        public string Detalle { get; set; }
        public string PrecioUnitario { get; set; }
        public string MontoTotal { get; set; }
        public string MontoDescuento { get; set; }
        /// <summary>
        /// MontoDescuentoSpecified must be true for XmlSerializer to write MontoDescuento;
        /// XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool MontoDescuentoSpecified { get; set; }
        public string NaturalezaDescuento { get; set; }
        public string SubTotal { get; set; }
        [XmlElement("Impuesto")]
        public ImpuestoType[] Impuesto { get; set; }
        public string MontoTotalLinea { get; set; }
    }
}
