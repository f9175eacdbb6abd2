/*
 * A province with its numeric id and name.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class Provincia
    {
        public int? IdProvincia { get; set; }
        public string Nombre { get; set; }
    }
}
