/*
 * Turns an XML event-log document from the previous step into a JSON event record. Execute loads
 * Pipeline.LastResult and selects the events whose Severity equals the step's Operand, plus the
 * ErrorLog elements when Operand is "Error". It strips the namespace declarations each fragment
 * carries, wraps the fragments in an EventLog element and base64-encodes the result. The JSON
 * output pairs that encoding with the Operand and the DetailsContentType parameter.
 */
using EapXmlNode = System.Xml.XmlNode;
using EapXmlDocument = System.Xml.XmlDocument;
using EapNetworkLib;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    class PipelineStepEventTelemetryDataLegacy : PipelineStep
    {
        private const string beginEventLog = "<pldyn:EventLog>";
        private const string EndEventLog = "</pldyn:EventLog>";

        protected override bool Execute(out object stepResult)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            string jsonString = string.Empty;
            Pipeline.Parameters.TryGetValue("DetailsContentType", out object detailsContentType);
            string result = Pipeline.LastResult?.ToString();

            EapXmlDocument xmlRecent = new EapXmlDocument();
            // No external resources are resolved while the device document loads.
            xmlRecent.XmlResolver = null;
            xmlRecent.LoadXml(result);
            // Operand is placed inside single quotes; for example, "Warning" selects Event
            // elements whose dd:Severity is 'Warning'.
            string xpathEvent = string.Format("//pldyn:EventLog/pldyn:Event[dd:Severity = '{0}']", Operand);
            string xpathError = string.Format("//pldyn:ErrorLog");

            System.Xml.XmlNamespaceManager ns = new System.Xml.XmlNamespaceManager(xmlRecent.NameTable);
            ns.AddNamespace("pldyn", "http://www.hp.com/schemas/imaging/con/ledm/productlogsdyn/2008/01/16");
            ns.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

            foreach (EapXmlNode item in xmlRecent.SelectNodes(xpathEvent, ns))
            {
                if (item is System.Xml.XmlElement)
                {
                    // The OuterXml of a selected node repeats the namespace declarations it
                    // inherits from its ancestors. RemoveNameSpace drops them, so each fragment
                    // keeps only its prefixes.
                    string xmlEventNode = RemoveNameSpace(item.OuterXml);
                    stringBuilder.Append(xmlEventNode);
                }
            }

            // The match is case-sensitive, and ErrorLog elements are appended after the matched
            // events.
            if (Operand == "Error")
            {
                // Fetch details for ErrorLog if operand is "Error"
                foreach (EapXmlNode item in xmlRecent.SelectNodes(xpathError, ns))
                {
                    if (item is System.Xml.XmlElement)
                    {
                        string xmlEventNode = RemoveNameSpace(item.OuterXml);
                        stringBuilder.Append(xmlEventNode);
                    }
                }
            }

            // With no matches nothing is wrapped, so EventDetails ends up an empty string rather
            // than an empty EventLog element.
            string concatenatedEvent = stringBuilder.Length > 0 ? beginEventLog + stringBuilder.ToString() + EndEventLog : string.Empty;

            string xmlBase64String = string.Empty;
            if (!string.IsNullOrEmpty(concatenatedEvent))
            {
                xmlBase64String = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(concatenatedEvent));
            }

            jsonString = JsonConvert.SerializeObject(new Events.EventsLegacy()
            {
                EventCategory = Operand,
                DetailContentType = detailsContentType?.ToString(),
                EventDetails = xmlBase64String
            });

            stepResult = jsonString;
            return true;
        }

        /// <summary>
        /// Removes only the exact declaration text, with a leading space and double quotes; a
        /// declaration written any other way stays in place.
        /// </summary>
        private static string RemoveNameSpace(string xml)
        {
            xml = xml.Replace(" xmlns:pldyn=\"http://www.hp.com/schemas/imaging/con/ledm/productlogsdyn/2008/01/16\"", string.Empty);
            xml = xml.Replace(" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\"", string.Empty);
            return xml;
        }
    }
}
