/*
 * Evaluates an XPath against the previous step's XML and returns the inner text of the first
 * matching node, or an empty string when nothing matches. The Operand is either the XPath itself
 * or, when it starts with "$", the name of a pipeline parameter holding the XPath. Null or empty
 * XML returns false with an error message.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using EapXmlRepository;

namespace MelteRo.Steps
{
    internal class PipelineStepQueryXPath : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // Get Parameters
            string xPathString;
            // Every "$" is removed, not just the leading one: "$a$b" looks up the parameter "ab".
            var cleanedString1 = Operand.Replace("$", string.Empty);
            if (Operand.StartsWith("$"))
            {
                object inputString;
                // The named parameter must exist, since a missing entry leaves inputString null
                // and ToString then throws.
                Pipeline.Parameters.TryGetValue(cleanedString1, out inputString);
                xPathString = inputString.ToString();
            }
            else
            {
                xPathString = Operand;
            }

            // get the input sequence
            var xml = (string)Pipeline.LastResult;

            // Checks for empty strings
            if (xml == null || xml == String.Empty)
            {
                stepResult = "QueryXPath xml input is null or empty";
                Log.Error(stepResult.ToString());
                AddResultDetails((string)stepResult);
                return false;
            }

            var doc = new EapXmlDocument();
            // A null resolver keeps external DTDs and entities from being fetched while the
            // document loads.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // Registers the bsi, wsa and wse prefixes so that the XPath may use them.
            doc.NsMgr.AddNamespace("bsi", "http://www.hp.com/schemas/imaging/con/bsi/2008/01/21");
            doc.NsMgr.AddNamespace("wsa", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            doc.NsMgr.AddNamespace("wse", "http://schemas.xmlsoap.org/ws/2004/08/eventing");
            var xpathstr = xPathString;
            // Only the first match in document order is used.
            var currentNode = doc.SelectSingleNode(xpathstr, doc.NsMgr);
            if (currentNode != null)
            {
                stepResult = currentNode.InnerText;
            }
            else
            {
                stepResult = String.Empty;
            }
            Log.DebugFormat("  PipelineStep #{0} QueryXPath xpath:{1} returned {2}", Pipeline.ExecuteNextOrderNumber, xpathstr, stepResult);
            return true;
        }

    }
}
