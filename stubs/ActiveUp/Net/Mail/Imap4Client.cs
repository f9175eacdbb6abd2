// Sustituto del cliente IMAP de ActiveUp (MailSystem.NET, no se sirve en NuGet), pasado a ImapClient de MailKit.
// Acepta cualquier certificado del servidor (servidores locales): el código no tiene un ajuste para ello.
using MailKit.Net.Imap;
using MailKit.Security;

namespace ActiveUp.Net.Mail
{
    public class Imap4Client
    {
        private readonly ImapClient cliente = new ImapClient { ServerCertificateValidationCallback = (s, c, h, e) => true };

        public bool IsConnected => cliente.IsConnected;

        public void Connect(string host, int port) => cliente.Connect(host, port, SecureSocketOptions.None);

        public void ConnectSsl(string host, int port) => cliente.Connect(host, port, SecureSocketOptions.SslOnConnect);

        public void Login(string username, string password) => cliente.Authenticate(username, password);

        public void Disconnect() => cliente.Disconnect(true);
    }
}
