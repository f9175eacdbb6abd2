/*
 * Holds a credit note discount and reuses the CodigoDescuentoType enum from the invoice discount.
 */
namespace FacturaElectronicaV_4_4
{
    public class DescuentoTypeNC
    {
        public decimal MontoDescuento { get; set; }
        public CodigoDescuentoType CodigoDescuento { get; set; }
        public string NaturalezaDescuento { get; set; }
    }
}
