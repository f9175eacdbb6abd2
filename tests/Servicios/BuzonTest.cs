using System.Net;
using System.Net.Sockets;
using LogicaNegocios;
using Xunit;

namespace PuntoVenta.Tests
{
    // El buzón IMAP de test.sh (dovecot) tiene la cuenta comprobantes@localhost con la clave clave-imap.
    public class BuzonTest
    {
        readonly UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();
        readonly int puerto = int.Parse(AyudaServicios.Ajuste("ImapPuerto"));

        [Fact]
        public void ConectaAlBuzonConLaCuentaCorrecta()
        {
            Assert.True(utilidades.ProbarConeccionDescargarCE(false, "127.0.0.1", puerto, "comprobantes@localhost", "clave-imap"));
        }

        [Fact]
        public void FallaConClaveErroneaConSslOSinServidor()
        {
            Assert.False(utilidades.ProbarConeccionDescargarCE(false, "127.0.0.1", puerto, "comprobantes@localhost", "otra-clave"));
            // SSL against the plain IMAP port must fail the handshake, not fall back.
            Assert.False(utilidades.ProbarConeccionDescargarCE(true, "127.0.0.1", puerto, "comprobantes@localhost", "clave-imap"));
            // Port 0 lets the system choose a free port; once the listener stops, nothing listens
            // there and the connection is refused.
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int libre = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            Assert.False(utilidades.ProbarConeccionDescargarCE(false, "127.0.0.1", libre, "comprobantes@localhost", "clave-imap"));
        }
    }
}
