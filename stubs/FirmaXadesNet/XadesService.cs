// Sustituto de FirmaXadesNet.XadesService (FirmaXadesNet no se sirve en NuGet): firma XAdES envolvente real con
// SignedXml (RSA del certificado, referencia "" al documento y otra a las SignedProperties de XAdES).
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using FirmaXadesNet.Crypto;
using FirmaXadesNet.Signature.Parameters;

namespace FirmaXadesNet
{
    public class XadesService
    {
        private const string Xades = "http://uri.etsi.org/01903/v1.3.2#";

        /// <summary>
        /// Unlike FirmaXadesNet, parameters.SignaturePackaging is never read: the signature is
        /// always enveloped, appended as the last child of the root.
        /// </summary>
        public SignatureDocument Sign(Stream input, SignatureParameters parameters)
        {
            if (parameters?.Signer == null)
            {
                throw new ArgumentException("Falta el firmante (Signer) en los parámetros de la firma.");
            }
            XmlDocument documento = new XmlDocument { PreserveWhitespace = true };
            documento.Load(input);
            string id = Guid.NewGuid().ToString("N");
            X509Certificate2 certificado = parameters.Signer.Certificate;

            FirmaXml firma = new FirmaXml(documento) { SigningKey = parameters.Signer.SigningKey };
            firma.Signature.Id = "Signature-" + id;
            firma.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            firma.SignedInfo.SignatureMethod = parameters.SignatureMethod.URI;

            Reference documentoRef = new Reference("") { Id = "Reference-" + id, DigestMethod = parameters.DigestMethod.URI };
            documentoRef.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            firma.AddReference(documentoRef);

            Reference propiedadesRef = new Reference("#SignedProperties-" + id)
            {
                Type = "http://uri.etsi.org/01903#SignedProperties",
                DigestMethod = parameters.DigestMethod.URI
            };
            propiedadesRef.AddTransform(new XmlDsigExcC14NTransform());
            firma.AddReference(propiedadesRef);

            firma.KeyInfo = new KeyInfo();
            firma.KeyInfo.AddClause(new KeyInfoX509Data(certificado));
            firma.AddObject(new DataObject { Data = Propiedades(id, certificado, parameters).ChildNodes });

            firma.ComputeSignature();
            documento.DocumentElement.AppendChild(documento.ImportNode(firma.GetXml(), true));
            return new SignatureDocument { Document = documento };
        }

        private static XmlDocument Propiedades(string id, X509Certificate2 certificado, SignatureParameters parameters)
        {
            DigestMethod resumen = parameters.DigestMethod;
            string politica = "";
            SignaturePolicyInfo p = parameters.SignaturePolicyInfo;
            if (p != null)
            {
                politica = "<xades:SignaturePolicyIdentifier><xades:SignaturePolicyId><xades:SigPolicyId><xades:Identifier>"
                    + SecurityElement.Escape(p.PolicyIdentifier) + "</xades:Identifier></xades:SigPolicyId><xades:SigPolicyHash>"
                    + Resumen(p.PolicyDigestAlgorithm, p.PolicyHash) + "</xades:SigPolicyHash></xades:SignaturePolicyId></xades:SignaturePolicyIdentifier>";
            }
            string formato = parameters.DataFormat == null ? "" : "<xades:SignedDataObjectProperties><xades:DataObjectFormat ObjectReference=\"#Reference-"
                + id + "\"><xades:MimeType>text/xml</xades:MimeType><xades:Encoding>UTF-8</xades:Encoding></xades:DataObjectFormat></xades:SignedDataObjectProperties>";
            string serie = BigInteger.Parse("0" + certificado.SerialNumber, NumberStyles.HexNumber).ToString(CultureInfo.InvariantCulture);

            XmlDocument propiedades = new XmlDocument { PreserveWhitespace = true };
            propiedades.LoadXml("<xades:QualifyingProperties xmlns:xades=\"" + Xades + "\" xmlns:ds=\"" + SignedXml.XmlDsigNamespaceUrl
                + "\" Target=\"#Signature-" + id + "\"><xades:SignedProperties Id=\"SignedProperties-" + id + "\"><xades:SignedSignatureProperties>"
                + "<xades:SigningTime>" + XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local) + "</xades:SigningTime>"
                + "<xades:SigningCertificate><xades:Cert><xades:CertDigest>" + Resumen(resumen, Convert.ToBase64String(resumen.Calcular(certificado.RawData)))
                + "</xades:CertDigest><xades:IssuerSerial><ds:X509IssuerName>" + SecurityElement.Escape(certificado.Issuer) + "</ds:X509IssuerName>"
                + "<ds:X509SerialNumber>" + serie + "</ds:X509SerialNumber></xades:IssuerSerial></xades:Cert></xades:SigningCertificate>"
                + politica + "</xades:SignedSignatureProperties>" + formato + "</xades:SignedProperties></xades:QualifyingProperties>");
            return propiedades;
        }

        private static string Resumen(DigestMethod metodo, string valor)
        {
            return "<ds:DigestMethod Algorithm=\"" + metodo.URI + "\"/><ds:DigestValue>" + SecurityElement.Escape(valor) + "</ds:DigestValue>";
        }
    }
}
