/*
 * Holds a debit note issuer with a phone; each email address is written as its own
 * CorreoElectronico element, with no wrapper.
 */
using System.Xml.Serialization;

namespace FacturaElectronicaV_4_4
{
    public class EmisorTypeND
    {
        public string Nombre { get; set; }
        public IdentificacionTypeND Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public UbicacionTypeND Ubicacion { get; set; }
        public TelefonoTypeND Telefono { get; set; }
        [XmlElement] public string[] CorreoElectronico { get; set; }
    }
}
