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

        // Corre la acción con el Parametro en el valor dado y lo deja como estaba
        public static void ConParametro(int id, string valor, Action accion)
        {
            var logica = new ParametroLogicaNegocio();
            var antes = logica.Obtener(new Parametro { IdParametro = id });
            logica.Modificar(new Parametro { IdParametro = id, Valor = valor });
            try { accion(); }
            finally { logica.Modificar(antes); }
        }
    }
}
