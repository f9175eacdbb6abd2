// Sustituto de FirmaXadesNet.Crypto.Signer (FirmaXadesNet no se sirve en NuGet): el certificado y su llave privada RSA.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace FirmaXadesNet.Crypto
{
    public class Signer : IDisposable
    {
        public Signer(X509Certificate2 certificate)
        {
            Certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
            SigningKey = certificate.GetRSAPrivateKey() ?? throw new ArgumentException("El certificado no tiene llave privada RSA.");
        }

        internal X509Certificate2 Certificate { get; }

        internal RSA SigningKey { get; }

        public void Dispose() => SigningKey.Dispose();
    }
}
