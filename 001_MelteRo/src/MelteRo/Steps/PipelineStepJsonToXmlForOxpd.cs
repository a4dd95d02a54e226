namespace MelteRo.Steps
{
    using EapXmlRepository;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Xml;

    /// <summary>
    /// This class provides a PipelineStep implementation to set the NameSpace for the XML Node.
    /// </summary>
    internal class PipelineStepJsonToXmlForOxpd : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            stepResult = Pipeline.LastResult;
            // Required input could be null here.
            string input = Pipeline.LastResult?.ToString();

            // Empty input is passed through unchanged as a success, without validation.
            if(string.IsNullOrEmpty(Pipeline.LastResult?.ToString()))
            {
                return true;
            }

            string failureResult;
            if (!ValidateInput(typeof(string), out failureResult))
            {
                stepResult = failureResult;
                return false;
            }

            try
            {
                XmlNodeList Nodes = null;
                string nameSpace = string.Empty;
                string attributeName;
                string attributeValue = string.Empty;

                object nameSpaceObject;
                Pipeline.Parameters.TryGetValue("NameSpace", out nameSpaceObject);
                //// We recieve the complete 'key=value' in Namespace parameter, however, we need to split it to extract the 'key'.
                nameSpace = nameSpaceObject != null ? nameSpaceObject.ToString() : @"xmlns=http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14";
                // Store the 'key' part in 'attributeName'.
                attributeName = nameSpace.Split('=')[0];
                // Store the 'value' part in 'attributeValue'.
                attributeValue = nameSpace.Split('=')[1];

                // Operand will tell us the node for which we want to set NameSpace.
                if (Operand != null)
                {
                    // A single-element JSON array is unwrapped into a bare object, but more than
                    // one element fails to parse.
                    input = input.TrimStart('[').TrimEnd(']');
                    var intermediateString = JObject.Parse(input).SelectToken(Operand);
                    // Operand is used both as the JSON key and as the element name, so it must be
                    // a valid XML name.
                    input = JsonConvert.DeserializeXmlNode("{" + Operand + ":" + intermediateString + "}", "Root").InnerXml;
                    XmlDocument doc = EapXDocument.CreateXmlDocument(input);

                    // Select all nodes with the tag as 'Operand'.
                    Nodes = doc.SelectNodes("//" + Operand);

                    // Adding the attribute to all the nodes.
                    for (int i = 0; i < Nodes.Count; i++)
                    {
                        XmlNode node = Nodes[i];
                        XmlAttribute attribute = doc.CreateAttribute(attributeName);
                        attribute.InnerText = attributeValue;
                        node.Attributes.Append(attribute);
                    }

                    // Only the inner XML of the "Root" wrapper is returned.
                    input = doc.DocumentElement.InnerXml;

                    Log.Debug("Json successfully converted to xml");
                }
                else
                {
                    stepResult = "ERROR_NULL_OPERAND";
                    string errormessage = string.Format("PipelineStepJsonToXmlForOxpd operand is null. Input Validation failed.");
                    Log.Info(errormessage);
                    AddResultDetails(errormessage);
                    return false;
                }
            }
            // Ignore EapXmlException and let it be thrown to base class
            catch (EapXmlException eapException)
            {
                AddingExceptionToResultDetails(eapException);
                Log.Info("Caught EapXmlException from PipelineStepJsonToXmlForOxpd: " + eapException.Message);
                throw eapException;
            }
            catch (Exception exception)
            {
                AddingExceptionToResultDetails(exception);
                Log.Info("Not able to create xml ticket from PipelineStepJsonToXmlForOxpd: " + exception.Message);
                throw exception;
            }

            stepResult = input;
            return true;
        }
    }
}
