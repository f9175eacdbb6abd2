/*
 * A terminal with its numeric id and name.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class Terminal
    {
        public int? IdTerminal { get; set; }
        public string Nombre { get; set; }
    }
}
