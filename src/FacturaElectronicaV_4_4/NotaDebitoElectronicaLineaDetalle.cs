/*
 * Holds one debit-note detail line for XML serialization. The arrays of commercial codes,
 * discounts and taxes are written as repeated elements without a wrapper. Every decimal amount is
 * always written, because none has a Specified flag.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class NotaDebitoElectronicaLineaDetalle
    {
        public string NumeroLinea { get; set; }
        public string CodigoCABYS { get; set; }
        [XmlElement] public CodigoTypeND[] CodigoComercial { get; set; }
        public decimal Cantidad { get; set; }
        public UnidadMedidaTypeND UnidadMedida { get; set; }
        public string UnidadMedidaComercial { get; set; }
        public string Detalle { get; set; }
        public string RegistroMedicamento { get; set; }
        public string FormaFarmaceutica { get; set; }
        public decimal PrecioUnitario { get; set; }
        public decimal MontoTotal { get; set; }
        [XmlElement] public DescuentoTypeND[] Descuento { get; set; }
        public decimal SubTotal { get; set; }
        public decimal BaseImponible { get; set; }
        [XmlElement] public ImpuestoTypeND[] Impuesto { get; set; }
        public decimal ImpuestoAsumidoEmisorFabrica { get; set; }
        public decimal ImpuestoNeto { get; set; }
        public decimal MontoTotalLinea { get; set; }
    }

    public enum UnidadMedidaTypeND
    {
        /// <summary>
        /// Members without XmlEnum serialize as their own names, so case matters: Cm and cm, H and
        /// h, and S and s are distinct values.
        /// </summary>
        Sp, Unid, A, Acv, Al, Alc, B, Bq, C, Cc, Cd, Cm, cm, Cu, D, eV, F, Fa, G, Gal, Gy, h, H, Hz, I, J, K,
        Kat, Kg, Km, Kw, kWh, L, Lm, Ln, Lx, M, Min, mL, Mm, Mol, N, Np, Os, Otros, Oz, Pa, Qq, Rad, S, s, Spe,
        /// <summary>
        /// The member m is written and read as "m²", since a C# identifier cannot hold the
        /// superscript.
        /// </summary>
        Sr, St, Sv, t, T, U, Ua, V, W, Wb, [XmlEnum("m²")] m
    }
}
