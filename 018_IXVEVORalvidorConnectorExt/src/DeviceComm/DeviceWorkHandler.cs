/*
 * Handles device work requests arriving from the cloud proxy. It reads the operation type from
 * correlation data and normalises the request: it swaps a cloud device id for the locally stored
 * identifier and converts config payloads. It then passes the request to the device work executor
 * unless addressing is still empty. When correlation data holds an InstantOnDNSPreference entry,
 * it checks the device announcement settings in the response and may send a second set request
 * through the same executor. It then posts a server log summarising each item. Failures become an
 * Internal response, and the finally block always posts the result, with IP addresses suppressed
 * as cloudProxyData requires.
 */
using MelteRo;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeviceRequest = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceRequest;
using DeviceResponse = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceResponse;
using ConfigItem = IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItem;
using DeviceResultReason = IXVEVO.Ralvidor.Common.Plugins.DeviceResultReason;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class DeviceWorkHandler : WorkHandler<DeviceRequest, DeviceResponse>
    {
        private readonly IDeviceWorkExecutor deviceWorkExecutor;
        private readonly IDeviceAnnouncementUtility deviceAnnouncementUtility;
        /// <summary>
        /// Static, so one tracer is shared by every handler instance.
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer("DeviceWorkHandler", typeof(DeviceWorkHandler));
        private readonly ICloudProxyData cloudProxyData;
        private IDeviceDS deviceDS;

        public DeviceWorkHandler(IWorkResultResponder workResultResponder, IDeviceWorkExecutor deviceWorkExecutor, ICloudProxyData cloudProxyData, IDeviceAnnouncementUtility deviceAnnouncementUtility, IDeviceDS deviceDS)
            : base(workResultResponder)
        {
            Guard.ArgumentNotNull(deviceWorkExecutor, "deviceWorkExecutor");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(deviceDS, "deviceDS");
            this.deviceWorkExecutor = deviceWorkExecutor;
            this.cloudProxyData = cloudProxyData;
            this.deviceAnnouncementUtility = deviceAnnouncementUtility;
            this.deviceDS = deviceDS;
        }

        protected override async Task HandleAsync(IDictionary<string, string> correlationData, DeviceRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");
            // TryGetValue overwrites this initial empty string with null when the key is absent,
            // which is why the checks below test for null before comparing.
            string operationType = string.Empty;
            // Use correlationData["OperationType"] rather than request["OperationType"] to prevent user spoofing.
            // OperationType should only be sent from the trusted cloud proxy
            correlationData.TryGetValue("OperationType", out operationType);

            var response = new DeviceResponse();
            try
            {
                // For CloneToPolicy the identifier is always replaced by the local one, even when
                // the incoming addressing is already filled in.
                if (operationType != null && string.Equals(operationType, "CloneToPolicy", StringComparison.OrdinalIgnoreCase))
                {
                    DSDevice localDevice = null;
                    localDevice = this.deviceDS.GetDeviceByCloudId(request.DeviceIdentifier.DeviceIdentity.DeviceId.Value);
                    if (localDevice == null)
                    {
                        // Without a local match the request stops here, but the finally block
                        // still runs and posts the new DeviceResponse, whose State was never set.
                        return;
                    }

                    request.DeviceIdentifier = localDevice.ToDeviceIdentifier();
                }
                else if ((operationType != null) && (string.Equals(operationType, "DeviceConfig", StringComparison.OrdinalIgnoreCase)))
                {
                    request.ConvertJArraysToListOfObjects();
                    request.ConvertObjectsToDictionaries();
                }

                // This second lookup handles any other operation type whose identifier carries a
                // device id but no addressing. Without a device id the request falls through
                // unchanged.
                if (CommunicationHelper.HasEmptyAddressing(request?.DeviceIdentifier))
                {
                    if (CommunicationHelper.HasDeviceId(request?.DeviceIdentifier))
                    {
                        DSDevice localDevice = null;
                        localDevice = this.deviceDS.GetDeviceByCloudId(request.DeviceIdentifier.DeviceIdentity.DeviceId.Value);
                        if (localDevice == null)
                        {
                            return;
                        }

                        request.DeviceIdentifier = localDevice.ToDeviceIdentifier();
                    }
                }

                // This check runs again after the lookups, because the local device may also lack
                // addressing or there may be no device id at all. In either case the executor is
                // never called.
                if (CommunicationHelper.HasEmptyAddressing(request?.DeviceIdentifier))
                {
                    response.State = new State()
                    {
                        Result = "InvalidAddressing",
                        Reason = DeviceResultReason.InvalidDeviceIdentifier.ToString()
                    };
                }
                else
                {
                    // The executor's response replaces the empty one, and its State and
                    // ConfigItems drive the announcement step below.
                    response = await this.deviceWorkExecutor.PerformDeviceWorkAsync(request, cancelToken);
                }

                // The mere presence of this key turns on the announcement follow-up, whatever its
                // value; the value only chooses the DNS preference below.
                if (correlationData.ContainsKey("InstantOnDNSPreference"))
                {
                    bool isDeviceAnnouncementEnableAlreadySet = false;
                    bool isDeviceAnnouncementConfigServerAlreadySet = false;
                    var statusBuilder = new StringBuilder();
                    // Defaults that stay "Unknown" unless an item of the same name reports a
                    // state. Item names other than these two add extra keys rather than replacing
                    // them.
                    var summaryDataForServerLog = new Dictionary<string, string>()
                    {
                        { "DeviceAnnouncementEnable_Result", "Unknown" },
                        { "DeviceAnnouncementEnable_Reason", "Unknown" },
                        { "DeviceAnnouncementConfigServer_Result", "Unknown" },
                        { "DeviceAnnouncementConfigServer_Reason", "Unknown" }
                    };
                    // These defaults are what gets logged when CheckDeviceResponse rejects the
                    // response.
                    var overallResult = "Failed";
                    var messageKey = "DAGetOperationFailed";

                    if (this.deviceAnnouncementUtility.CheckDeviceResponse(response))
                    {
                        // Only the text "true", in any letter case, counts as preferring customer
                        // DNS; any other value means the IP is looked up.
                        bool isCustomerDNSPreferred = correlationData["InstantOnDNSPreference"].Equals("true", StringComparison.OrdinalIgnoreCase);
                        var deviceAnnouncementState = response.ConfigItems.FirstOrDefault(x => x.Name == "DeviceAnnouncementEnable")?.Value.ToString();
                        var configServer = response.ConfigItems.FirstOrDefault(x => x.Name == "DeviceAnnouncementConfigServer")?.Value.ToString();

                        // With customer DNS preferred no lookup is made and the result is the
                        // empty string. Otherwise the lookup may return null, which is treated as
                        // failure.
                        string ipAddressResult = isCustomerDNSPreferred ? string.Empty : await this.deviceAnnouncementUtility.GetJamcIPAsync(request?.DeviceIdentifier?.Addressing);
                        statusBuilder.Append("Customer DNS Preference=" + isCustomerDNSPreferred.ToString());
                        // The mapping is null to JAMCIPResolutionFailed, "" to JAMCIPToBeCleared,
                        // and any other string to JAMCIPResolutionSuccessfull. For example, with
                        // customer DNS preferred the result is "" and gives JAMCIPToBeCleared.
                        overallResult = ipAddressResult == null ? "JAMCIPResolutionFailed" : (ipAddressResult == string.Empty ? "JAMCIPToBeCleared" : "JAMCIPResolutionSuccessfull");
                        if (deviceAnnouncementState != null && deviceAnnouncementState.Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                        {
                            isDeviceAnnouncementEnableAlreadySet = true;
                        }

                        // This uses an exact ordinal string match. When customer DNS is preferred
                        // the IP is "", so the server counts as already set only if the device
                        // reports an empty config server.
                        if (configServer != null && ipAddressResult != null && ipAddressResult.Equals(configServer))
                        {
                            isDeviceAnnouncementConfigServerAlreadySet = true;
                        }

                        // Only when both settings already match is the second device call skipped
                        // and the result reported as Success.
                        if (isDeviceAnnouncementEnableAlreadySet && isDeviceAnnouncementConfigServerAlreadySet)
                        {
                            summaryDataForServerLog["DeviceAnnouncementEnable_Result"] = "Success";
                            summaryDataForServerLog["DeviceAnnouncementEnable_Reason"] = "AlreadySet";
                            summaryDataForServerLog["DeviceAnnouncementConfigServer_Result"] = "Success";
                            summaryDataForServerLog["DeviceAnnouncementConfigServer_Reason"] = "AlreadySet";
                            messageKey = "DAOperationComplete";
                            overallResult = "Success";
                        }
                        else
                        {
                            // The set items are built from the same ipAddressResult, which may be
                            // null or empty here.
                            IList<ConfigItem> setConfigs = this.deviceAnnouncementUtility.CreateInstantOnSetConfigItems(ipAddressResult);
                            if (setConfigs != null && setConfigs.Any())
                            {
                                // The original request is reused with its config items replaced.
                                // Its response overwrites the first one, so the set response, not
                                // the get response, is the one posted at the end.
                                request.ConfigItems = setConfigs;
                                response = await this.deviceWorkExecutor.PerformDeviceWorkAsync(request, cancelToken);
                                // The overall result becomes whatever state the device reported
                                // for the set request.
                                overallResult = response.State.Result;

                                // Each returned item writes keys such as
                                // DeviceAnnouncementEnable_Result, overwriting the "Unknown"
                                // defaults.
                                foreach (var item in response?.ConfigItems)
                                {
                                    summaryDataForServerLog[$"{item.Name}_Result"] = item.State?.Result;
                                    summaryDataForServerLog[$"{item.Name}_Reason"] = item.State?.Reason;
                                }

                                messageKey = "DAOperationComplete";
                            }
                            else
                            {
                                // With no set items, each item of the get response is relabelled
                                // as a Set operation and logged as failed with reason
                                // JAMCIPResolutionFailed. The relabelled get response is what gets
                                // posted.
                                overallResult = "Failed";
                                foreach (var item in response?.ConfigItems)
                                {
                                    item.Operation = DeviceItemOperation.Set;
                                    summaryDataForServerLog[$"{item.Name}_Result"] = DeviceResultStatus.Failure.ToString();
                                    summaryDataForServerLog[$"{item.Name}_Reason"] = "JAMCIPResolutionFailed";
                                }

                                messageKey = "DAOperationFailed";
                            }
                        }
                    }
                    else
                    {
                        // On this path the check failed, so item states are copied as reported,
                        // unnamed items are skipped, and the result stays Failed with
                        // DAGetOperationFailed.
                        foreach (var item in response.ConfigItems)
                        {
                            if (item.Name != null)
                            {
                                summaryDataForServerLog[$"{item.Name}_Result"] = item.State?.Result;
                                summaryDataForServerLog[$"{item.Name}_Reason"] = item.State?.Reason;
                            }
                        }
                    }

                    // The status text is only filled in when the response check passed; otherwise
                    // the log carries an empty status.
                    var serverLog = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("IOH1", statusBuilder.ToString(), messageKey, overallResult, request.DeviceIdentifier);
                    foreach (var item in summaryDataForServerLog)
                    {
                        serverLog.AddCustomData(item.Key, item.Value);
                    }

                    this.PostServerLogByDescriptor(correlationData, serverLog);
                }
            }
            catch (Exception ex)
            {
                // For an aggregate, each non-null inner message is traced instead of the
                // aggregate's own message.
                if (ex is AggregateException)
                {
                    var aggEx = ex as AggregateException;
                    foreach (var innerEx in aggEx.InnerExceptions)
                    {
                        if (innerEx != null)
                        {
                            tracer.ErrorMsg("Error in DeviceWorkHandler " + innerEx.Message);
                        }
                    }
                }
                else
                {
                    tracer.ErrorMsg("Error in DeviceWorkHandler " + ex.Message);
                }

                // Any partial response, including one from the set call, is discarded, so the
                // posted state is always Internal with reason InternalException.
                response = new DeviceResponse()
                {
                    State = new State()
                    {
                        Result = "Internal",
                        Reason = DeviceResultReason.InternalException.ToString()
                    }
                };
            }
            finally
            {
                var deviceId = string.Empty;
                // The identifier may already have been replaced by the local one, so the trace
                // shows the device id after that replacement. An empty string is used when any
                // link in the chain is null.
                if (request.DeviceIdentifier?.DeviceIdentity?.DeviceId != null)
                {
                    deviceId = request.DeviceIdentifier.DeviceIdentity.DeviceId.ToString();
                }

                tracer.InfoMsg("PostResult for device=" + deviceId + " with DeviceResultCode=" + response?.State?.Result +
                    " DeviceResultReason=" + response?.State?.Reason);

                // A Descriptor entry selects the overload that posts to that descriptor; otherwise
                // the result is posted using the correlation data alone.
                if (correlationData.ContainsKey("Descriptor"))
                {
                    this.PostResult(correlationData["Descriptor"], correlationData, response.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed));
                }
                else
                {
                    this.PostResult(correlationData, response.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed));
                }

                tracer.DebugMsg("Finish Post from DeviceWorkHandler!");
            }
        }

        /// <summary>
        /// Reports Device as the work type to the base WorkHandler.
        /// </summary>
        public override WorkType WorkType
        {
            get { return WorkType.Device; }
        }
    }
}
