/*
 * Holds receiver data in five reference-typed members, each of which is left out of the XML when
 * null.
 */
namespace FacturaElectronicaV_4_4
{
    public class ReceptorType
    {
        public string Nombre { get; set; }
        public IdentificacionType Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public string OtrasSenasExtranjero { get; set; }
        public string CorreoElectronico { get; set; }
    }
}
