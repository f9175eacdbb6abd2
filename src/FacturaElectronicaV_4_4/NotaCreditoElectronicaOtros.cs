/*
 * Declares an empty class, so an instance serializes as an element with no content.
 */
namespace FacturaElectronicaV_4_4
{
    public class NotaCreditoElectronicaOtros
    {
    }
}
