/*
 * Holds five address parts as strings. Each part left null is omitted from the XML.
 */
namespace FacturaElectronicaV_4_4
{
    public class UbicacionType
    {
        public string Provincia { get; set; }
        public string Canton { get; set; }
        public string Distrito { get; set; }
        public string Barrio { get; set; }
        public string OtrasSenas { get; set; }
    }
}
