/*
 * Two pipeline steps that read and delete IPsec configuration on a device over its raw HTTP
 * interface. PipelineStepGetIPsec builds a resource URL from the url, inputValue and ID parameters
 * according to the pipeline's config item id, fetches it, and maps a 404 response, a null body or
 * an exception onto Pipeline.Result and ResultReason. PipelineStepDeleteIPsec fetches a whole
 * collection, walks its XML entries, and sends an empty-bodied write to "<url>/Config/<id>" for
 * each entry marked custom, or configured by the user in the case of services. Both steps report
 * through the shared Pipeline result fields and AddResultDetails, and on failure they return false
 * rather than throwing.
 */
using System;
using System.Linq;
using System.Xml;
using MelteRo.Pipes;
using EapNetworkLib;
using EapXmlRepository;





namespace MelteRo.Steps
{
    class PipelineStepGetIPsec : PipelineStep
    {

        /// <summary>
        /// Returns true with the response body as stepResult, or false after setting
        /// Pipeline.Result and ResultReason; the config item id alone decides which parameters are
        /// required and how the URL is shaped.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            object url;
            object inputValue;
            object id;
            object returnNullAs;
            string inValue = null;
            string id1 = null;
            string nullassetof = null;
            string result = null;
            string CdmEventsConfigItemId = Pipeline.ConfigItemResponse.ConfigItemId;
            Pipeline.Parameters.TryGetValue("url", out url);
            Pipeline.Parameters.TryGetValue("inputValue", out inputValue);
            Pipeline.Parameters.TryGetValue("ID", out id);
            Pipeline.Parameters.TryGetValue("returnNullAs", out returnNullAs);

            // The url parameter has to be present, because this line runs before the try block,
            // and a missing value is never turned into a result code.
            string strUrl = url.ToString();

            // The "as" casts turn a non-string parameter into null, which the checks below treat
            // the same as a missing value.
            inValue = inputValue as string;
            id1 = id as string;
            if (returnNullAs != null)
            {
                // returnNullAs is cast directly, so when it is present it must be a string.
                nullassetof = (string)returnNullAs;
            }

            try
            {
                if (CdmEventsConfigItemId == "RetrieveOrDeleteIPSecRules")
                {
                    // Rules need only one of the two values. With inValue "Config" or no inValue
                    // the rule is read at "Config/<id>", as DeleteIPsec addresses it; with id1
                    // null this yields a trailing "/".
                    if (null == id1 && null == inValue)
                    {
                        string msg = "Input value is missing";
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotPresent;
                        Log.Error(msg);
                        stepResult = string.Empty;
                        AddResultDetails(msg);
                        return false;
                    }
                    else if (inValue == "Config" || null == inValue)
                    {
                        // Example: with url ".../Rules", ID "7" and no inputValue the request goes
                        // to ".../Rules/Config/7"; in the branch below, any other inputValue such
                        // as "Status" gives ".../Rules/Status" and ID is ignored.
                        strUrl += "/Config/" + id1;
                    }
                    else
                        strUrl += "/" + inValue;

                }
                else if (CdmEventsConfigItemId == "RetrieveOrDeleteIPSecAddressTemplates" || CdmEventsConfigItemId == "RetrieveOrDeleteIPSecServiceTemplates" || CdmEventsConfigItemId == "RetrieveOrDeleteIPSecTemplates" || CdmEventsConfigItemId == "RetrieveOrDeleteIPSecServices")
                {
                    // Templates and services need both values, unlike rules, which need only one.
                    if (null == id1 || null == inValue)
                    {
                        string msg = "Input value is missing";
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotPresent;
                        Log.Error(msg);
                        stepResult = string.Empty;
                        AddResultDetails(msg);
                        return false;
                    }
                    // Example: url ".../AddressTemplates", inputValue "Config" and ID "3" give
                    // ".../AddressTemplates/Config/3".
                    strUrl += "/" + inValue + "/" + id1;
                }
                else
                {
                    // Config item ids outside the five listed ones are rejected before any network
                    // call is made.
                    string msg = "Invalid EapId";
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    Log.Error(msg);
                    stepResult = string.Empty;
                    AddResultDetails(msg);
                    return false;
                }


                // The response carries both the status code and the body, so a 404 can be
                // recognised here without relying on an exception.
                var response = NetworkManager.GetRawData(Pipeline, strUrl);
                result = response.Content;
                // A 404 answer counts as invalid input; a body that merely holds the text "404"
                // does not.
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    stepResult = string.Empty;
                    AddResultDetails(String.Format("Invalid input in PipelineStepGetIPsec"));
                    return false;
                }
                // If result is null
                stepResult = result;
                // A null body is turned into a failure only when returnNullAs is
                // "FailedValueNotPresent" or "ItemNotSupported"; with any other value, or none,
                // the step returns true with a null stepResult.
                if (stepResult == null)
                {
                    //This is the correct way to treat ItemNotSupported values
                    // See if pipeline step wants any other defaults to be set on failure.
                    if (nullassetof == "ItemNotSupported")
                    {
                        PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetIPsec : {1} = {2}-{3}", Pipeline.ExecuteNextOrderNumber, strUrl, Pipeline.Result, Pipeline.ResultReason);
                        throw new EapItemNotSupportedException();
                    }
                    else if (nullassetof == "FailedValueNotPresent")
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotPresent;
                        String msg = String.Format("  PipelineStep #{0} GetIPsec : {1}  = {2}-{3}", Pipeline.ExecuteNextOrderNumber, strUrl, Pipeline.Result, Pipeline.ResultReason);
                        PipelineStep.Log.DebugFormat(msg);
                        AddResultDetails(msg);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // The failure reason is chosen by searching the exception message text:
                // "BadRequest" or "NotFound" map to InvalidInput and anything else maps to
                // Unknown.
                string eMsg = ex.Message;
                AddResultDetails(eMsg);
                Log.Error(eMsg);
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                if (eMsg.Contains("BadRequest") || eMsg.Contains("NotFound"))
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                else
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
            }
            // result is still null here if the exception happened before the body was read, and
            // otherwise holds the fetched body.
            stepResult = result;
            return false;
        }
    }
    class PipelineStepDeleteIPsec : PipelineStep
    {
        /// <summary>
        /// Fetches the collection at url, then deletes each entry of it that the device marks as
        /// custom or user-configured; it returns true with an empty stepResult once the loop
        /// finishes.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            object url;
            string strUrl = null;
            string result = null;
            string CdmEventsConfigItemId = Pipeline.ConfigItemResponse.ConfigItemId;
            Pipeline.Parameters.TryGetValue("url", out url);
            // Unlike the get step, a missing url is not dereferenced here and is passed on to
            // GetRawData as null.
            strUrl = url != null ? url.ToString() : null;

            try
            {
                result = NetworkManager.GetRawData(Pipeline, strUrl).Content;
            }

            catch (Exception ex)
            {
                // An exception message containing "404" counts as the model lacking the feature,
                // so Result becomes Success with NotSupportedByModel, even though the step still
                // returns false.
                if (ex.Message.Contains("404"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.NotSupportedByModel;
                    stepResult = string.Empty;
                    AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                    return false;
                }
                else
                {
                    Log.Debug("Exception while retriving value from device: exception=" + ex.Message);
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
                    stepResult = string.Empty;
                    AddResultDetails(ex.Message);
                    return false;
                }
            }
            XmlDocument xmld;
            // The three prefixes registered below are the ones the XPath queries use for the
            // collection, entry and type elements.
            xmld = EapXmlRepository.EapXDocument.CreateXmlDocument(result);
            XmlNamespaceManager xmldNsMngr = new XmlNamespaceManager(xmld?.NameTable);
            xmldNsMngr.AddNamespace("ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            xmldNsMngr.AddNamespace("ipsecdyn", "http://www.hp.com/schemas/imaging/con/ledm/ipsecdyn/2016/06/01");
            xmldNsMngr.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

            // Each delete id picks its own list path, its type element and its id element. The
            // type text has to equal "custom" exactly and case-sensitively. Example: url
            // ".../PolicyRules" with PolicyRuleID "12" deletes ".../PolicyRules/Config/12".
            if (CdmEventsConfigItemId == "DeleteIPSecRules")
            {
                var xmlNodeList = xmld?.SelectNodes(@"ipsecdyn:PolicyRules/ipsec:PolicyRule", xmldNsMngr);
                foreach (XmlNode node in xmlNodeList)
                {
                    // Each entry must contain both the type element and the id element, because a
                    // missing one makes SelectSingleNode return null and the call on it then
                    // throws out of Execute.
                    if (node.SelectSingleNode("dd:RuleType", xmldNsMngr).InnerXml.Equals("custom"))
                    {
                        string policyRuleid = node.SelectSingleNode("ipsec:PolicyRuleID", xmldNsMngr).InnerXml;
                        string deleteurl = strUrl + "/Config/" + policyRuleid;
                        // DeleteIpsec rethrows, so a failed delete ends the loop with an
                        // exception; entries deleted before it stay deleted.
                        DeleteIpsec(Pipeline, deleteurl);
                    }
                }
            }

            else if (CdmEventsConfigItemId == "DeleteIPSecAddressTemplates")
            {
                var xmlNodeList = xmld?.SelectNodes(@"ipsecdyn:AddressTemplates/ipsec:AddressTemplate", xmldNsMngr);
                foreach (XmlNode node in xmlNodeList)
                {
                    if (node.SelectSingleNode("dd:AddressTemplateType", xmldNsMngr).InnerXml.Equals("custom"))
                    {
                        string policyRuleid = node.SelectSingleNode("ipsec:ID", xmldNsMngr).InnerXml;
                        string deleteurl = strUrl + "/Config/" + policyRuleid;
                        DeleteIpsec(Pipeline, deleteurl);
                    }
                }
            }

            else if (CdmEventsConfigItemId == "DeleteIPSecServiceTemplates")
            {
                var xmlNodeList = xmld?.SelectNodes(@"ipsecdyn:ServiceTemplates/ipsec:ServiceTemplate", xmldNsMngr);
                foreach (XmlNode node in xmlNodeList)
                {
                    if (node.SelectSingleNode("dd:ServiceTemplateType", xmldNsMngr).InnerXml.Equals("custom"))
                    {
                        string policyRuleid = node.SelectSingleNode("ipsec:ID", xmldNsMngr).InnerXml;
                        string deleteurl = strUrl + "/Config/" + policyRuleid;
                        DeleteIpsec(Pipeline, deleteurl);
                    }
                }
            }

            else if (CdmEventsConfigItemId == "DeleteIPSecTemplates")
            {
                var xmlNodeList = xmld?.SelectNodes(@"ipsecdyn:IPsecTemplates/ipsec:IPsecTemplate", xmldNsMngr);
                foreach (XmlNode node in xmlNodeList)
                {
                    if (node.SelectSingleNode("dd:IPsecTemplateType", xmldNsMngr).InnerXml.Equals("custom"))
                    {
                        string policyRuleid = node.SelectSingleNode("ipsec:ID", xmldNsMngr).InnerXml;
                        string deleteurl = strUrl + "/Config/" + policyRuleid;
                        DeleteIpsec(Pipeline, deleteurl);
                    }
                }
            }

            else if (CdmEventsConfigItemId == "DeleteIPSecServices")
            {
                var xmlNodeList = xmld?.SelectNodes(@"ipsecdyn:Services/ipsec:Service", xmldNsMngr);
                foreach (XmlNode node in xmlNodeList)
                {
                    // Services are picked by ConfiguredBy equal to "user" and identified by
                    // dd:ServiceId, not by a type element and ipsec:ID.
                    if (node.SelectSingleNode("ipsec:ConfiguredBy", xmldNsMngr).InnerXml.Equals("user"))
                    {
                        string policyRuleid = node.SelectSingleNode("dd:ServiceId", xmldNsMngr).InnerXml;
                        string deleteurl = strUrl + "/Config/" + policyRuleid;
                        DeleteIpsec(Pipeline, deleteurl);
                    }
                }
            }
            else if(CdmEventsConfigItemId == "DeleteIPSecServicesTemplates")
            {
                // Uses the same paths and filter as the DeleteIPSecServiceTemplates branch, under
                // a different config item id.
                var xmlNodeList = xmld?.SelectNodes(@"ipsecdyn:ServiceTemplates/ipsec:ServiceTemplate", xmldNsMngr);
                foreach (XmlNode node in xmlNodeList)
                {
                    if (node.SelectSingleNode("dd:ServiceTemplateType", xmldNsMngr).InnerXml.Equals("custom"))
                    {
                        string serviceTempid = node.SelectSingleNode("ipsec:ID", xmldNsMngr).InnerXml;
                        string deleteurl = strUrl + "/Config/" + serviceTempid;
                        DeleteIpsec(Pipeline, deleteurl);
                    }
                }
            }

            // A config item id that matches none of the branches deletes nothing and still reports
            // success.
            stepResult = string.Empty;
            return true;
        }

        /// <summary>
        /// Sends an empty body to the entry's URL through SetRawData. Any exception is logged at
        /// debug level and rethrown unchanged to the loop in Execute.
        /// </summary>
        private void DeleteIpsec(IPipeline pipeline, string urlToDelete)
        {
            try
            {
                string putpost = "";
                NetworkManager.SetRawData(Pipeline, urlToDelete, putpost);
            }

            catch (Exception ex)
            {
                Log.Debug("Exception while deleting: " + ex.Message);
                throw;
            }

        }
    }
}
