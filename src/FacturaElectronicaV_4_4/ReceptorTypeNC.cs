/*
 * Holds receiver data that uses the credit-note identification type. Each member left null is
 * omitted from the XML.
 */
namespace FacturaElectronicaV_4_4
{
    public class ReceptorTypeNC
    {
        public string Nombre { get; set; }
        public IdentificacionTypeNC Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public string OtrasSenasExtranjero { get; set; }
        public string CorreoElectronico { get; set; }
    }
}
