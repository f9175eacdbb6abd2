/*
 * Holds the purchase invoice currency and exchange rate; an unset code means USD, the first
 * member.
 */
namespace FacturaElectronicaV_4_4
{
    public class CodigoMonedaTypeFEC
    {
        public CodigoMonedaTypeCodigoMonedaFEC CodigoMoneda { get; set; }
        public decimal TipoCambio { get; set; }
    }

    public enum CodigoMonedaTypeCodigoMonedaFEC
    {
        USD, CRC
    }
}
