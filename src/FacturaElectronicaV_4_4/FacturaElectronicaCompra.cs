/*
 * Gives the XML shape of a version 4.4 purchase invoice, written under its root namespace with
 * child elements in property order. Detail lines sit inside a DetalleServicio wrapper as
 * LineaDetalle elements, while reference entries repeat as bare InformacionReferencia elements.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    [XmlRoot(Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.4/facturaElectronicaCompra", IsNullable = false)]
    public class FacturaElectronicaCompra
    {
        public string Clave { get; set; }
        public string ProveedorSistemas { get; set; }
        public string CodigoActividadReceptor { get; set; }
        public string NumeroConsecutivo { get; set; }
        public DateTime FechaEmision { get; set; }
        public EmisorTypeFEC Emisor { get; set; }
        public ReceptorTypeFEC Receptor { get; set; }
        public FacturaElectronicaCompraCondicionVenta CondicionVenta { get; set; }
        public string PlazoCredito { get; set; }
        [XmlArrayItem("LineaDetalle")] public FacturaElectronicaCompraLineaDetalle[] DetalleServicio { get; set; }
        public FacturaElectronicaCompraResumenFactura ResumenFactura { get; set; }
        [XmlElement] public FacturaElectronicaCompraInformacionReferencia[] InformacionReferencia { get; set; }
    }

    /// <summary>
    /// Sale conditions serialize as two-digit codes; 09 and 11 are not among them, and an unset
    /// value writes "01".
    /// </summary>
    public enum FacturaElectronicaCompraCondicionVenta
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08,
        [XmlEnum("10")] Item10, [XmlEnum("12")] Item12, [XmlEnum("13")] Item13, [XmlEnum("14")] Item14,
        [XmlEnum("15")] Item15, [XmlEnum("99")] Item99
    }
}
