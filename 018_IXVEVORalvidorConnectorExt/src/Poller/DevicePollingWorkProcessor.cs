/*
 * Runs one overdue device polling work item from start to finish. It loads the device through the
 * utility, sends the device request, and retries on the resolved IPv6 and then IPv4 address when
 * the hostname fails. It then gives the final response to the utility for processing. When the
 * work's correlation data holds the InstantOnDNSPreference key, an extra step checks the two
 * device announcement settings, sends set items when they do not match, and posts an IOHP1 server
 * log. Credential state from the looked-up response is carried onto each new response, and
 * failures or slow runs are reported as server log messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Holds no per-item state in fields; everything for one run lives in locals of
    /// ProcessPollingWorkAsync, and CanHandle decides which work types this processor takes.
    /// </summary>
    public class DevicePollingWorkProcessor : IPollingWorkProcessor
    {
        /// <summary>
        /// One tracer shared by all instances; each trace line carries the device id and polling
        /// work id so lines for different work items can be told apart.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DevicePollingWorkProcessor", typeof(DevicePollingWorkProcessor));

        /// <summary>
        /// Posts server log messages keyed by the work item's correlation data; used for the
        /// DVPOLL6, DVPOLL7, DVPOLL10 and IOHP1 messages.
        /// </summary>
        private readonly DevicePollingWorkResultPoster workResultPoster;
        private readonly IDeviceAnnouncementUtility deviceAnnouncementUtility;
        private readonly IPollingWorkProcessorUtility pollingWorkProcessorUtility;
        /// <summary>
        /// Posts the DPP1 and DPP2 elapsed-time messages wrapped in WorkResult objects, unlike the
        /// other logs, which go through workResultPoster.
        /// </summary>
        private readonly IXVEVO.Ralvidor.Connector.Base.IWorkResultResponder resultResponder;

        /// <summary>
        /// Leaves all four dependency fields null, so the base ProcessPollingWorkAsync cannot do
        /// its work on an instance built this way.
        /// </summary>
        protected DevicePollingWorkProcessor()
        {
        }

        public DevicePollingWorkProcessor(DevicePollingWorkResultPoster workResultPoster, IDeviceAnnouncementUtility deviceAnnouncementUtility, IPollingWorkProcessorUtility pollingWorkProcessorUtility, IWorkResultResponder resultResponder)
        {
            // Each dependency is checked here, so a missing one fails at construction instead of
            // partway through a polling run.
            Guard.ArgumentNotNull(workResultPoster, "workResultPoster");
            Guard.ArgumentNotNull(deviceAnnouncementUtility, "deviceAnnouncementUtility");
            Guard.ArgumentNotNull(pollingWorkProcessorUtility, "pollingWorkProcessorUtility");
            Guard.ArgumentNotNull(resultResponder, "resultResponder");

            this.workResultPoster = workResultPoster;
            this.deviceAnnouncementUtility = deviceAnnouncementUtility;
            this.pollingWorkProcessorUtility = pollingWorkProcessorUtility;
            this.resultResponder = resultResponder;
        }

        /// <summary>
        /// Apart from the null argument check, the whole run sits in one try block, so any
        /// exception, including one from cancelToken, ends as a DVPOLL7 log and the returned task
        /// still completes.
        /// </summary>
        public virtual async Task ProcessPollingWorkAsync(OverdueDevicePollingWork overdueWork, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(overdueWork, "overdueWork");

            Tracer.InfoMsg("Process polling workitem device={0} devicePollingWorkId={1}", overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
            // Checkpoints are read at fixed stages: el1 after the device lookup, el2 after the
            // submit and address retries, el3 after the instant-on step, el4 after final
            // processing, and el5 on the failed-lookup path.
            var stp = Stopwatch.StartNew();

            try
            {
                // A null result, or one without a device, ends the item with only a trace line;
                // nothing is processed and no server log is posted.
                DSDeviceResponseResult deviceResult = await this.pollingWorkProcessorUtility.GetDeviceAsync(overdueWork, cancelToken);
                var el1 = stp.Elapsed;

                if (deviceResult == null || deviceResult.DSDevice == null)
                {
                    Tracer.InfoMsg("Finished - device not in cache, device={0} devicePollingWorkId={1}", overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    return;
                }

                // A failed or canceled lookup is still passed to ProcessDeviceResponse with a
                // context line added, so the failure gets recorded, but no device request is sent.
                if (deviceResult.IsFailedOrCanceledDeviceResponse())
                {
                    var failResponse = AddContextToFailedResponse(deviceResult.InternalDeviceResponse, overdueWork);
                    await this.pollingWorkProcessorUtility.ProcessDeviceResponse(overdueWork, failResponse.Response);
                    var el5 = stp.Elapsed;
                    // Only runs longer than 60 seconds are reported; for example, el1 = 2.5 s and
                    // el5 = 61.0 s posts DPP2, while el5 = 59.9 s posts nothing.
                    if (el5.TotalSeconds > 60)
                    {
                        var logMsg = new ServerLogMessageResponse { ET = "DPP2", DeviceId = overdueWork.DeviceId };
                        logMsg.AddCustomData("elapsed_1", el1.TotalSeconds.ToString());
                        logMsg.AddCustomData("elapsed_5", el5.TotalSeconds.ToString());
                        await this.resultResponder.PostResult(new WorkResult("wr.server_log_msg.default", new Dictionary<string, string>(), logMsg));
                    }

                    return;
                }

                var newDevice = deviceResult.DSDevice;
                // This request object is reused and changed below: the retries replace its
                // addressing and the instant-on step replaces its config items, so later submits
                // go to the last address tried.
                var request = this.pollingWorkProcessorUtility.CreateDeviceRequest(overdueWork, newDevice);
                var deviceHttpResponse = await this.pollingWorkProcessorUtility.SubmitAsync(request, newDevice, overdueWork.CorrelationData, cancelToken);
                var deviceResponse = deviceHttpResponse;

                // Retry with resolved addresses if the request using the hostname failed.
                if (newDevice != null
                    && newDevice.ResolutionAddressMethod == AddressingMethod.HostName
                    &&
                    (HasHostnameFailedResponseState(deviceResponse) || HasHostnameFailedResponseConfigItemsState(deviceResponse)))
                {
                    // Fallback order: IPv6 first when the device has one, then IPv4 when there is
                    // no IPv6, or when the IPv6 retry still failed with HostNameNotFound. A device
                    // with only an IPv4 address gets a single IPv4 retry.
                    Tracer.InfoMsg("hostname=" + deviceResponse.DeviceIdentifier.Addressing.HostName + ", result=" + deviceResponse.State.Result + ", reason=" + deviceResponse.State.Reason + ", msg=Request failed using hostname after model resolution.");

                    if (newDevice.Addressing.IPv6Address != null)
                    {
                        Tracer.InfoMsg("hostname=" + deviceResponse.DeviceIdentifier.Addressing.HostName + ",  ipv6address=" + newDevice.Addressing.IPv6Address + ", result=" + deviceResponse.State.Result + ", reason=" + deviceResponse.State.Reason + ", msg=Attempting IPv6 address after failure with hostname following model resolution.");

                        // Update Hostname with resolved ipv6address. 
                        request.DeviceIdentifier.Addressing = new Addressing { IPv6Address = newDevice.Addressing.IPv6Address };
                        // The retried response replaces the hostname one, so the IPv4 check below
                        // tests the IPv6 outcome, not the original failure.
                        deviceHttpResponse = await this.pollingWorkProcessorUtility.SubmitAsync(request, newDevice, overdueWork.CorrelationData, cancelToken);
                        deviceResponse = deviceHttpResponse;
                    }

                    // && binds tighter than ||, so this reads as (IPv4 and no IPv6) or (both
                    // addresses and the IPv6 retry failed).
                    if (newDevice.Addressing.IPAddress != null && newDevice.Addressing.IPv6Address == null
                        || (newDevice.Addressing.IPAddress != null && newDevice.Addressing.IPv6Address != null &&
                        (HasIPv6AddressFailedResponseState(deviceResponse) || HasIPv6AddressFailedResponseConfigItemsState(deviceResponse))))
                    {
                        Tracer.InfoMsg("hostname=" + deviceResponse.DeviceIdentifier.Addressing.HostName + ", ipv4address=" + newDevice.Addressing.IPAddress + ", result=" + deviceResponse.State.Result + ", reason=" + deviceResponse.State.Reason + ", msg=Attempting IPv4 address after failure with hostname following model resolution.");

                        // Fallback IPv4 address
                        request.DeviceIdentifier.Addressing = new Addressing { IPAddress = newDevice.Addressing.IPAddress };
                        // Whatever this returns is kept even if it fails too; there is no further
                        // fallback.
                        deviceHttpResponse = await this.pollingWorkProcessorUtility.SubmitAsync(request, newDevice, overdueWork.CorrelationData, cancelToken);
                        deviceResponse = deviceHttpResponse;
                    }
                }

                // Wraps the latest response with the credential state of the looked-up response,
                // deviceResult.DeviceResponse, when the latest one lacks it.
                deviceResponse = PreserveCredentialStateInformation(deviceResponse, deviceResult.DeviceResponse);

                // A null response is logged as DVPOLL10 and ends the run without calling
                // ProcessDeviceResponse.
                if (deviceResponse == null)
                {
                    var logMsg = new ServerLogMessageResponse
                    {
                        ET = "DVPOLL10",
                        Status = "SubmitAsync returned null",
                        Result = "Failed",
                        DeviceId = overdueWork.DeviceId
                    };
                    // The id is formatted with invariant culture so the logged text does not
                    // depend on the host's locale.
                    logMsg.CustomData.Add("devicePollingWorkId", overdueWork.DevicePollingWorkId.ToString(CultureInfo.InvariantCulture));
                    this.workResultPoster.PostServerLogByDescriptor(overdueWork.CorrelationData, logMsg);
                    return;
                }

                var el2 = stp.Elapsed;

                // This inner try isolates the instant-on step. An exception here posts DVPOLL6,
                // and the run still goes on to ProcessDeviceResponse with whatever deviceResponse
                // holds at that point: the polled response, or the set reply if it was already
                // assigned.
                try
                {
                    // InstantOn DNS Preference Handling
                    if (overdueWork.CorrelationData.ContainsKey("InstantOnDNSPreference"))
                    {
                        Tracer.InfoMsg("InstantOnDNSPreference is enabled device={0}, devicePollingWorkId={1}", overdueWork.DeviceId, overdueWork.DevicePollingWorkId);

                        bool daEnableConfigured = false;
                        bool daConfigServerConfigured = false;
                        var qm = new StringBuilder();
                        // Both setting names are seeded with Unknown so the IOHP1 message always
                        // carries these four keys, even when no item for them comes back. Later
                        // writes use the indexer, so repeated item names overwrite instead of
                        // throwing.
                        Dictionary<string, string> opMsgResult = new Dictionary<string, string>();
                        opMsgResult.Add("DeviceAnnouncementEnable_Result", "Unknown");
                        opMsgResult.Add("DeviceAnnouncementEnable_Reason", "Unknown");
                        opMsgResult.Add("DeviceAnnouncementConfigServer_Result", "Unknown");
                        opMsgResult.Add("DeviceAnnouncementConfigServer_Reason", "Unknown");

                        // These defaults stand if CheckDeviceResponse rejects the response, so the
                        // IOHP1 message then reports Failed with DAGetOperationFailed.
                        var opMsgResultExternal = "Failed";
                        var opMsgResultStatus = "DAGetOperationFailed";
                        if (this.deviceAnnouncementUtility.CheckDeviceResponse(deviceResponse))
                        {
                            Tracer.InfoMsg("Sending instant on config items, device={0}", overdueWork.DeviceId);
                            // Only the text true, in any letter case, counts as set; any other
                            // value under the key leads to the IP lookup below.
                            var isDnsPreferenceSet = overdueWork.CorrelationData["InstantOnDNSPreference"].Equals("true", StringComparison.OrdinalIgnoreCase);
                            // A missing item or null value yields null here, which makes the
                            // matching checks below false.
                            string daEnabledConfigValue = deviceResponse.ConfigItems.FirstOrDefault(x => x.Name == "DeviceAnnouncementEnable")?.Value?.ToString();
                            string daConfigServerValue = deviceResponse.ConfigItems.FirstOrDefault(x => x.Name == "DeviceAnnouncementConfigServer")?.Value?.ToString();

                            // InstantOnDNSPreference device capability is enabled
                            // Retrieve Customer JAMC IP
                            string customerJAMCIP;
                            // With the preference set, the wanted config server value is empty,
                            // which the status below reports as JAMCIPToBeCleared; otherwise it is
                            // resolved from the device's addressing, and a null result is reported
                            // as JAMCIPResolutionFailed.
                            if (isDnsPreferenceSet)
                            {
                                customerJAMCIP = string.Empty;
                            }
                            else
                            {
                                customerJAMCIP = await this.deviceAnnouncementUtility.GetJamcIPAsync(newDevice.Addressing);
                            }

                            string jamcIP = customerJAMCIP;
                            qm.Append("Customer DNS Preference=" + isDnsPreferenceSet.ToString());

                            if (jamcIP != null)
                            {
                                if (jamcIP != string.Empty)
                                {
                                    opMsgResultExternal = "JAMCIPResolutionSuccessfull";
                                }
                                else
                                {
                                    opMsgResultExternal = "JAMCIPToBeCleared";
                                }
                            }
                            else
                            {
                                opMsgResultExternal = "JAMCIPResolutionFailed";
                            }

                            // The enable setting counts as configured only when it reads Enabled,
                            // ignoring case.
                            if (daEnabledConfigValue != null && daEnabledConfigValue.Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                            {
                                daEnableConfigured = true;
                            }

                            // The comparison is ordinal and case-sensitive. Example: preference
                            // set, so jamcIP is empty; a device server value that is also empty,
                            // with enable set to Enabled, gives AlreadySet and no set request.
                            if ((daConfigServerValue != null) && (jamcIP != null) && (jamcIP.Equals(daConfigServerValue)))
                            {
                                daConfigServerConfigured = true;
                            }

                            // A set request is skipped only when both settings already match;
                            // either mismatch falls through to a set.
                            if (daEnableConfigured && daConfigServerConfigured)
                            {
                                // Fill the Device Announce Config Parameter results into message as already set
                                opMsgResult["DeviceAnnouncementEnable_Result"] = "Success";
                                opMsgResult["DeviceAnnouncementEnable_Reason"] = "AlreadySet";
                                opMsgResult["DeviceAnnouncementConfigServer_Result"] = "Success";
                                opMsgResult["DeviceAnnouncementConfigServer_Reason"] = "AlreadySet";
                                opMsgResultStatus = "DAOperationComplete";
                                opMsgResultExternal = "Success";
                            }
                            else
                            {
                                // Submit Device Announce Config Set Parameters
                                var config = this.deviceAnnouncementUtility.CreateInstantOnSetConfigItems(jamcIP);
                                // When the utility returns items, they replace the request's
                                // config items and are sent to the address the request last used;
                                // each reply item's result and reason then go into the message.
                                if (config != null && config.Any())
                                {
                                    request.ConfigItems = config;
                                    var newResp = await this.pollingWorkProcessorUtility.SubmitAsync(request, newDevice, overdueWork.CorrelationData, cancelToken);
                                    var setResp = PreserveCredentialStateInformation(newResp, deviceResponse);
                                    // This throw lands in the instant-on catch, so a null reply
                                    // becomes a DVPOLL6 log while the earlier polled response is
                                    // still processed.
                                    if (setResp == null)
                                    {
                                        throw new InvalidOperationException("SubmitAsync returned null");
                                    }

                                    deviceResponse = setResp;
                                    // The overall result of the set reply becomes the IOHP1
                                    // external result, replacing the IP resolution status set
                                    // above.
                                    opMsgResultExternal = deviceResponse.State.Result;

                                    // Fill the Device Announcement Config Parameter results into message
                                    foreach (var ci in deviceResponse?.ConfigItems)
                                    {
                                        opMsgResult[ci.Name + "_Result"] = ci.State?.Result;
                                        opMsgResult[ci.Name + "_Reason"] = ci.State?.Reason;
                                    }

                                    opMsgResultStatus = "DAOperationComplete";
                                }
                                else
                                {
                                    // With nothing to send, each item in the polled response is
                                    // marked as a failed Set operation with reason
                                    // JAMCIPResolutionFailed, and these changed items then go to
                                    // ProcessDeviceResponse along with the rest of the response.
                                    opMsgResultExternal = "Failed";
                                    // No config items to set, fill the Device Announcement Config Parameter results for InstantOn NVRAM in message
                                    foreach (var ci in deviceResponse.ConfigItems)
                                    {
                                        ci.Operation = DeviceItemOperation.Set;
                                        opMsgResult[ci.Name + "_Result"] = DeviceResultStatus.Failed.ToString();
                                        opMsgResult[ci.Name + "_Reason"] = "JAMCIPResolutionFailed";
                                    }

                                    opMsgResultStatus = "DAOperationFailed";
                                }
                            }
                        }
                        else
                        {
                            // Fill the initial Device Announcement Config Parameter results into message
                            foreach (ConfigItemResponse ci in deviceResponse.ConfigItems)
                            {
                                // Items with a null name are left out of the message; named items
                                // copy their polled state as reported.
                                if (ci.Name != null)
                                {
                                    opMsgResult[ci.Name + "_Result"] = ci.State?.Result;
                                    opMsgResult[ci.Name + "_Reason"] = ci.State?.Reason;
                                }
                            }
                        }

                        // The message is addressed with request.DeviceIdentifier, which reflects
                        // any fallback address set by the retries above.
                        ServerLogMessageResponse msg = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("IOHP1", qm.ToString(), opMsgResultStatus, opMsgResultExternal, request.DeviceIdentifier);

                        foreach (var kvp in opMsgResult)
                        {
                            msg.AddCustomData(kvp.Key, kvp.Value);
                        }

                        Tracer.InfoMsg("Posting the IOHP1 message device={0}, devicePollingWorkId={1}", overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                        this.workResultPoster.PostServerLogByDescriptor(overdueWork.CorrelationData, msg);
                    }
                }
                catch (Exception instantOnEx)
                {
                    Tracer.WarningMsg("Failed instant on config, device={0}, devicePollingWorkId={1}", instantOnEx, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    var instantOnLogMsg = new ServerLogMessageResponse { ET = "DVPOLL6", Status = "DevicePollingWorkProcessorException", Result = "Failed", DeviceId = overdueWork.DeviceId, Exception = instantOnEx };
                    instantOnLogMsg.CustomData.Add("devicePollingWorkId", overdueWork.DevicePollingWorkId.ToString(CultureInfo.InvariantCulture));
                    this.workResultPoster.PostServerLogByDescriptor(overdueWork.CorrelationData, instantOnLogMsg);
                }

                var el3 = stp.Elapsed;

                if (deviceResponse == null)
                {
                    return;
                }

                Tracer.InfoMsg("Calling process device response again device={0}, devicePollingWorkId={1}", overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                // Hands over the final response: the polled one, or the set reply when the
                // instant-on step sent one and got a non-null answer.
                await this.pollingWorkProcessorUtility.ProcessDeviceResponse(overdueWork, deviceResponse);

                var el4 = stp.Elapsed;
                // Same 60-second threshold as DPP2. The four checkpoints split a slow run into
                // stages: el1 1 s, el2 40 s, el3 55 s, el4 62 s means 39 s in submit, 15 s in
                // instant-on and 7 s in processing.
                if (el4.TotalSeconds > 60)
                {
                    Tracer.InfoMsg("Sending polling elapsed time metrics, device={0}, devicePollingWorkId={1}", overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    var logMsg = new ServerLogMessageResponse { ET = "DPP1", DeviceId = overdueWork.DeviceId };
                    logMsg.AddCustomData("elapsed_1", el1.TotalSeconds.ToString());
                    logMsg.AddCustomData("elapsed_2", el2.TotalSeconds.ToString());
                    logMsg.AddCustomData("elapsed_3", el3.TotalSeconds.ToString());
                    logMsg.AddCustomData("elapsed_4", el4.TotalSeconds.ToString());
                    await this.resultResponder.PostResult(new WorkResult("wr.server_log_msg.default", new Dictionary<string, string>(), logMsg));
                }

                stp.Stop();

                Tracer.InfoMsg("Finished process polling work item, device={0} devicePollingWorkId={1}", overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
            }
            catch (Exception ex)
            {
                // Catches everything after the argument check, including cancellation, so a
                // failing item is logged as DVPOLL7 and the task still completes normally.
                Tracer.WarningMsg("ProcessPollingWorkAsync exception", ex);
                var logMsg = new ServerLogMessageResponse { ET = "DVPOLL7", Status = "DevicePollingWorkProcessorException", Result = "Failed", DeviceId = overdueWork.DeviceId, Exception = ex };
                logMsg.CustomData.Add("devicePollingWorkId", overdueWork.DevicePollingWorkId.ToString(CultureInfo.InvariantCulture));
                this.workResultPoster.PostServerLogByDescriptor(overdueWork.CorrelationData, logMsg);
            }
        }

        /// <summary>
        /// True when the whole request was canceled for a communication error and at least one
        /// config item failed with one of the three hostname resolution reasons; item failures
        /// under any other overall state do not count.
        /// </summary>
        private static bool HasHostnameFailedResponseConfigItemsState(DeviceResponse deviceResponse)
        {
            if (deviceResponse.State.ResultAsEnum() == DeviceResultStatus.Canceled &&
                              deviceResponse.State.ReasonAsEnum() == DeviceResultReason.CommunicationError)
            {
                if (deviceResponse.ConfigItems.Any(x => x.State.ReasonAsEnum() == DeviceResultReason.HostNameNotFound) || deviceResponse.ConfigItems.Any(x => x.State.ReasonAsEnum() == DeviceResultReason.FailedToResolveHostname) || deviceResponse.ConfigItems.Any(x => x.State.ReasonAsEnum() == DeviceResultReason.FailedToResolveHostnameDNSTimeout))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the overall state is Failed with one of the three hostname resolution reasons;
        /// config items are not looked at.
        /// </summary>
        private static bool HasHostnameFailedResponseState(DeviceResponse deviceResponse)
        {
            return deviceResponse.State.ResultAsEnum() == DeviceResultStatus.Failed && (deviceResponse.State.ReasonAsEnum() == DeviceResultReason.HostNameNotFound || deviceResponse.State.ReasonAsEnum() == DeviceResultReason.FailedToResolveHostname || deviceResponse.State.ReasonAsEnum() == DeviceResultReason.FailedToResolveHostnameDNSTimeout);
        }

        /// <summary>
        /// Narrower than the hostname check: only HostNameNotFound on an item counts, so a DNS
        /// timeout or resolve failure after the IPv6 retry does not trigger the IPv4 fallback.
        /// </summary>
        private static bool HasIPv6AddressFailedResponseConfigItemsState(DeviceResponse deviceResponse)
        {
            if (deviceResponse.State.ResultAsEnum() == DeviceResultStatus.Canceled &&
                              deviceResponse.State.ReasonAsEnum() == DeviceResultReason.CommunicationError)
            {
                if (deviceResponse.ConfigItems.Any(x => x.State.ReasonAsEnum() == DeviceResultReason.HostNameNotFound))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Overall Failed with HostNameNotFound only; the other hostname reasons return false.
        /// </summary>
        private static bool HasIPv6AddressFailedResponseState(DeviceResponse deviceResponse)
        {
            return deviceResponse.State.ResultAsEnum() == DeviceResultStatus.Failed && deviceResponse.State.ReasonAsEnum() == DeviceResultReason.HostNameNotFound;
        }

        /// <summary>
        /// Appends one context line to the failed response's performance metrics. Example: first
        /// work item named A, state Failed with reason R, polling id 42 gives "C7, ci=A,
        /// status=Failed, reason=R, pollingId=42".
        /// </summary>
        private static InternalDeviceResponse AddContextToFailedResponse(InternalDeviceResponse internalDeviceResponse, OverdueDevicePollingWork overdueWork)
        {
            // Only the first config item is named; a work item with none returns the response
            // untouched.
            var configItem = overdueWork.ConfigItems.FirstOrDefault();
            if (configItem == null)
            {
                return internalDeviceResponse;
            }

            var status = internalDeviceResponse.Response.State.Result;
            var reason = internalDeviceResponse.Response.State.Reason;
            var context = string.Format(CultureInfo.InvariantCulture, "C7, ci={0}, status={1}, reason={2}, pollingId={3}", configItem.Name, status, reason, overdueWork.DevicePollingWorkId);

            // The metrics are copied into a new list that is assigned back; when the response has
            // no metrics list, nothing is added.
            var metrics = internalDeviceResponse.Response.PerformanceMetrics?.ToList();
            if (metrics != null)
            {
                metrics.Add(context);
                internalDeviceResponse.Response.PerformanceMetrics = metrics;
            }

            return internalDeviceResponse;
        }

        /// <summary>
        /// Keeps the older response's credential state when the older one carries it and the newer
        /// one does not. A newer response that already carries credential state is kept as it is,
        /// and null passes through.
        /// </summary>
        private static DeviceResponse PreserveCredentialStateInformation(DeviceResponse recentDeviceResponse, DeviceResponse oldDeviceResponse)
        {
            if (recentDeviceResponse == null)
            {
                return recentDeviceResponse;
            }

            var oldCredentialStateResponse = oldDeviceResponse as CredentialStateDeviceResponse;
            if (oldCredentialStateResponse != null && !(recentDeviceResponse is CredentialStateDeviceResponse))
            {
                var credentialStateInformation = oldCredentialStateResponse.CredentialState;
                recentDeviceResponse = new CredentialStateDeviceResponse(recentDeviceResponse, credentialStateInformation);
            }

            return recentDeviceResponse;
        }

        /// <summary>
        /// True only for the ten listed work type values; every other value, including zero and
        /// negatives, returns false.
        /// </summary>
        public bool CanHandle(long workType)
        {
            return
                workType == 1L ||
                workType == 2L ||
                workType == 7L ||
                workType == 10L ||
                workType == 13L ||
                workType == 16L ||
                workType == 17L ||
                workType == 18L ||
                workType == 21L ||
                workType == 22L;
        }
    }
}
