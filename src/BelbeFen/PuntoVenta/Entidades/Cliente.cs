/*
 * Customer data. Exento is nullable, so unknown stays distinct from false, while NoEnviarTiqElec
 * is a plain bool that defaults to false.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class Cliente
    {
        public int? IdCliente { get; set; }
        public string Nombre { get; set; }
        public string TipoIdentificacion { get; set; }
        public string Identificacion { get; set; }
        public string CorreoElectronico { get; set; }
        public bool NoEnviarTiqElec { get; set; }
        public bool? Exento { get; set; }
    }
}
