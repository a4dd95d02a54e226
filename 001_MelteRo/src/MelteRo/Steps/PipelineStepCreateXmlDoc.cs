/*
 * Creates an empty XDocument whose root element is named by the xmlDocRootTag parameter and
 * registers it in the pipeline's XmlDocDictionary under xmlDocName, so later steps can add
 * children to it or fetch it by that name. Both parameters are required, and either one missing
 * fails the step with "ERROR".
 */
using System.Xml.Linq;

using MelteRo.Pipes;

namespace MelteRo.Steps
{
    class PipelineStepCreateXmlDoc : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object tempXmlDocName;
            Pipeline.Parameters.TryGetValue("xmlDocName", out tempXmlDocName);
            object tempXmlDocRootTag;
            Pipeline.Parameters.TryGetValue("xmlDocRootTag", out tempXmlDocRootTag);

            if (tempXmlDocName == null) 
            {
                var resultMessage = string.Format("PipelineStep CreateXmlDoc missing parameter: {0}", "xmlDocName");
                Log.Error(resultMessage); 
                AddResultDetails (resultMessage);
                stepResult = "ERROR";
                return false;  
            }

            if (tempXmlDocRootTag == null)
            {
                var resultMessage = string.Format("PipelineStep CreateXmlDoc missing parameter: {0}", "xmlDocRootTag");
                Log.Error(resultMessage);
                AddResultDetails(resultMessage); 
                stepResult = "ERROR";
                return false;
            }

            string xmlDocName = (string)tempXmlDocName;
            string xmlDocRootTag = (string)tempXmlDocRootTag;
            // For example, xmlDocRootTag "Settings" yields a document holding only an empty
            // Settings root element.
            var xmlDoc = new XDocument(new XElement(xmlDocRootTag));
            Pipeline.XmlDocDictionary.Add(xmlDocName, xmlDoc);

            Log.DebugFormat("  PipelineStep #{0} CreateXmlDoc created document {1} with root tag {2}.", Pipeline.ExecuteNextOrderNumber, xmlDocName, xmlDocRootTag);

            // The step produces no value of its own, so the previous result passes through to the
            // next step.
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
