/*
 * Fetches the CA certificate info list from the certificate management service, parses it and
 * returns the root element. Every element name is stripped to its local name, so later steps can
 * address elements without namespaces.
 */
using System.Xml.Linq;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    internal class PipelineStepGetCertCAThumbprintAndSubject : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string xpath = "//s:Envelope/s:Body/cert:CACertificateInfoList";
            var xmlresponse = NetworkManager.GetXmlRestValue(Pipeline, "/certificatemanagement", new XmlSelectionParams() { Xpath = xpath }, (HttpRequestOptions)null, "GetRequestJedi.CertificateManagementCACertificateInfoList");

            XDocument xDoc = XDocument.Parse(xmlresponse);
            RemoveNamespaces(xDoc.Root);
            stepResult = xDoc.Root;
            return true;
        }

        /// <summary>
        /// Renames elements only, recursing through all descendants; attributes keep their names.
        /// </summary>
        private static void RemoveNamespaces(XElement element)
        {
            if (element.Name.Namespace != XNamespace.None)
            {
                element.Name = element.Name.LocalName;
            }

            foreach (var child in element.Elements())
            {
                RemoveNamespaces(child);
            }
        }
    }
}
