using System;

namespace PuntoVenta.Tests
{
    static class Cat
    {
        public static string Unico(string prefijo)
        {
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
