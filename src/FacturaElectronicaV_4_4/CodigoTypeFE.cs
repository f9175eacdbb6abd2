/*
 * Holds only the code text, with no type element.
 */
namespace FacturaElectronicaV_4_4
{
    public class CodigoTypeFE
    {
        public string Codigo { get; set; }
    }
}
