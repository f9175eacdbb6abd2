namespace FacturaElectronicaV_4_2
{
    /// <summary>
    /// String and object members that are null are left out of the XML.
    /// </summary>
    public class ReceptorType
    {
        public string Nombre { get; set; }
        public IdentificacionType Identificacion { get; set; }
        public string IdentificacionExtranjero { get; set; }
        public string NombreComercial { get; set; }
        public string CorreoElectronico { get; set; }
    }
}
