/*
 * Finds the current ticket's node in McoTicketInfo.xml and copies every element below it into the
 * pipeline parameters, keyed by local name and overwriting existing values; the previous step's
 * result passes through unchanged.
 */
using System.Xml.Linq;
using System.Xml.XPath;
using MelteRo.Pipes;
using EapNetworkLib;
using EapXmlRepository;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// step to get PI Datalink attributes for each ticket and update pipeline parameter
    /// e.g. print type, send type...etc
    /// </summary>
    internal class PipelineStepGetMcoTicketInfo : PipelineStep
    {
        private const string McoTicketInfoXml = @"McoTicketInfo.xml";
        private const string McoTicketInfoSchema = @"McoTicketInfo.xsd";

        protected override bool Execute(out object stepResult)
        {
            object xpathObject;
            Pipeline.Parameters.TryGetValue("mcoTicketInfoXPath", out xpathObject);

            object ticketNameKeyObject;
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out ticketNameKeyObject);
            object ticketNameObject;
            // Two-level lookup: listForEachItemValue holds the name of the parameter whose value
            // is the ticket name.
            Pipeline.Parameters.TryGetValue((string)ticketNameKeyObject, out ticketNameObject);

            var ticketName = (string)ticketNameObject;
            var ticketInfoXpath = (string)xpathObject;
            // The ticket name fills the {0} placeholder of the XPath template.
            ticketInfoXpath = string.Format(ticketInfoXpath, ticketName);

            var infoDoc = EapXml.LoadEapXDocument(this, McoTicketInfoXml, McoTicketInfoSchema);
            var ticketInfoNode = infoDoc.XPathSelectElement(ticketInfoXpath);
            // Descendants includes nested elements, so a later element with a repeated local name
            // overwrites an earlier one; if the XPath matches nothing, ticketInfoNode is null and
            // this throws NullReferenceException.
            var ticketInfoChildren = ticketInfoNode.Descendants();
            foreach (var ticketInfo in ticketInfoChildren)
            {
                Pipeline.Parameters.Remove(ticketInfo.Name.LocalName);
                Pipeline.Parameters.Add(ticketInfo.Name.LocalName, ticketInfo.Value);
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
