/*
 * Holds a consecutive number for one receipt type at a given local and terminal.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class ConsecutivoComprobanteElectronico
    {
        public int? IdLocal { get; set; }
        public int? IdTerminal { get; set; }
        public int? TipoComprobante { get; set; }
        public int? Consecutivo { get; set; }
    }
}
