/*
 * Turns a SOAP export response held in LastResult into PEM text. Namespaces are stripped, each
 * Certificate node under the export result path is wrapped as a PEM block, and the blocks are
 * joined with "|". On any exception the error is written to the console and the step yields an
 * empty string, still returning true.
 */
using System;
using System.Text;
using System.Xml;
using EapXmlRepository;

namespace MelteRo.Steps
{
    internal class PipelineStepRemoteAppConvertCertToPEM : PipelineStep
    {
        internal const string path = "/Body/ExportRemoteAppCertificatesResponse/ExportRemoteAppCertificatesResult/Certificate";

        protected override bool Execute(out object stepResult)
        {
            try
            {
                var response = XpathDataExtractor.RemoveAllNamespaces(this.Pipeline.LastResult.ToString());
                stepResult = string.Empty;
                foreach (XmlNode node in XpathDataExtractor.GetXmlNodeList(response, path))
                {
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("-----BEGIN CERTIFICATE-----");
                        // Decoding and then re-encoding with InsertLineBreaks rewraps the base64
                        // body into 76-character lines.
                        sb.AppendLine(Convert.ToBase64String(Convert.FromBase64String(node.InnerText), Base64FormattingOptions.InsertLineBreaks));
                        sb.AppendLine("-----END CERTIFICATE-----");
                        stepResult = stepResult + sb.ToString() + "|";
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        stepResult = null;
                    }

                }

                // Removes the trailing separator. With no nodes the string has no "|", so
                // LastIndexOf gives -1, Remove throws, and the catch yields "".
                stepResult = stepResult.ToString().Remove(stepResult.ToString().LastIndexOf("|"));
                return true;
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
            stepResult = "";
            return true;
        }
    }
}
