/*
 * Holds issuer data; XmlElement on CorreoElectronico writes one CorreoElectronico element per
 * address, with no wrapper element.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class EmisorType
    {
        public string Nombre { get; set; }
        public IdentificacionType Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public UbicacionType Ubicacion { get; set; }
        public TelefonoType Telefono { get; set; }
        [XmlElement] public string[] CorreoElectronico { get; set; }
    }
}
