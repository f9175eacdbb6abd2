namespace FacturaElectronicaV_4_2
{
    /// <summary>
    /// Has no members, so a non-null instance serializes as an empty element.
    /// </summary>
    public class FacturaElectronicaOtros
    {
    }
}
