using System;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;

namespace PuntoVenta.Tests
{
    static class AyudaInventario
    {
        public static Item Item(string nombre, decimal? existencias = null, Action<Item> datos = null)
        {
            // The random ten-character suffix keeps Codigo distinct between runs.
            var item = new Item { Nombre = nombre, Codigo = "C" + Guid.NewGuid().ToString("N").Substring(0, 10), Costo = 10, ImpuestoPorcentaje = 13, Estado = true };
            // The overrides run before registering, so they reach the stored row.
            datos?.Invoke(item);
            // Stock is only recorded when existencias is given. Null passes false and 0.
            new ItemLogicaNegocio().RegistrarItem(item, "01", existencias != null, existencias ?? 0);
            return item;
        }
    }
}
