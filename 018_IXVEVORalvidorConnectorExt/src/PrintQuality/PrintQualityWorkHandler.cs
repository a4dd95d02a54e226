/*
 * Handles InitiatePrintQualityWork requests and posts one result back through the base work
 * handler. HandleAsync looks up the device named in the correlation data.
 * ProcessRemotePrintDiagnosticService then checks whether the device has an inline scan bar, and
 * InlineScanBarState runs the scan bar through a read/set/submit/read sequence under one client
 * instance id. Each device call goes through GetDeviceResponse, which turns a reply for a single
 * config item into a PrintQualityWorkResponse. The helper class supplies the status checks and
 * result-detail edits. Before posting, the finally block rewrites the details into a Metrics
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    public class PrintQualityWorkHandler : WorkHandler<PrintQualityWorkRequest, PrintQualityWorkResponse>
    {
        /// <summary>
        /// Carries every DeviceRequest built in GetDeviceResponse to the device; GetDeviceResponse
        /// treats a null answer as no response.
        /// </summary>
        private readonly IDeviceWorkExecutor deviceWorkExecutor;

        /// <summary>
        /// Used only in GetDeviceId, to find a device by its cloud id.
        /// </summary>
        private readonly IDeviceDS deviceDS;

        #region construct

        public PrintQualityWorkHandler(IWorkResultResponder responder, IDeviceWorkExecutor deviceWorkExecutor, IDeviceDS deviceDS)
            : base(responder)
        {
            Guard.ArgumentNotNull(deviceWorkExecutor, "deviceManager");
            this.deviceWorkExecutor = deviceWorkExecutor;

            Guard.ArgumentNotNull(deviceDS, nameof(deviceDS));
            this.deviceDS = deviceDS;
        }

        #endregion construct

        /// <summary>
        /// Ties this handler to InitiatePrintQualityWork. The same value names the operation in
        /// GetDeviceRequest and labels the posted result when a Descriptor is present.
        /// </summary>
        public override IXVEVO.Ralvidor.Common.Api.Proxy.WorkType WorkType => IXVEVO.Ralvidor.Common.Api.Proxy.WorkType.InitiatePrintQualityWork;

        /// <summary>
        /// Expects correlationData to carry DeviceId as a numeric string. Descriptor is optional
        /// and only changes which PostResult overload is used.
        /// </summary>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, PrintQualityWorkRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(correlationData, "correlationData");
            Guard.ArgumentNotNull(request, "request");
            Guard.ArgumentNotNull(cancelToken, "cancelToken");
            // Starts as "Success"; if the device lookup returns null, no device work runs and
            // "DeviceNotFound" is posted instead.
            var result = new PrintQualityWorkResponse() { Result = "Success", ResultDetails = new StateDetailsDictionary() };
            // Starts as an empty device so the finally block can still build a device id when
            // DeviceId is absent.
            DSDevice device = new DSDevice();
            try
            {
                // Without DeviceId no lookup or device call is made, but the response still goes
                // through metrics and posting below.
                if (!correlationData.ContainsKey("DeviceId"))
                {
                    Tracer.WarningMsg("et={0} Device was not found. Returning without performing work", null, "PQWH1.0");
                    result.Result = "DeviceNotFound";
                }
                else
                {
                    // A DeviceId that is not a 32-bit integer throws inside GetDeviceId and ends
                    // in the catch below as InternalError.
                    device = GetDeviceId(correlationData);
                    if (device != null)
                    {
                        // The returned response replaces the initial one, so its Result and
                        // ResultDetails are what get posted.
                        result = await ProcessRemotePrintDiagnosticService(device.ToDeviceIdentifier(), request, cancelToken);
                    }
                    else
                    {
                        Tracer.WarningMsg("et={0} Device was not found. Returning without performing work", null, "PQWH1.0");
                        result.Result = "DeviceNotFound";
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("PQWH5.0, Exception while performing InitiatePrintQualityOperation work", ex);
                // Any exception from the lookup or the device calls, including a device reply that
                // lacks the requested item, leaves the initial response object in place and marks
                // it InternalError.
                result.Result = "InternalError";
            }
            finally
            {
                // Runs in finally so the metrics are added even after DeviceNotFound or
                // InternalError.
                AddMetricsAndControlPanelResultDetails(result, device);
                // With a Descriptor, the result is posted under this work type's name; otherwise
                // the shorter overload is used.
                if (correlationData.ContainsKey("Descriptor"))
                {
                    PostResult(WorkType.ToString(), correlationData["Descriptor"], correlationData, result);
                }
                else
                {
                    PostResult(correlationData, result);
                }
            }
        }

        /// <summary>
        /// Shared by all instances. Each log line starts with an et code such as PQWH2.1 that
        /// identifies the step.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(
          $"{nameof(PrintQualityWorkHandler)}",
          typeof(PrintQualityWorkHandler));

        /// <summary>
        /// First step of the device dialogue. A failed capabilities read is returned unchanged. A
        /// capable device continues into InlineScanBarState. Anything else becomes NotSupported,
        /// with the capability value in FailureDetails.
        /// </summary>
        private async Task<PrintQualityWorkResponse> ProcessRemotePrintDiagnosticService(DeviceIdentifier device, PrintQualityWorkRequest request, CancellationToken cancelToken)
        {
            // 1. Get the status of inlineScanBarCapabilities
            PrintQualityWorkResponse inlineScanBarCapabilities = await GetDeviceResponse(new InlineScanBarCapabilitiesItemRequest(request).CreateGet(), device, cancelToken);
            if (inlineScanBarCapabilities.Result == "Success")
            {
                // 2. Check inlineScanBarCapabilities Result
                string timeout;
                // Example: a CommandResult of {"inlineScanBarCapable": ...,
                // "processingTimeoutSeconds": 120} yields the capability token and a timeout of
                // "120", which every later request carries.
                JToken btoInlineCapable = PrintQualityWorkHandlerHelper.CheckinlineScanBarCapabilitiesValue(inlineScanBarCapabilities, out timeout);

                // Compares the token's string form with exactly "true"; any other text takes the
                // NotSupported path.
                if (btoInlineCapable.ToString() == "true")
                {
                    PrintQualityWorkResponse inlineScanBarClientInstanceIdStatusResponse = await InlineScanBarState(request, device, timeout, cancelToken);
                    return inlineScanBarClientInstanceIdStatusResponse;
                }
                Tracer.InfoMsg("et={0} configItem ={1} is not supported result={2}, dev_id={3}", null, "PQWH2.0", "InlineScanBarCapabilities", inlineScanBarCapabilities?.Result, device?.DeviceIdentity?.DeviceId);
                // The capabilities response object is reused as the result, so its device details
                // stay next to the added FailureDetails.
                inlineScanBarCapabilities.Result = "NotSupported";
                inlineScanBarCapabilities.AddResultDetail($"InlineScanBarCapabilities is not supported. Inlinecapable value is {btoInlineCapable}", "FailureDetails");
                return inlineScanBarCapabilities;
            }
            Tracer.InfoMsg("et ={ 0} configItem ={ 1} is failed={2}", null, "PQWH2.0", "InlineScanBarCapabilities", inlineScanBarCapabilities?.Result);

            return inlineScanBarCapabilities;
        }

        /// <summary>
        /// Reads the scan bar state and, only when it is idle, sets the state, submits print data
        /// and reads the client instance status that holds the captured data. A failed read or set
        /// before print-data submission is returned as is. Later outcomes pass through
        /// PrintQualityWorResponse.
        /// </summary>
        private async Task<PrintQualityWorkResponse> InlineScanBarState(PrintQualityWorkRequest request, DeviceIdentifier device, string timeout, CancellationToken cancelToken)
        {
            // One client instance id is made per run and passed to all four requests, so each
            // GetDeviceResponse echoes the same ClientInstanceId detail.
            string guid = Guid.NewGuid().ToString();
            // 1. Get the state of inlineScanBarClientInstanceIdStatus
            PrintQualityWorkResponse inlineScanBarClientInstanceIdStatusResponse = await GetDeviceResponse(
                    new InlineScanBarStateItemRequest(request, guid, timeout).CreateGet(),
                    device,
                    cancelToken);

            // A failed state read is returned unchanged: it keeps the device's Result, or
            // RemoteDiagnosticFailure when the device did not answer.
            if (PrintQualityWorkHandlerHelper.IsSuccess(inlineScanBarClientInstanceIdStatusResponse))
            {
                //inline-scan-bar is idle or  not?
                if (PrintQualityWorkHandlerHelper.IsIdle(inlineScanBarClientInstanceIdStatusResponse))
                {
                    // Built from the same request, id and timeout as the read; only the operation
                    // differs.
                    PrintQualityWorkResponse inlineScanBarState = await GetDeviceResponse(
                        new InlineScanBarStateItemRequest(request, guid, timeout).CreateSet(),
                        device,
                        cancelToken);

                    if (PrintQualityWorkHandlerHelper.IsSuccess(inlineScanBarState))
                    {
                        PrintQualityWorkResponse inlineScanBarPrintDataStatusResponse = await GetDeviceResponse(
                                new InlineScanBarPrintDataStatusItemRequest(request, guid, timeout).CreateSet(),
                                device,
                                cancelToken);
                        // Read before the success check, so the first control panel message is
                        // taken from the print-data reply even when that step failed. It is
                        // attached only when the step succeeded.
                        string PDLSubmitData = PrintQualityWorkHandlerHelper.GetOperationControlPanelMessage(inlineScanBarPrintDataStatusResponse.ResultDetails)?.FirstOrDefault();

                        PrintQualityWorkResponse inlineScanBarClientInstanceIdStatusFinalResponse;
                        if (PrintQualityWorkHandlerHelper.IsSuccess(inlineScanBarPrintDataStatusResponse))
                        {
                            // This read returns the captured data as CommandResult, which
                            // PrintQualityWorResponse turns into PrintData.
                            inlineScanBarClientInstanceIdStatusFinalResponse = await GetDeviceResponse(
                                   new InlineScanBarClientInstanceIdStatusItemRequest(request, guid, timeout).CreateGet(),
                                   device,
                                   cancelToken);
                        }
                        else
                        {
                            // On failure the print-data reply stands in as the final response, so
                            // PrintQualityWorResponse marks it RemoteDiagnosticFailure.
                            inlineScanBarClientInstanceIdStatusFinalResponse = inlineScanBarPrintDataStatusResponse;
                        }

                        if (PrintQualityWorkHandlerHelper.IsSuccess(inlineScanBarPrintDataStatusResponse))
                        {
                            // Stored under PDLSubmitResult; GetOperationControlPanelMessage later
                            // moves it to the front of the control panel messages.
                            inlineScanBarClientInstanceIdStatusFinalResponse.AddResultDetail(PDLSubmitData, key: "PDLSubmitResult");
                        }

                        return PrintQualityWorResponse(request, inlineScanBarClientInstanceIdStatusFinalResponse);
                    }

                    // A failed state set ends the run without submitting print data.
                    return inlineScanBarState;
                }

                // Device is not in ready state.
                inlineScanBarClientInstanceIdStatusResponse.Result = "RemoteDiagnosticFailure";
                // Any state other than idle is reported here, with the device's value shown as
                // DeviceState.
                inlineScanBarClientInstanceIdStatusResponse.AddResultDetail($"Device is not in a state to accept diagnostic data. DeviceState = {inlineScanBarClientInstanceIdStatusResponse.CommandResult}", "FailureDetails");
            }

            return inlineScanBarClientInstanceIdStatusResponse;
        }

        /// <summary>
        /// Sends one config item to the device and maps the reply. The response starts as
        /// RemoteDiagnosticFailure and keeps that result only when the device gives no reply.
        /// </summary>
        public async Task<PrintQualityWorkResponse> GetDeviceResponse(ConfigItem configItem, DeviceIdentifier deviceIdentifier, CancellationToken cancelToken)
        {
            Tracer.InfoMsg("et={0}  configItemName={1}, operationType={2} for deviceId={3}", null, "PQWH2.1", configItem.Name, configItem.Operation.ToString(), deviceIdentifier.DeviceIdentity.DeviceId);
            var response = new PrintQualityWorkResponse { Result = "RemoteDiagnosticFailure" };

            // Build request
            var items = new List<ConfigItem>();
            items.Add(configItem);

            string guid = string.Empty;
            foreach (ConfigItem item in items)
            {
                foreach (var param in item.Parameters)
                {
                    // Takes the client instance id from the item's parameters; if both keys are
                    // present, the one enumerated last wins.
                    if (param.Key == "clientInstanceId" || param.Key == "guid")
                    {
                        guid = param.Value;
                    }
                }
            }

            DeviceRequest request = GetDeviceRequest(deviceIdentifier, items);

            DeviceResponse deviceResponse = await deviceWorkExecutor.PerformDeviceWorkAsync(request, OcvStatus.StatusesAtDAT, cancelToken);

            if (deviceResponse != null)
            {
                // First throws when the reply has no item with the requested name; HandleAsync
                // catches that as InternalError.
                var returnedConfigItem = deviceResponse.ConfigItems.First(x => x.Name == configItem.Name);
                var firstResultDetail = returnedConfigItem?.State?.ResultDetails?.FirstOrDefault();
                // CommandResult takes the item's raw value, which later checks compare as text,
                // for example with idle.
                response.CommandResult = returnedConfigItem.Value;
                response.Result = returnedConfigItem.State?.Result;
                response.ResultDetails = returnedConfigItem?.State?.ResultDetails;
                // The cast keeps the same dictionary instance, so the device-level details are
                // merged into the returned item's own state details.
                var resultDetails = (StateDetailsDictionary)response.ResultDetails;
                resultDetails?.Add(deviceResponse?.State?.ResultDetails);
                response.ResultDetails = resultDetails;

                object value = returnedConfigItem?.Value;
                if (returnedConfigItem != null &&
                    returnedConfigItem.Name != null &&
                    returnedConfigItem.Name.Equals("InlineScanBarClientInstanceIdStatus"))
                {
                    // This item's value holds the captured data as base64, so only its length is
                    // logged; for example, a 4000-character payload logs base64DataLength: 4000.
                    value = $"base64DataLength: {returnedConfigItem?.Value?.ToString()?.Length}";
                }

                Tracer.InfoMsg("et={0}  configItemName={1}, operationType={2}, result={3}, reason={4}, resultDetailsKey={5}, resultDetailsValue={6} value={7} for dev_id={8}", null,
                    "PQWH2.1",
                    configItem?.Name,
                    configItem?.Operation.ToString(),
                    returnedConfigItem?.State?.Result,
                    returnedConfigItem?.State?.ReasonAsEnum().ToString(),
                    firstResultDetail?.Key,
                    firstResultDetail?.Value?.FirstOrDefault(),
                    value,
                    deviceIdentifier?.DeviceIdentity?.DeviceId);

                if (!string.IsNullOrEmpty(guid))
                {
                    // Echoing the id lets AddMetricsAndControlPanelResultDetails read
                    // ClientInstanceId from whichever response is finally posted.
                    response.AddResultDetail(guid, "ClientInstanceId");
                }

                return response;
            }
            else
            {
                Tracer.InfoMsg("et={0} configItem={1} no device response from  deviceId={2}", null, "PQWH3.0", configItem.Name, deviceIdentifier?.DeviceIdentity?.DeviceId);
                // Result stays RemoteDiagnosticFailure, so the caller's success checks stop the
                // sequence.
                response?.AddResultDetail("No response from DAT", "FailureDetails");
                return response;
            }
        }

        /// <summary>
        /// Builds a Failed result with a prefixed FailureDetails message and posts it under the
        /// Descriptor entry; with null correlation data it only logs.
        /// </summary>
        void PostErrorResult(string message, IDictionary<string, string> correlationData)
        {
            var result = new PrintQualityWorkResponse() { Result = "Failed" };
            result.AddResultDetail("RemotePrintDiagnosticService Error: " + message, "FailureDetails");

            Tracer.ErrorMsg(message);
            if (correlationData != null)
            {
                PostResult(correlationData["Descriptor"], correlationData, result);
            }
        }

        /// <summary>
        /// Labels every device request with the InitiatePrintQualityWork operation, whichever
        /// config items it carries.
        /// </summary>
        internal static DeviceRequest GetDeviceRequest(DeviceIdentifier deviceIdentifier, IEnumerable<ConfigItem> configItems)
        {
            var request = new DeviceRequest()
            {
                ConfigItems = configItems,
                DeviceIdentifier = deviceIdentifier,
                Operation = WorkType.InitiatePrintQualityWork.ToString()
            };

            return request;
        }

        private DSDevice GetDeviceId(IDictionary<string, string> correlationData)
        {
            // Convert.ToInt32 throws on text that is not a 32-bit integer; the value is then
            // widened to long for the lookup.
            long id = Convert.ToInt32(correlationData["DeviceId"]);
            // get device from db
            DSDevice device = deviceDS.GetDeviceByCloudId(id);
            return device;
        }

        /// <summary>
        /// Final packaging. A Success reply whose CommandResult is present and not jobInProgress
        /// has that value moved into PrintData as base64 tar data, together with the request's
        /// TestRunMetadata. Any other reply becomes RemoteDiagnosticFailure.
        /// </summary>
        private static PrintQualityWorkResponse PrintQualityWorResponse(PrintQualityWorkRequest request, PrintQualityWorkResponse inlineScanBarClientInstanceIdStatusResponse)
        {
            if (PrintQualityWorkHandlerHelper.IsSuccessAndIdle(inlineScanBarClientInstanceIdStatusResponse))
            {
                inlineScanBarClientInstanceIdStatusResponse.TestRunMetadata = request.TestRunMetadata;
                inlineScanBarClientInstanceIdStatusResponse.PrintData = new PrintData()
                {
                    Base64Representation = inlineScanBarClientInstanceIdStatusResponse.CommandResult.ToString(),
                    MimeType = "application/x-tar"
                };
                // Emptied so the payload travels only in PrintData.
                inlineScanBarClientInstanceIdStatusResponse.CommandResult = string.Empty;
            }
            else
            {
                inlineScanBarClientInstanceIdStatusResponse.Result = "RemoteDiagnosticFailure";
            }

            return inlineScanBarClientInstanceIdStatusResponse;
        }

        /// <summary>
        /// Must run before posting. It reads ElapsedTime and ClientInstanceId while they still
        /// exist, logs them, and lets the helper replace them with a single Metrics entry.
        /// </summary>
        private static void AddMetricsAndControlPanelResultDetails(PrintQualityWorkResponse response, DSDevice device)
        {
            var timeElapsed = PrintQualityWorkHandlerHelper.GetValueFromResult(response.ResultDetails, "ElapsedTime");
            var guid = PrintQualityWorkHandlerHelper.GetValueFromResult(response.ResultDetails, "ClientInstanceId");
            // A failed lookup leaves device null, and the log then shows deviceId 0.
            long? deviceId = device != null ? device.ToDeviceIdentifier().DeviceIdentity.DeviceId : 0;
            Tracer.InfoMsg("et={0} elapsedTime={1} ms, deviceId={2}, clientInstanceId={3}", null, "PQWH3.1", timeElapsed, deviceId, guid);

            response.AddMetricsAndControlPanelResultDetail(guid, timeElapsed);
        }
    }
}
