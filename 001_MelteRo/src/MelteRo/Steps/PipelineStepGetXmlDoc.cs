/*
 * Looks up a named XDocument in the pipeline's XmlDocDictionary, where the create step stores
 * documents. Returns it as the document object, or as its XML text when the step's Operand is
 * "ReturnAsString".
 */
using System.Xml.Linq;

using MelteRo.Pipes;

namespace MelteRo.Steps
{
    class PipelineStepGetXmlDoc : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object tempXmlDocName;
            Pipeline.Parameters.TryGetValue("xmlDocName", out tempXmlDocName);

            // A missing xmlDocName fails the step with "ERROR".
            if (tempXmlDocName == null)
            {
                var resultMessage = string.Format("PipelineStep GetXmlDoc missing parameter: {0}", "xmlDocName");
                Log.Error(resultMessage); 
                AddResultDetails (resultMessage);
                stepResult = "ERROR";
                return false;
            }

            string xmlDocName = (string)tempXmlDocName;
            XDocument xmlDoc = null;
            Pipeline.XmlDocDictionary.TryGetValue(xmlDocName, out xmlDoc);

            if (Operand == "ReturnAsString")
            {
                // XDocument.ToString() returns indented markup without the XML declaration.
                stepResult = xmlDoc.ToString();
                Log.DebugFormat("  PipelineStep #{0} GetXmlDoc returned doc {1} as a string = {2}", Pipeline.ExecuteNextOrderNumber, xmlDocName, xmlDoc);
            }
            else 
            {
                stepResult = xmlDoc;
                Log.DebugFormat("  PipelineStep #{0} GetXmlDoc returned doc {1}.", Pipeline.ExecuteNextOrderNumber, xmlDocName);
            }            
 
            return true;
        }

    }
}
