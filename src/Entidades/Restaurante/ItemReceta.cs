/*
 * Holds a recipe entry with nullable ids for an item and a child item, one interchangeable option
 * and a list of such options.
 */
using System.Collections.Generic;
using Entidades.Ventas;

namespace Entidades.Restaurante
{
    public class ItemReceta
    {
        public int? IdItemReceta { get; set; }
        public int? IdItem { get; set; }
        public int? IdItemHijo { get; set; }
        public string NombreItem { get; set; }
        public ItemRecetaIntercambiable ItemRecetaIntercambiable { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null unless replaced.
        /// </summary>
        public List<ItemRecetaIntercambiable> ListaItemRecetaIntercambiable { get; set; } = new List<ItemRecetaIntercambiable>();
    }
}
