using System;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;

namespace PuntoVenta.Tests
{
    // Lo que comparten las pruebas de todas las áreas
    static class Ayuda
    {
        // Id nuevo (MAX+1) de una tabla, como lo da la biblioteca
        public static int Id(string tabla, string campo) => new UtilidadesLogicaNegocios().ObtenerValorMaximo(tabla, campo, "1 = 1");

        // Texto que no se repite entre corridas
        public static string Unico(string prefijo) => prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);

        // Existencias del ítem en la bodega 1 (0 si no tiene fila)
        public static decimal Existencias(int? idItem)
        {
            var b = new BelbeFen.PuntoVenta.AccesoDatos.BodegaInventarioAccesoDatos().Obtener(new BodegaInventario { IdBodega = 1, IdItem = idItem });
            // A row with null Existencias throws here. Only a missing row reads as 0.
            return b == null ? 0 : b.Existencias.Value;
        }

        // Corre la acción con el Parametro en el valor dado y lo deja como estaba
        public static void ConParametro(int id, string valor, Action accion)
        {
            var logica = new ParametroLogicaNegocio();
            // The old row is read before the change so that the finally block can write it back,
            // even when the action throws.
            var antes = logica.Obtener(new Parametro { IdParametro = id });
            logica.Modificar(new Parametro { IdParametro = id, Valor = valor });
            try { accion(); }
            finally { logica.Modificar(antes); }
        }
    }
}
