using System;

namespace Entidades.Sistema
{
    public class Bitacora
    {
        public int? IdBitacora { get; set; }
        public string Accion { get; set; }
        /// <summary>
        /// Nullable, so a null Fecha means no time was assigned.
        /// </summary>
        public DateTime? Fecha { get; set; }
        public string Usuario { get; set; }
        public string Objeto { get; set; }
    }
}
