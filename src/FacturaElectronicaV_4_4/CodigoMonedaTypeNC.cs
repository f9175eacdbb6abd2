/*
 * Holds the credit note currency and exchange rate; an unset code means USD, the first member.
 */
namespace FacturaElectronicaV_4_4
{
    public class CodigoMonedaTypeNC
    {
        public CodigoMonedaTypeCodigoMonedaNC CodigoMoneda { get; set; }
        public decimal TipoCambio { get; set; }
    }

    public enum CodigoMonedaTypeCodigoMonedaNC
    {
        USD, CRC
    }
}
