/*
 * Holds a credit note issuer with a phone; each email address is written as its own
 * CorreoElectronico element, with no wrapper.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class EmisorTypeNC
    {
        public string Nombre { get; set; }
        public IdentificacionTypeNC Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public UbicacionTypeNC Ubicacion { get; set; }
        public TelefonoTypeNC Telefono { get; set; }
        [XmlElement] public string[] CorreoElectronico { get; set; }
    }
}
