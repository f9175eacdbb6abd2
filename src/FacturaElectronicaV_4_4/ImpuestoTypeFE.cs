/*
 * Holds a single tax rate. It has no Specified flag, so it is always serialized.
 */
namespace FacturaElectronicaV_4_4
{
    public class ImpuestoTypeFE
    {
        public decimal Tarifa { get; set; }
    }
}
