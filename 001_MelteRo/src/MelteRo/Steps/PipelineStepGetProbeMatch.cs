/*
 * Queries the device through NetworkManager for probe-match XML responses, picks the one whose
 * UUID equals the connected device's LedmPrefixUUID, and returns the text at the xpath parameter
 * from it. All settings come from pipeline parameters, and port must be an integer string. When no
 * response matches, the returnNullAs parameter decides the outcome: throw item-not-supported, mark
 * the pipeline Failed/ValueNotPresent, or succeed with an empty string. An XmlRestSettingException
 * from the query is either swallowed under IgnoreExceptions or turned into a failed step.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using MelteRo.Pipes;
using EapNetworkLib;
using System.Text.RegularExpressions;

namespace MelteRo.Steps
{
    class PipelineStepGetProbeMatch : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {

            object tempUrl;
            Pipeline.Parameters.TryGetValue("url", out tempUrl);
            object tempPort;
            Pipeline.Parameters.TryGetValue("port", out tempPort);
            object tempScheme;
            Pipeline.Parameters.TryGetValue("scheme", out tempScheme);
            object tempXPath;
            Pipeline.Parameters.TryGetValue("xpath", out tempXPath);
            object tempGetTicket;
            Pipeline.Parameters.TryGetValue("getTicket", out tempGetTicket); 

            object tempContentTypeHeader;
            Pipeline.Parameters.TryGetValue("contentTypeHeader", out tempContentTypeHeader);
            object tempReturnNullAs;
            Pipeline.Parameters.TryGetValue("returnNullAs", out tempReturnNullAs);
            object tempSelectorName;
            Pipeline.Parameters.TryGetValue("selectorName", out tempSelectorName);
            object tempSelectorValue;
            Pipeline.Parameters.TryGetValue("selectorValue", out tempSelectorValue);
            object tempGetXPath;
            Pipeline.Parameters.TryGetValue("getXPath", out tempGetXPath);

            string url;
            string contentTypeHeader = null;
            string returnNulAs = null;
            var selectorValue = (string)tempSelectorValue;

            url = (string)tempUrl;
            var xpath = (string)tempXPath;
            var scheme = (string)tempScheme;
            var selectorName = (string)tempSelectorName;

            int port;


            if (tempContentTypeHeader != null)
            {
                contentTypeHeader = (string)tempContentTypeHeader;
            }

            if (tempReturnNullAs != null)
            {
                returnNulAs = (string)tempReturnNullAs;
            }


            // A missing port parameter casts to null, which TryParse rejects, so both absence and
            // non-numeric text throw here; this happens before the try block, so the catch below
            // does not handle it.
            if (!int.TryParse((string)tempPort, out port))
            {
                throw new XmlRestSettingException("Invalid integer string (" + tempPort + ")");
            }

            try
            {
                var getTicket = (string)tempGetTicket;
                // getTicket, contentTypeHeader, selectorName and selectorValue are passed on as
                // read and may each be null.
                Collection<XDocument> probeMatchCollection = NetworkManager.GetProbeMatchValue(Pipeline, url, port, scheme, getTicket, xpath, contentTypeHeader, selectorName, selectorValue);
                stepResult = GetMatchingProbematch(Pipeline, xpath, probeMatchCollection);


                if (stepResult == null)
                {
                    // EapItemNotSupportedException is not the caught exception type, so it leaves
                    // this step and reaches the caller.
                    if (returnNulAs == "ItemNotSupported")
                    {
                        Log.DebugFormat("  PipelineStep #{0} ProbeMatch raw: {1} ({2}) = {3}-{4}", Pipeline.ExecuteNextOrderNumber, url, xpath, Pipeline.Result, Pipeline.ResultReason);
                        throw new EapItemNotSupportedException();
                    }
                    // This branch fails the step with stepResult still null and records the
                    // failure on the pipeline's Result and ResultReason.
                    if (returnNulAs == "FailedValueNotPresent")
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotPresent;
                        string resultMessage = string.Format("  PipelineStep #{0} ProbeMatch raw: {1} ({2}) = {3}-{4}", Pipeline.ExecuteNextOrderNumber, url, xpath, Pipeline.Result, Pipeline.ResultReason);
                        Log.DebugFormat(resultMessage);
                        AddResultDetails(resultMessage);
                        return false;
                    }
                    // Any other returnNullAs value, including none at all, turns a missing match
                    // into a successful empty result.
                    stepResult = string.Empty;
                }
                Log.DebugFormat("  PipelineStep #{0} ProbeMatch raw: {1} ({2})", Pipeline.ExecuteNextOrderNumber, url, xpath);
                return true;
            }
            catch (XmlRestSettingException ex)
            {

                // With IgnoreExceptions set, the failure is hidden: the step succeeds with an
                // empty result and sets ConditionCode true.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} ProbeMatch ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                // The inner exception's message is preferred when one is present, so the logged
                // text names the underlying cause.
                var resultMessage = string.Format("ProbeMatch failed: {0}", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                stepResult = resultMessage;
                Pipeline.ConditionCode = false;
                Log.Error(resultMessage); 
                AddResultDetails (resultMessage);
                return false;              
            }
        }

        /// <summary>
       /// This method will return the matching probematch from the collection
       /// </summary>
       /// <param name="pipeline"></param>
       /// <param name="xpath"></param>
       /// <param name="probeMatchCollection"></param>
       /// <returns></returns>
        private string GetMatchingProbematch(IPipeline pipeline, string xpath, Collection<XDocument> probeMatchCollection) 
       {
           // Returns null when the collection is null, is empty, or holds no response for the
           // connected device.
           if (probeMatchCollection != null)
            {

               foreach (var response in probeMatchCollection)  
                {
                    // The local-name() test matches a UUID element in any namespace and at any
                    // depth.
                    string uuid = NetworkManager.GetNodeValue(
         response, "//*[local-name() = 'UUID']");

                    // Only the first GUID-shaped substring is kept, so a UUID with a prefix in
                    // front of the GUID compares as the bare GUID; values without that pattern are
                    // compared as they stand.
                    Match _ledmPrefixUUIDMatch = Regex.Match(uuid ?? string.Empty, "([A-F0-9a-f]{8}-[A-F0-9a-f]{4}-[A-F0-9a-f]{4}-[A-F0-9a-f]{4}-[A-F0-9a-f]{12})");
                    if (_ledmPrefixUUIDMatch.Success)
                    {
                        uuid = _ledmPrefixUUIDMatch.Value;
                    }

                    // The comparison is ordinal and case-sensitive, and the first matching
                    // response wins.
                    if (uuid != null && uuid == pipeline.Access.PcConnectedAccess.LedmPrefixUUID)
                    {
                        return NetworkManager.GetNodeValue(response, xpath);
                    }
                }
            }
            return null;
        }
            
    }
}
