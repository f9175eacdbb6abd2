/*
 * Pairs a country code with a phone number, both kept as strings so the digits are written exactly
 * as given.
 */
namespace FacturaElectronicaV_4_4
{
    public class TelefonoTypeNC
    {
        public string CodigoPais { get; set; }
        public string NumTelefono { get; set; }
    }
}
