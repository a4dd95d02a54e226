/*
 * Resolves a device service URL from the device's service-discovery document and stores it in the
 * pipeline parameter 'url' for later steps. The 'serviceUrlPath' parameter names a service and a
 * link relation. The discovery JSON is read from a per-address cache in EapDeviceManager, or
 * fetched from /cdm/servicesDiscovery and then persisted. JSONPath queries pick the matching
 * service entries; the highest version wins when there are several, and that entry's link href (or
 * hrefTemplate) becomes the URL. A missing service is reported as not supported, as Failed, or as
 * a plain false, depending on 'returnNullAs'.
 */
using System.Linq;
using McoTranslation.Message;
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelteRo.Pipes;
using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// Represents the GetCdmSupportOperation  pipeline step.
    /// </summary>
    internal class PipelineStepGetCdmUrl : PipelineStep
    {
        /// <summary>
        /// Left null, JsonRest falls back to the step's NetworkManager, so assigning it replaces
        /// the transport used for the discovery request.
        /// </summary>
        private INetworkManagerJsonRest jsonRest;

        internal INetworkManagerJsonRest JsonRest
        {
            private get { return this.jsonRest ?? NetworkManager; }
            set { this.jsonRest = value; }
        }

        /// <summary>
        /// Suffix of the EapDeviceManager cache key. It is combined with the host address so each
        /// device keeps its own cached discovery document.
        /// </summary>
        internal const string ServicesDiscovery = "servicesDiscovery";
        internal const string CdmServicesDiscoveryUrl = "/cdm/servicesDiscovery";

        protected override bool Execute(out object stepResult)
        {
            string serviceGun = string.Empty;
            string serviceRel = string.Empty;

            String serviceGunCompare = string.Empty;
            String relCompare = string.Empty;
            string returnStringAs = string.Empty;
            string ServiceHrefTemplateRel = string.Empty;
            


            String serviceUrlPath;

            object serivceUrlPathValue;
            Pipeline.Parameters.TryGetValue("serviceUrlPath", out serivceUrlPathValue);
            object OperandReturnNullAs;
            Pipeline.Parameters.TryGetValue("returnNullAs", out OperandReturnNullAs);


            // Direct cast: a non-string value in this parameter throws InvalidCastException
            // outside the try block.
            serviceUrlPath = (string)serivceUrlPathValue;
            if(OperandReturnNullAs != null)
                    returnStringAs = (string)OperandReturnNullAs;
               
            // The path must have exactly two dot-separated parts. For example, "svc.rel" yields
            // service "svc" and relation "rel"; an empty value or "a.b.c" is rejected.
            if (string.IsNullOrEmpty(serviceUrlPath) || serviceUrlPath.Split('.').Length != 2)
            {
                object param;
                // If a 'url' parameter is already present, a bad or absent path is tolerated and
                // the step succeeds with an empty result.
                if (Pipeline.Parameters.TryGetValue("url", out param))
                {
                    stepResult = string.Empty;

                    return true;
                }
                else
                {
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;

                    if (string.IsNullOrEmpty(serviceUrlPath))
                        Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'serviceUrlPath'");
                    else if (serviceUrlPath.Split('.').Length != 2)
                        Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Required parameter 'serviceUrlPath' is not in right format");

                    stepResult = string.Empty;

                    Log.Warn("src=StepGetCdmUrl" + " method=Execute" + " address=" + Pipeline.Access.Address + " item=" + Pipeline.ConfigItemRequest.ConfigItemId + " message=Item definition is missing required parameter 'serviceUrlPath'.");

                    return false;
                }
            }
            else
            {
                serviceGun = serviceUrlPath.Split('.')[0];
                serviceRel = serviceUrlPath.Split('.')[1];
            }

            try
            {
                DeviceAddress devAddr = new DeviceAddress { HostAddress = Pipeline.Access.Address};
                // Cache lookup keyed by host address plus ServicesDiscovery; a hit skips the
                // network request.
                var savedServiceData = EapDeviceManager.Instance.GetSavedData(EapDeviceManager.GetCompositeKey(devAddr.HostAddress, ServicesDiscovery)) as JToken;
                if (savedServiceData == null)
                {
                    Pipeline.Parameters["useNullUrl"] = CdmServicesDiscoveryUrl;
                    // An empty JsonPath asks for the whole discovery document rather than one
                    // value.
                    savedServiceData = (JToken)JsonRest.GetJsonRestValue(Pipeline, CdmServicesDiscoveryUrl, new JsonSelectionParams { JsonPath = "" }, null, null);
                    // Only a non-null response is persisted, so a failed fetch is attempted again
                    // on the next run.
                    if (savedServiceData != null)
                        EapDeviceManager.Instance.SetPersistedData(EapDeviceManager.GetCompositeKey(devAddr.HostAddress, ServicesDiscovery), savedServiceData, null);
                }

                // Matches service entries whose serviceGun is the fixed prefix, then the requested
                // service name, then a numeric version suffix.
                serviceGunCompare = string.Format("services[?(@.serviceGun =~ /^com.hp.cdm.service.{0}.version.\\d+$/)]", serviceGun);
                // Within one service entry, these two paths select the href or the hrefTemplate of
                // the link whose rel equals the requested relation.
                relCompare = string.Format("links[?(@.rel == '{0}')].href", serviceRel);
                ServiceHrefTemplateRel = string.Format("links[?(@.rel == '{0}')].hrefTemplate", serviceRel);

                // An empty cached or fetched document is treated as discovery being unavailable
                // and is reported as not supported.
                if (string.IsNullOrEmpty(savedServiceData?.ToString()))
                {
                    string message = String.Format("  PipelineStep #{0} GetCdmUrl : {1}  = {2}-{3}",
                    this.Pipeline.ExecuteNextOrderNumber,
                    serviceGunCompare,
                    this.Pipeline.Result,
                    this.Pipeline.ResultReason);
                Log.Debug(message);
                AddResultDetails("Couldn't find value from servicesDiscovery url, so returning as NotSupported");
                throw new EapItemNotSupportedException();
                }
                

                // Re-parsing the text as a JObject requires the document root to be an object.
                // Otherwise a JsonException reaches the catch below.
                var jsonIn = JObject.Parse(savedServiceData.ToString());
                var nodes = jsonIn.SelectTokens(serviceGunCompare).ToList();

                if (nodes.Count < 1)
                {
                    Log.InfoFormat("PipelineStep #{0} GetCdmUrl: Couldn't find ServiceGun '{1}' from ServicesDiscovery for CI:{2} ", this.Pipeline.ExecuteNextOrderNumber, serviceGunCompare,this.Pipeline.ConfigItemRequest.ConfigItemId);
                    // returnNullAs decides how a missing service ends the step. "ItemNotSupported"
                    // throws, "FailedValueNotPresent" sets Failed/ValueNotPresent, and any other
                    // value returns false with a details entry.
                    if (returnStringAs == "ItemNotSupported")
                    {
                        this.Pipeline.ResultReason = McoResultReason.NotSupportedByFirmware;
                        string message = String.Format("  PipelineStep #{0} GetCdmUrl : {1}  = {2}-{3}",
                            this.Pipeline.ExecuteNextOrderNumber,
                            serviceGunCompare,
                            this.Pipeline.Result,
                            this.Pipeline.ResultReason);
                        Log.Debug(message);
                        throw new EapItemNotSupportedException();
                    }
                    else if (returnStringAs == "FailedValueNotPresent")
                    {
                        this.Pipeline.Result = McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                        string message = String.Format("  PipelineStep #{0} GetCdmUrl : {1}  = {2}-{3}",
                       this.Pipeline.ExecuteNextOrderNumber,
                         serviceGunCompare,
                   this.Pipeline.Result,
                                 this.Pipeline.ResultReason);
                        Log.Debug(message);
                        AddResultDetails(message);
                        stepResult = string.Empty;
                        return false;
                    }
                    else
                    {
                        stepResult = string.Empty;
                        AddResultDetails(string.Format("Response is null in PipelineStepGetCdmUrl #{0}", this.Pipeline.ExecuteNextOrderNumber));
                        return false;
                    }
                }

                string returnString = string.Empty;
                // Single url found.
                if (nodes.Count == 1)
                {
                    // href is preferred; hrefTemplate is used when href is absent or empty.
                    string href = (string)nodes[0].SelectToken(relCompare);
                    returnString = string.IsNullOrEmpty(href) ? (string)nodes[0].SelectToken(ServiceHrefTemplateRel) : href;
                    Pipeline.Parameters["url"] = returnString;
                }
                // Multiple urls found.
                else
                {
                    // With several versions, the node whose "version" field is highest wins.
                    // A single-part value such as "2" is read as a major version; a node with a
                    // missing or unreadable version is skipped.
                    var max = new Version(0, 0, 0, 0);
                    foreach (var node in nodes)
                    {
                        var versionText = node.SelectToken("version")?.ToString();
                        Version version;
                        int major;
                        // Version.TryParse needs at least major.minor, which is why a bare integer
                        // falls back to int parsing.
                        if (!Version.TryParse(versionText, out version))
                        {
                            if (!int.TryParse(versionText, out major) || major < 0)
                                continue;
                            version = new Version(major, 0);
                        }
                        if (max.CompareTo(version) < 0)
                        {
                            max = version;
                            string relHref = (string)node.SelectToken(relCompare);
                            returnString = string.IsNullOrEmpty(relHref) ? (string)node.SelectToken(ServiceHrefTemplateRel) : relHref;
                            // Parameters['url'] is overwritten at every new maximum, so it ends up
                            // holding the winner's link.
                            Pipeline.Parameters["url"] = returnString;
                        }
                    }
                }

                // Reached when the chosen entry has neither href nor hrefTemplate, or when no
                // node's version beat the starting value.
                if (string.IsNullOrEmpty(returnString))
                {
                    if (this.IgnoreExceptions)
                    {
                        // With IgnoreExceptions an empty URL is not an error: the step succeeds
                        // with the marker 'ResponseAsEmpty' and raises ConditionCode.
                        stepResult = "ResponseAsEmpty";
                        this.Pipeline.ConditionCode = true;
                        Log.DebugFormat("  PipelineStep #{0} GetCdmUrl ignored exception due to Operand=IgnoreExceptions.", this.Pipeline.ExecuteNextOrderNumber);
                        return true;
                    }
                    else
                    {
                        throw new EapItemNotSupportedException();
                    }
                }
                else
                {
                    // The URL travels through Parameters['url']. The step result passes the
                    // previous step's result through unchanged.
                    stepResult = this.Pipeline.LastResult;
                    return true;
                }
            }
            catch (JsonException e)
            {
                // Any Json.NET error from parsing or selecting is turned into not supported. This
                // includes SelectToken finding several links where one token is expected.
                Log.Error($"JsonRest.GetCdmUrl failed to select token {relCompare} with exception message = {e.Message} and type = {e.GetType()}");
                AddResultDetails("Exception while parsing, in GetCdmUrl pipelinestep");
                throw new EapItemNotSupportedException();
            }
        }
    }
}
