using System.Collections.Generic;

namespace Entidades
{
    public class RootActividades
    {
        public string nombre { get; set; }
        public string tipoIdentificacion { get; set; }
        /// <summary>
        /// Not initialized, so it is null unless assigned; check before iterating.
        /// </summary>
        public List<ActividadEconomica> actividades { get; set; }
    }
}
