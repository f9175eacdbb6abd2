/*
 * Holds a name, an identification type and a list of economic activities, all with lowercase
 * property names.
 */
using System.Collections.Generic;

namespace Entidades
{
    public class RootCedulaGOMETA
    {
        public string nombre { get; set; }
        public string tipoIdentificacion { get; set; }
        public List<ActividadEconomica> actividades { get; set; }
    }
}
