/*
 * Holds tax exemption details: document type, number, article and clause, issue date, exempted
 * rate and exempted amount.
 */
using System;
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class ExoneracionType
    {
        public TipoExoneracionType TipoDocumentoEX1 { get; set; }
        public string NumeroDocumento { get; set; }
        public string Articulo { get; set; }
        public string Inciso { get; set; }
        public DateTime FechaEmisionEX { get; set; }
        public decimal TarifaExonerada { get; set; }
        public decimal MontoExoneracion { get; set; }
    }

    /// <summary>
    /// Document types serialize as "01" to "11" or "99"; an unset value writes "01", the first
    /// member.
    /// </summary>
    public enum TipoExoneracionType
    {
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08,
        [XmlEnum("09")] Item09, [XmlEnum("10")] Item10, [XmlEnum("11")] Item11, [XmlEnum("99")] Item99
    }
}
