/*
 * Holds receiver data including location and phone objects. All members are reference types, so
 * any left null is skipped on serialization.
 */
namespace FacturaElectronicaV_4_4
{
    public class ReceptorTypeFEC
    {
        public string Nombre { get; set; }
        public IdentificacionTypeFEC Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public UbicacionTypeFEC Ubicacion { get; set; }
        public TelefonoTypeFEC Telefono { get; set; }
        public string CorreoElectronico { get; set; }
    }
}
