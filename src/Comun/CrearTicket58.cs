namespace Comun
{
    /// <summary>
    /// Ticket de texto para impresora de recibos de 58 mm: los mismos miembros que CrearTicket, a 32 columnas
    /// </summary>
    public class CrearTicket58 : CrearTicket
    {
        public CrearTicket58() : base(32)
        {
        }
    }
}
