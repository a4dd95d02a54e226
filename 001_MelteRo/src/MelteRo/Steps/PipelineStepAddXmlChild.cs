/*
 * Appends the pipeline's last result, as an XElement, under the root of an XML document that an
 * earlier step stored by name in the pipeline's XmlDocDictionary, then passes that last result on
 * unchanged. The document must already be registered under the same xmlDocName parameter, for
 * example by the create step.
 */
using System; 
using System.Xml.Linq;

using MelteRo.Pipes;

namespace MelteRo.Steps
{
    class PipelineStepAddXmlChild : PipelineStep 
    {
        protected override bool Execute(out object stepResult)
        {
            try 
            {

                object tempXmlDocName;
                Pipeline.Parameters.TryGetValue("xmlDocName", out tempXmlDocName);
                
                // A missing xmlDocName fails the step with result "ERROR" before any document
                // lookup is tried.
                if (tempXmlDocName == null) 
                {
                    var resultMessage = string.Format("PipelineStep AddXmlChild missing parameter: {0}", "xmlDocName");
                    Log.Error(resultMessage); 
                    AddResultDetails (resultMessage);
                    stepResult = "ERROR";
                    return false;  
                }

                string xmlDocName = (string)tempXmlDocName;
                XDocument xmlDoc = null;
                Pipeline.XmlDocDictionary.TryGetValue(xmlDocName, out xmlDoc);

                var xmlChild = (XElement)Pipeline.LastResult;
                xmlDoc.Root.Add(xmlChild);

                Log.DebugFormat("  PipelineStep #{0} AddXmlChild added {1} to document {2}.", 
                                Pipeline.ExecuteNextOrderNumber, Pipeline.LastResult, xmlDocName);
            }
            catch (ArgumentException)
            {
                // Only an ArgumentException from the add is reported here as an invalid child; any
                // other exception leaves the step and reaches its caller.
                string resultMessage = string.Format("  PipelineStep #{0} AddXmlChild error: {1} is not a valid XDocument child.", 
                                                     Pipeline.ExecuteNextOrderNumber, Pipeline.LastResult);
                Log.Error(resultMessage);
                AddResultDetails (resultMessage);
                stepResult = "ERROR";
                return false;
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
