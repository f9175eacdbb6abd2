using System;

namespace PuntoVenta.Tests
{
    static class Cat
    {
        public static int Nuevo(string tabla, string campo)
        {
            return new LogicaNegocios.UtilidadesLogicaNegocios().ObtenerValorMaximo(tabla, campo, "1 = 1");
        }

        public static string Unico(string prefijo)
        {
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
