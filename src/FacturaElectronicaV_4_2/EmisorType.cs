namespace FacturaElectronicaV_4_2
{
    /// <summary>
    /// XmlSerializer leaves child objects and strings that are null out of the XML.
    /// </summary>
    public class EmisorType
    {
        public string Nombre { get; set; }
        public IdentificacionType Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public UbicacionType Ubicacion { get; set; }
        public TelefonoType Telefono { get; set; }
        public string CorreoElectronico { get; set; }
    }
}
