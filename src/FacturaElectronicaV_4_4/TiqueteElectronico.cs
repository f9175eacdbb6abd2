/*
 * Models an electronic ticket as an XML root element in the namespace set by XmlRoot. Unlike the
 * debit note, it has no receiver activity code and no reference list. FechaEmision and
 * CondicionVenta always appear, while null objects and strings are omitted.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    [XmlRoot(Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.4/tiqueteElectronico", IsNullable = false)]
    public class TiqueteElectronico
    {
        public string Clave { get; set; }
        public string ProveedorSistemas { get; set; }
        public string CodigoActividadEmisor { get; set; }
        public string NumeroConsecutivo { get; set; }
        public DateTime FechaEmision { get; set; }
        public EmisorType Emisor { get; set; }
        public ReceptorType Receptor { get; set; }
        public TiqueteElectronicoCondicionVenta CondicionVenta { get; set; }
        public string PlazoCredito { get; set; }
        /// <summary>
        /// Serialized as a DetalleServicio element that wraps one LineaDetalle per array item. A
        /// null array leaves out the wrapper as well.
        /// </summary>
        [XmlArrayItem("LineaDetalle")] public TiqueteElectronicoLineaDetalle[] DetalleServicio { get; set; }
        public TiqueteElectronicoResumenFactura ResumenFactura { get; set; }
        public TiqueteElectronicoOtros Otros { get; set; }
    }

    public enum TiqueteElectronicoCondicionVenta
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08,
        /// <summary>
        /// Unlike the debit-note enum, this list has no "12", so a ticket cannot carry that
        /// sale-condition text.
        /// </summary>
        [XmlEnum("10")] Item10, [XmlEnum("13")] Item13, [XmlEnum("14")] Item14, [XmlEnum("15")] Item15,
        [XmlEnum("99")] Item99
    }
}
