/*
 * Holds a currency code and exchange rate; USD is the enum's default, being its first member.
 */
namespace FacturaElectronicaV_4_4
{
    public class CodigoMonedaType
    {
        public CodigoMonedaTypeCodigoMoneda CodigoMoneda { get; set; }
        public decimal TipoCambio { get; set; }
    }

    public enum CodigoMonedaTypeCodigoMoneda
    {
        USD, CRC
    }
}
