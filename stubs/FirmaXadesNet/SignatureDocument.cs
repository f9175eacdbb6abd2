// Sustituto de FirmaXadesNet.Signature.SignatureDocument (FirmaXadesNet no se sirve en NuGet), puesto en el espacio
// FirmaXadesNet porque el código lo nombra sin importar FirmaXadesNet.Signature.
using System.Xml;

namespace FirmaXadesNet
{
    public class SignatureDocument
    {
        /// <summary>
        /// Only Document here; FirmaXadesNet's class also has Save.
        /// </summary>
        public XmlDocument Document { get; set; }
    }
}
