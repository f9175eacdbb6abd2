using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class TerminalTest
    {
        [Fact]
        public void RegistrarTerminalDaIdNuevoModificaYElimina()
        {
            var terminales = new TerminalLogicaNegocio();
            var a = new Terminal { Nombre = Ayuda.Unico("Caja ") };
            var b = new Terminal { Nombre = Ayuda.Unico("Caja ") };
            // Read before both registrations, so a and b must receive this id and the next one.
            int esperado = Ayuda.Id("Terminal", "IdTerminal");
            terminales.RegistrarTerminal(a, "01");
            terminales.RegistrarTerminal(b, "01");
            Assert.Equal((esperado, esperado + 1), (a.IdTerminal.Value, b.IdTerminal.Value));
            Assert.Equal(a.Nombre, terminales.Obtener(new Terminal { IdTerminal = a.IdTerminal }).Nombre);

            a.Nombre = "Barra";
            terminales.RegistrarTerminal(a, "02");
            Assert.Equal("Barra", terminales.Obtener(new Terminal { IdTerminal = a.IdTerminal }).Nombre);
            // Deleting a must leave b intact.
            terminales.RegistrarTerminal(a, "03");
            Assert.Null(terminales.Obtener(new Terminal { IdTerminal = a.IdTerminal }));
            Assert.Equal(b.Nombre, terminales.Obtener(new Terminal { IdTerminal = b.IdTerminal }).Nombre);
        }
    }
}
