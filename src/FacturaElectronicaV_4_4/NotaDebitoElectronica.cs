/*
 * Models a debit note as an XML root element in the namespace set by XmlRoot. It groups issuer,
 * receiver, detail lines, summary, references and extra data. Reference-typed members left null
 * are omitted, while FechaEmision and CondicionVenta, being value types, are always written.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    [XmlRoot(Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.4/notaDebitoElectronica", IsNullable = false)]
    public class NotaDebitoElectronica
    {
        public string Clave { get; set; }
        public string ProveedorSistemas { get; set; }
        public string CodigoActividadEmisor { get; set; }
        public string CodigoActividadReceptor { get; set; }
        public string NumeroConsecutivo { get; set; }
        public DateTime FechaEmision { get; set; }
        public EmisorTypeND Emisor { get; set; }
        public ReceptorTypeND Receptor { get; set; }
        public NotaDebitoElectronicaCondicionVenta CondicionVenta { get; set; }
        public string PlazoCredito { get; set; }
        /// <summary>
        /// Written as a DetalleServicio wrapper that holds one LineaDetalle element per array item.
        /// </summary>
        [XmlArrayItem("LineaDetalle")] public NotaDebitoElectronicaLineaDetalle[] DetalleServicio { get; set; }
        public NotaDebitoElectronicaResumenFactura ResumenFactura { get; set; }
        /// <summary>
        /// Has no wrapper: each reference becomes its own InformacionReferencia element directly
        /// under the root.
        /// </summary>
        [XmlElement] public NotaDebitoElectronicaInformacionReferencia[] InformacionReferencia { get; set; }
        public NotaDebitoElectronicaOtros Otros { get; set; }
    }

    public enum NotaDebitoElectronicaCondicionVenta
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08,
        /// <summary>
        /// There is no "09" or "11", so numeric values follow member order, not code: Item10 has
        /// the value 8.
        /// </summary>
        [XmlEnum("10")] Item10, [XmlEnum("12")] Item12, [XmlEnum("13")] Item13, [XmlEnum("14")] Item14,
        [XmlEnum("15")] Item15, [XmlEnum("99")] Item99
    }
}
