namespace MelteRo.Steps
{
    using System;
    using System.Xml;
    using EapXmlRepository;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    
    internal class PipelineStepXmlToJson : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            stepResult = Pipeline.LastResult;
            // A null LastResult throws here before ValidateInput can report it.
            string input = Pipeline.LastResult.ToString();
            string jsonResult = string.Empty;
            string failureResult;

            if (!ValidateInput(typeof(string), out failureResult))
            {
                stepResult = failureResult;
                AddResultDetails("Validation failed in PipelineStepXmlToJson");
                Log.Info("Validation failed in PipelineStepXmlToJson : " + failureResult);
                return false;
            }

            try
            {
                XmlDocument document;

                // keep the namespace and body tag and select the body element 
                if (Operand == "RemoveNameSpaceWithBody")
                {
                    // remove all NameSpaces from the string
                    var xmlWithoutNamespace = XpathDataExtractor.RemoveAllNamespaces(input);
                    // get the value of the xpath provided
                    var xmlInsideBody = XpathDataExtractor.GetXpathValue(xmlWithoutNamespace, "/Body");
                    // If the Body element is not found, the whole XML with its namespaces removed
                    // is converted instead.
                    document = EapXDocument.CreateXmlDocument(xmlInsideBody ?? xmlWithoutNamespace);
                }
                // Remove namespaces and body tag and select the body element
                else if (Operand == "RemoveNameSpaceWithEnvelope")
                {
                    // remove all NameSpaces from the string
                    var xmlWithoutNamespace = XpathDataExtractor.RemoveAllNamespaces(input);
                    // get the value of the xpath provided
                    var xmlInsideBody = XpathDataExtractor.GetXpathValue(xmlWithoutNamespace, "/Envelope/Body");
                    document = EapXDocument.CreateXmlDocument(xmlInsideBody ?? xmlWithoutNamespace);
                }
                else
                {
                    document = EapXDocument.CreateXmlDocument(input);
                }
                
               // Without omitting the root, the JSON keeps the document's root element name as its
               // top-level property.
               jsonResult = JsonConvert.SerializeXmlNode(document);                

               // Some models are uses the ApplicationId as the DefaultApplication, instead of the GetDefaultApplicationResult.
               // This is to extract the right ApplicationId from the original string.
               if(Pipeline.ConfigItemRequest.ConfigItemId.Equals("DefaultApplication"))
               {
                    // When a GetDefaultApplicationResponse wrapper exists, only its contents are
                    // kept, and its result property is renamed to ApplicationId.
                    var result = JObject.Parse(jsonResult)?.SelectToken("GetDefaultApplicationResponse")?.ToString();
                    if (string.IsNullOrEmpty(result))
                    {
                        // Without the wrapper, any remaining text occurrence of the response name
                        // is renamed instead.
                        jsonResult = jsonResult.Replace("GetDefaultApplicationResponse", "ApplicationId");
                    }
                    else
                    {
                        jsonResult = result.Replace("GetDefaultApplicationResult", "ApplicationId");
                    }
               }
               Log.Debug("Xml successfully converted to json");
            }
            // serialization of xml, with missing tag value
            // returns Json serialization exception
            catch (JsonSerializationException jsonException)
            {
                AddResultDetails("Failed while serializing the xml");
                Log.Info("Failed while serializing the xml" + jsonException.Message);
                // Rethrowing through the variable resets the stack trace to this line.
                throw jsonException;
            }
            catch (Exception exception)
            {
                AddResultDetails("Failed while converting from XML to json");
                Log.Info("Not able to convert xml to json " + exception.Message);
                throw exception;
            }

            stepResult = jsonResult;
            return true;
        }

    }
}
