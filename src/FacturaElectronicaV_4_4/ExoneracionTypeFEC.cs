/*
 * Holds a purchase invoice exemption with only the exempted amount.
 */
namespace FacturaElectronicaV_4_4
{
    public class ExoneracionTypeFEC
    {
        public decimal MontoExoneracion { get; set; }
    }
}
