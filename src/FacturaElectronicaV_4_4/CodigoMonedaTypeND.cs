/*
 * Holds the debit note currency and exchange rate; an unset code means USD, the first member.
 */
namespace FacturaElectronicaV_4_4
{
    public class CodigoMonedaTypeND
    {
        public CodigoMonedaTypeCodigoMonedaND CodigoMoneda { get; set; }
        public decimal TipoCambio { get; set; }
    }

    public enum CodigoMonedaTypeCodigoMonedaND
    {
        USD, CRC
    }
}
