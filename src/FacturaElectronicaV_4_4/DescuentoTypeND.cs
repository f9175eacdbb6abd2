/*
 * Holds a debit note discount: amount and nature only, with no code element.
 */
namespace FacturaElectronicaV_4_4
{
    public class DescuentoTypeND
    {
        public decimal MontoDescuento { get; set; }
        public string NaturalezaDescuento { get; set; }
    }
}
