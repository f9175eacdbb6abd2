/*
 * A setting stored as text under a numeric id.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class Parametro
    {
        public int? IdParametro { get; set; }
        public string Valor { get; set; }
    }
}
