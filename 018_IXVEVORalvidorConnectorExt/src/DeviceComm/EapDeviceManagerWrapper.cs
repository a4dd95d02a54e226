/*
 * Bridges connector device requests to the EAP device manager. DoWork translates an
 * InternalDeviceRequest into an MCO device request, records a context in the active-request table
 * keyed by the MCO request id, subscribes to the request handler's completion event and hands back
 * a task that is not yet complete. OnDeviceRequestCompleted later removes that context by id,
 * builds the connector response, attaches trace metrics, completes the caller's task and
 * unsubscribes. A request that cannot be built gives an already completed task holding a failed
 * response instead of an exception. With MOPS tracing on, each handled completion also posts a
 * server log work result through the responder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using MelteRo;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.RequestHandler;
using DeviceRequest = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceRequest;
using DeviceResponse = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceResponse;
using ConfigItem = IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItem;
using ConfigItemResponse = IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItemResponse;
using DeviceResultReason = IXVEVO.Ralvidor.Common.Plugins.DeviceResultReason;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    [ExcludeFromCodeCoverage] // wrapper around EAP, test manually
    public class EapDeviceManagerWrapper : IEapDeviceManager
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(EapDeviceManagerWrapper), typeof(EapDeviceManagerWrapper));
        private readonly IMcoRequestBuilder mcoRequestBuilder;
        /// <summary>
        /// Backing field for ActiveRequests. The private TryRemove reads this field directly, not
        /// the property.
        /// </summary>
        private ActiveEapDeviceRequestTable activeRequests;
        /// <summary>
        /// Read once from the proxy data at construction; it turns on the per-completion server log
        /// posted from OnDeviceRequestCompleted.
        /// </summary>
        private readonly bool mopsTrace;
        private readonly IWorkResultResponder responder;
        /// <summary>
        /// Creates the table on first read. The internal setter lets another table be swapped in.
        /// </summary>
        internal ActiveEapDeviceRequestTable ActiveRequests
        {
            get
            {
                if (activeRequests == null)
                {
                    activeRequests = new ActiveEapDeviceRequestTable();
                }

                return activeRequests;
            }

            set => activeRequests = value;
        }

        /// <summary>
        /// All three arguments are required. Construction also sets up the EAP environment through
        /// the static EapDeviceManager, so every wrapper instance reapplies the directory and
        /// thread-count settings.
        /// </summary>
        public EapDeviceManagerWrapper(IMcoRequestBuilder mcoRequestBuilder, IWorkResultResponder resultsResponder, ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(mcoRequestBuilder, nameof(mcoRequestBuilder));
            Guard.ArgumentNotNull(resultsResponder, nameof(resultsResponder));
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            this.responder = resultsResponder;
            this.mcoRequestBuilder = mcoRequestBuilder;
            InitializeEapEnvironment(cloudProxyData);
            this.mopsTrace = cloudProxyData.MOPSTrace;
        }

        public Task<InternalDeviceResponse> SubmitAsync(InternalDeviceRequest request, bool performDeviceVerification, CancellationToken cancelToken)
        {
            return DoWork(request, performDeviceVerification, false, cancelToken);
        }

        public Task<InternalDeviceResponse> SubmitCredentialVerificationRequestAsync(InternalDeviceRequest request, bool performDeviceVerification, CancellationToken cancelToken)
        {
            return DoWork(request, performDeviceVerification, true, cancelToken);
        }

        /// <summary>
        /// Shared by both public submit paths; verifyCredentials is false for plain submission and
        /// true for credential verification. The returned task completes only when
        /// OnDeviceRequestCompleted handles the matching event, unless the request cannot be built.
        /// </summary>
        private Task<InternalDeviceResponse> DoWork(InternalDeviceRequest request, bool performDeviceVerification, bool verifyCredentials, CancellationToken cancelToken)
        {
            // Each guarded member is dereferenced below or in CreateFailedResponse, which reads
            // DeviceIdentifier and enumerates ConfigItems.
            Guard.ArgumentNotNull(request, nameof(request));
            Guard.ArgumentNotNull(request.DeviceRequest, "request.DeviceRequest");
            Guard.ArgumentNotNull(request.DeviceRequest.DeviceIdentifier, "request.DeviceIdentifier");
            Guard.ArgumentNotNull(request.DeviceRequest.DeviceIdentifier.Addressing, "request.DeviceIdentifier.Addressing");
            Guard.ArgumentNotNull(request.DeviceRequest.ConfigItems, "request.ConfigItems");

            McoDeviceRequest mcoDeviceRequest;

            try
            {
                mcoDeviceRequest = this.mcoRequestBuilder.BuildMcoDeviceRequest(request.DeviceRequest, performDeviceVerification);
                if (mcoDeviceRequest != null)
                {
                    // The flag is set only once the builder has produced a request.
                    mcoDeviceRequest.Options.VerifyCredentials = verifyCredentials;
                }
            }
            catch (EapDeviceException)
            {
                // The EAP-specific failure is logged without exception details; the general catch
                // below logs the exception. Both give the same ProtocolError result.
                Tracer.ErrorMsg("Failed to build MCO device request");
                var response = CreateFailedResponse(
                    request,
                    DeviceResultReason.ProtocolError,
                    ConfigItemResultReason.ErrorProtocol);
                return CompletedTask(response);
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg("Failed to build MCO device request", e);
                var response = CreateFailedResponse(
                    request,
                    DeviceResultReason.ProtocolError,
                    ConfigItemResultReason.ErrorProtocol);
                return CompletedTask(response);
            }

            // A builder that returns null instead of throwing gets the same failed response as one
            // that throws.
            if (mcoDeviceRequest == null)
            {
                Tracer.ErrorMsg("Failed to build MCO device request");
                var response = CreateFailedResponse(
                    request,
                    DeviceResultReason.ProtocolError,
                    ConfigItemResultReason.ErrorProtocol);
                return CompletedTask(response);
            }

            // The caller awaits this source's task. Completion comes from the event handler, not
            // from the EAP task returned by GetResponseAsync.
            var tcs = new TaskCompletionSource<InternalDeviceResponse>();

            var eapDeviceRequest = new EapDeviceRequestTaskContext
            {
                Tcs = tcs,
                DeviceRequest = request,
                McoDeviceRequest = mcoDeviceRequest,
                StopWatch = System.Diagnostics.Stopwatch.StartNew()
            };

            // A duplicate id is only logged. The new context is not stored, so the completion for
            // that id is handled with the context already in the table.
            if (!ActiveRequests.TryAddEapDeviceRequest(mcoDeviceRequest.Id, eapDeviceRequest))
            {
                Tracer.ErrorMsg($"et=edmw.dw1, deviceId={request.DeviceRequest.GetDeviceId()}, address={mcoDeviceRequest.DeviceAddress}, " +
                                $"msg=Failed to add device request to active requests table, requestId={mcoDeviceRequest.Id}");
            }

            // Subscribed after the context is stored and before GetResponseAsync is called, so the
            // handler can find the context by id when the event fires.
            mcoDeviceRequest.DeviceRequestHandler.McoDeviceRequestCompleted += this.OnDeviceRequestCompleted;

            // Missing values are shown as "none" so the log line keeps every field.
            var serialNumber = mcoDeviceRequest.SerialNumber ?? "none";
            var modelName = mcoDeviceRequest.ModelName ?? "none";
            var deviceAddress = mcoDeviceRequest.DeviceAddress ?? "none";
            var deviceId = mcoDeviceRequest.CorrelationData ?? "none";

            // The credential-type suffix starts with its own comma and is appended directly after
            // firstConfig, giving for example "firstConfig=X, webauth=OAuth".
            Tracer.InfoMsg(
                "SubmitAsync, submitting mcoRequestId={0}, serial_number={1}, model={2}, address={3}, deviceId={4}, firstConfig={5}{6}",
                null,
                mcoDeviceRequest.Id,
                serialNumber,
                modelName,
                deviceAddress,
                deviceId,
                mcoDeviceRequest.Mcos?.FirstOrDefault()?.Name,
                GetWebCredentialType(request)
            );

            var eapTask = mcoDeviceRequest.GetResponseAsync(cancelToken);

            // Attach task to EAP device request
            eapDeviceRequest.EapTask = eapTask;
            // Records the task on the stored context; when the id was a duplicate, this sets the
            // task on the earlier context.
            ActiveRequests.AttachEapTask(mcoDeviceRequest.Id, eapDeviceRequest, eapTask);

            return tcs.Task;
        }

        /// <summary>
        /// Wraps a plain DeviceRequest and its OCV status into an InternalDeviceRequest and takes
        /// the normal submission path.
        /// </summary>
        public Task<InternalDeviceResponse> SubmitAsync(
            DeviceRequest request,
            OcvStatus ocvStatus,
            CancellationToken cancelToken,
            bool performDeviceVerification)
        {
            var internalDeviceRequest = new InternalDeviceRequest { DeviceRequest = request, OcvStatus = ocvStatus };
            return SubmitAsync(internalDeviceRequest, performDeviceVerification, cancelToken);
        }

        /// <summary>
        /// Runs once per completion event. The context is removed before any other work, so a
        /// repeated event for the same id finds nothing and posts a MissingTask log. Whatever
        /// happens, the finally block completes the caller's task, with null when building the
        /// response threw.
        /// </summary>
        internal void OnDeviceRequestCompleted(object sender, McoDeviceRequestCompletedEventArgs args)
        {
            EapDeviceRequestTaskContext eapDeviceRequestCtx = null;
            McoDeviceResponse mcoResponse = null;

            InternalDeviceResponse response = null;
            try
            {
                var id = args.McoDeviceRequestId;
                Tracer.InfoMsg("OnDeviceRequestCompleted, processing mcoRequestId={0}", null, id);
                eapDeviceRequestCtx = TryRemove(id);
                if (eapDeviceRequestCtx == null)
                {
                    // An event with no matching context produces a server log message as well as a
                    // local trace error.
                    this.PostMissingTaskMessage(args.McoDeviceRequestId);
                    Tracer.ErrorMsg("OnDeviceRequestCompleted, no task context for mcoRequestId={0}", null, id);
                    return;
                }

                // The context's own MCO request supplies the response; the event arguments only
                // give the id.
                mcoResponse = eapDeviceRequestCtx.McoDeviceRequest.GetRequestedMcoDeviceResponse();
                TraceUsageMismatch(mcoResponse, eapDeviceRequestCtx);
                
                response = new ResponseBuilder(mcoResponse, eapDeviceRequestCtx).Build();
                TraceMetrics(eapDeviceRequestCtx, response.Response);
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg("OnDeviceRequestCompleted," + e.Message, e);
                response = null;
            }
            finally
            {
                // TrySetResult does not throw if the task is already complete. Without this step
                // the caller's task would never finish.
                eapDeviceRequestCtx?.Tcs?.TrySetResult(response);

                var completedRequest = eapDeviceRequestCtx?.McoDeviceRequest;
                if (completedRequest != null)
                {
                    // Detaches from this request's handler so the wrapper does not receive further
                    // events from it once it is done.
                    completedRequest.DeviceRequestHandler.McoDeviceRequestCompleted -= this.OnDeviceRequestCompleted;
                }

                // A MOPS log is posted only when a context was found. Missing parts are reported
                // as "null (very bad)" so the message is still sent.
                if (this.mopsTrace && eapDeviceRequestCtx != null)
                {
                    var logResponse = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("MOPS", "McoDeviceRequestCompleted");
                    logResponse.Elapsed = eapDeviceRequestCtx.StopWatch.Elapsed;
                    if(mcoResponse != null)
                    {
                        logResponse.DevStatus = mcoResponse.DeviceResultCode.ToString();
                        logResponse.DevReason = mcoResponse.DeviceResultReason.ToString();
                        logResponse.Status = mcoResponse.ResponseResultCode.ToString();
                        logResponse.Result = mcoResponse.ResponseResultReason.ToString();
                    }
                    else
                    {
                        logResponse.AddCustomData("mcoDeviceResponse", "null (very bad)");
                    }

                    if(response?.ConfigItems != null)
                    {
                        logResponse.DeviceId = response.DeviceIdentifier.DeviceIdentity.DeviceId;
                        // Config item names are joined with ";", for example "A;B".
                        logResponse.ConfigItem = string.Join(";", response.ConfigItems.Select(ci => ci.Name));
                    }
                    else
                    {
                        logResponse.ConfigItem = "null (very bad)";
                    }

                    this.responder.PostResult(new WorkResult("wr.server_log_msg.default", null, logResponse));
                }

                // Null when no context was found, and the final trace then shows an empty device.
                var deviceAddress = eapDeviceRequestCtx?.DeviceRequest.DeviceRequest.DeviceIdentifier.Addressing.Address;
                Tracer.InfoMsg("OnDeviceRequestCompleted, finished processing mcoRequestId={0}, device={1}", null, args.McoDeviceRequestId, deviceAddress);
            }
        }

        /// <summary>
        /// Logs only. Compares the serial and model reported in a DeviceUsageCounters reply that
        /// has Success status with those of the request, ignoring case. An absent or
        /// unparsable reply, or one without Asset/Result, is skipped.
        /// </summary>
        private static void TraceUsageMismatch(McoDeviceResponse mcoDeviceResponse, EapDeviceRequestTaskContext context)
        {
            var request = context.McoDeviceRequest;
            var requestSerialNumber = request.DeviceInformation?.SerialNumber;
            var requestModelName = request.DeviceInformation?.ModelName;
            var correlationDataInt = context.DeviceRequest?.DeviceRequest?.DeviceIdentifier?.DeviceIdentity?.DeviceId;

            var usageKvp = mcoDeviceResponse?.McoResponses?
                .FirstOrDefault(r => r.Key.Name == "DeviceUsageCounters");
            // usageKvp has no value when McoResponses is null, and a null Key when it has no
            // matching key. A null entry value makes the comparison null, not false, so processing
            // continues.
            if (!usageKvp.HasValue || usageKvp.Value.Key == null ||
                false == usageKvp.Value.Value?.ResultCode.Equals(McoResultCode.Success))
            {
                return;
            }

            // The key's value is parsed as XML; a value that is not a string, or that does not
            // parse, gives null and the trace is skipped.
            var usageXml = ParseUsageXml(usageKvp.Value.Key.Value as string);
            // Child names are looked up in the root element's namespace, so a namespaced reply
            // still matches.
            var assetResultXml = usageXml?.Element(usageXml.Name.Namespace + "Asset")?.Element(usageXml.Name.Namespace + "Result");
            if (assetResultXml != null)
            {
                var usageConfigs = new Dictionary<string, string>();
                var usageAssetData = usageXml.Element(usageXml.Name.Namespace + "Asset")?.Elements();
                if (usageAssetData == null)
                {
                    Tracer.ErrorMsg($"et=DUC cid={request.CorrelationData} deviceId={correlationDataInt} address={request.DeviceAddress}, msg=DeviceUsageCounter xml does not contain the expected Asseet element.");
                    return;
                }

                foreach (var element in usageAssetData)
                {
                    // If a local name appears more than once, the first value is kept.
                    if (!usageConfigs.ContainsKey(element.Name.LocalName))
                    {
                        usageConfigs.Add(element.Name.LocalName, element.Value);
                    }
                }

                usageConfigs.TryGetValue("AssetSerialNumber", out var usageSerialNumber);
                usageConfigs.TryGetValue("ModelName", out var usageModelName);

                // A missing serial or model on either side counts as equal only when the other
                // side is also null.
                if (false == string.Equals(usageSerialNumber, requestSerialNumber, StringComparison.OrdinalIgnoreCase) ||
                    false == string.Equals(usageModelName, requestModelName, StringComparison.OrdinalIgnoreCase))
                {
                    Tracer.ErrorMsg($"et=DUC cid={request.CorrelationData} deviceId={correlationDataInt} address={request.DeviceAddress}, " +
                                    $"msg=DeviceUsageCounter device identity does not match the requested device identity, " +
                                    $"retrieved_serial_num={usageSerialNumber?.ToUpperInvariant()}, expected_serial_num={requestSerialNumber?.ToUpperInvariant()}, " +
                                    $"retrieved_model={usageModelName?.ToUpperInvariant()}, expected_model={requestModelName?.ToUpperInvariant()}");
                }
            }
        }

        /// <summary>
        /// Any parse failure, including a null input, gives null instead of an exception.
        /// </summary>
        private static XElement ParseUsageXml(string value)
        {
            try
            {
                return XElement.Parse(value);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Gives Basic unless OAuth credentials with a non-empty token are present.
        /// </summary>
        private static string GetWebCredentialType(InternalDeviceRequest request)
        {
            var credentials = request.DeviceRequest.DeviceIdentifier.DeviceCredentials;

            if (credentials == null)
            {
                return ", webauth=Basic";
            }

            if (credentials.OAuthCredentials == null || string.IsNullOrEmpty(credentials.OAuthCredentials.Token))
            {
                return ", webauth=Basic";
            }
            
            return ", webauth=OAuth";
        }

        private EapDeviceRequestTaskContext TryRemove(Guid id)
        {
            return this.activeRequests.TryRemove(id);
        }

        /// <summary>
        /// A new file tracer is created only to find the log directory path.
        /// </summary>
        private static string GetLogFileDirectory()
        {
            var fileTracer = InstrumentationFactory.CreateFileTracer(typeof(EapDeviceManagerWrapper));
            return fileTracer.FileDirectoryPath;
        }

        /// <summary>
        /// When no log directory is available, neither the EAP directories nor the maximum thread
        /// count are set.
        /// </summary>
        private static void InitializeEapEnvironment(ICloudProxyData cloudProxyData)
        {
            var fileDirectory = GetLogFileDirectory();
            if (fileDirectory != null)
            {
                // A trailing "/" is appended to the log directory before it is passed on.
                EapDeviceManager.InitializeDirectories(null, null, fileDirectory + "/");
                EapDeviceManager.Instance.MaxThreadCount = cloudProxyData.MaximumConcurrentDeviceRequests;
            }
        }

        /// <summary>
        /// Lets the failure paths in DoWork return the same task type as a real submission, already
        /// complete.
        /// </summary>
        private static Task<InternalDeviceResponse> CompletedTask(InternalDeviceResponse response)
        {
            var tcs = new TaskCompletionSource<InternalDeviceResponse>();
            tcs.TrySetResult(response);
            return tcs.Task;
        }

        /// <summary>
        /// Builds one Error config item per requested item, with an empty value and the request's
        /// ValueType and Operation. The device state is Incomplete with the given reason.
        /// </summary>
        private static InternalDeviceResponse CreateFailedResponse(InternalDeviceRequest request,
            DeviceResultReason deviceReason = DeviceResultReason.ProtocolError,
            ConfigItemResultReason configItemReason = ConfigItemResultReason.ErrorProtocol)
        {
            // This is a deferred LINQ query, so each enumeration of ConfigItems builds the items
            // again from the request.
            var configItems = request.DeviceRequest.ConfigItems.Select(ci => new ConfigItemResponse
            {
                Name = ci.Name,
                State = new State
                {
                    Result = ConfigItemResultStatus.Error.ToString(),
                    Reason = configItemReason.ToString()
                },
                Value = string.Empty,
                ValueType = ci.ValueType,
                Operation = ci.Operation
            });

            var response = new DeviceResponse
            {
                DeviceIdentifier = request.DeviceRequest.DeviceIdentifier,
                ConfigItems = configItems,
                PerformanceMetrics = new List<string>(),
                State = new State
                {
                    Result = DeviceResultStatus.Incomplete.ToString(),
                    Reason = deviceReason.ToString()
                }
            };

            var deviceResponse = new InternalDeviceResponse
            {
                Response = response
            };

            return deviceResponse;
        }

        /// <summary>
        /// Replaces PerformanceMetrics with one C2 summary line, followed by one C99 line for each
        /// config item that carries a diagnostic. It leaves the list untouched when there are no
        /// config items or the first item has no state.
        /// </summary>
        private static void TraceMetrics(EapDeviceRequestTaskContext taskContext, DeviceResponse deviceResponse)
        {
            if (taskContext == null || deviceResponse?.ConfigItems == null)
            {
                return;
            }

            var configItem = deviceResponse.ConfigItems.FirstOrDefault();
            if (configItem?.State == null)
            {
                return;
            }

            var modelName = taskContext.DeviceRequest?.DeviceRequest?.DeviceIdentifier?.DeviceIdentity?.ModelName;
            var metrics = new List<string>();
            // The summary uses the first config item's name. Elapsed time is given in seconds to
            // three decimals, so 1.23456 s is written as "1.235".
            var summaryMetric = string.Format(
                CultureInfo.InvariantCulture,
                "C2, ci={0}, ci_count={1}, status={2}, reason={3}, elapsed={4:F3}",
                configItem.Name,
                deviceResponse.ConfigItems.Count(),
                deviceResponse.State.Result,
                deviceResponse.State.Reason,
                taskContext.StopWatch.Elapsed.TotalSeconds);
            metrics.Add(summaryMetric);

            foreach (var configItemResponse in deviceResponse.ConfigItems)
            {
                if (configItemResponse.Diagnostic != null)
                {
                    var diagnosticMetric = string.Format(
                        CultureInfo.InvariantCulture,
                        "C99, {0}, {1}, eap_code={2}, eap_reason={3}",
                        TraceData.Model(modelName),
                        TraceData.ConfigItem(configItemResponse.Name),
                        configItemResponse.Diagnostic.EapResultCode,
                        configItemResponse.Diagnostic.EapResultReason);

                    metrics.Add(diagnosticMetric);
                }
            }

            // Assigns a fresh copy of the list, replacing anything set earlier.
            deviceResponse.PerformanceMetrics = new List<string>(metrics);
        }

        /// <summary>
        /// Reports a completion event whose id had no stored context. The request id goes into the
        /// message's custom data.
        /// </summary>
        private void PostMissingTaskMessage(Guid mcoDeviceRequestId)
        {
            var connectorResult = new ServerLogMessageResponse { ET = "EAPDeviceMgr", Status = "MissingTask" };
            connectorResult.CustomData.Add("mcoDeviceRequestId", mcoDeviceRequestId.ToString());
            var workResult = new WorkResult(
                "wr.server_log_msg.default", new Dictionary<string, string>(), connectorResult);
            this.responder.PostResult(workResult);
        }
    }
}
