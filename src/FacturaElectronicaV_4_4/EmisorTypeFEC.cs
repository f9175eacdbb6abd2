/*
 * Holds a purchase invoice issuer, with no phone; each email address becomes its own repeated
 * CorreoElectronico element.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class EmisorTypeFEC
    {
        public string Nombre { get; set; }
        public IdentificacionTypeFEC Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public UbicacionTypeFEC Ubicacion { get; set; }
        [XmlElement] public string[] CorreoElectronico { get; set; }
    }
}
