// Parte del sustituto de FirmaXadesNet: SignedXml que también halla por Id los elementos de los objetos
// de la firma (las SignedProperties de XAdES) mientras la firma aún no está en el documento.
using System.Security.Cryptography.Xml;
using System.Xml;

namespace FirmaXadesNet
{
    internal class FirmaXml : SignedXml
    {
        public FirmaXml(XmlDocument documento) : base(documento)
        {
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            XmlElement elemento = base.GetIdElement(document, idValue);
            foreach (DataObject objeto in Signature.ObjectList)
            {
                elemento = elemento ?? objeto.GetXml().SelectSingleNode("//*[@Id='" + idValue + "']") as XmlElement;
            }
            return elemento;
        }
    }
}
