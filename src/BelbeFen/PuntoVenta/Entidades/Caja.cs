/*
 * Cash register record linking a terminal to a login, with an optional Usuario.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class Caja
    {
        public int? IdCaja { get; set; }
        public int? IdTerminal { get; set; }
        public string Login { get; set; }
        public string Estado { get; set; }
        public Usuario Usuario { get; set; }
    }
}
