using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;

namespace IXVEVO.Ralvidor.Connector.Ext.CloudConnect
{
    /// <summary>The CloudConnect work handler.</summary>
    public class CloudConnectWorkHandler : WorkHandler<CloudConnectRequest, CloudConnectResponse>
    {
        /// <summary>A tracer specific to the Cloud Connect work handler class.</summary>
        private static readonly ITracer _tracer = InstrumentationFactory.CreateTracer("CloudConnectWorkHandler", typeof(CloudConnectWorkHandler));

        /// <summary>The device cache.</summary>
        private readonly IDeviceCache deviceCache;

        /// <summary>The device manager.</summary>
        private readonly IDeviceManager deviceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudConnectWorkHandler"/> class.
        /// </summary>
        /// <param name="workResultResponder">The work result responder.</param>
        /// <param name="deviceCache">The device cache.</param>
        /// <param name="deviceManager">The device manager.</param>
        public CloudConnectWorkHandler(IWorkResultResponder workResultResponder, IDeviceCache deviceCache, IDeviceManager deviceManager) : base(workResultResponder)
        {
            Guard.ArgumentNotNull(deviceCache, "deviceCache");
            Guard.ArgumentNotNull(deviceManager, "deviceManager");

            this.deviceCache = deviceCache;
            this.deviceManager = deviceManager;
        }

        /// <summary>Gets the type of the work.</summary>
        public override WorkType WorkType
        {
            get { return WorkType.CloudConnect; }
        }

        /// <summary>
        /// Handles the activity asynchronously.
        /// </summary>
        /// <param name="correlationData">The correlation data.</param>
        /// <param name="request">The request.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        /// <returns>A task denoting completion.</returns>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, CloudConnectRequest request, CancellationToken cancelToken)
        {
            // Use the device cache to resolve the request device id string into a DSDevice.
            DSDevice device = await ResolveDevice(correlationData, request, cancelToken);
            if (device == null)
            {
                // Failure already reported.
                return;
            }

            HPWebServiceGetDetails connectedState = await GetCurrentConnectedState(correlationData, request, device, cancelToken);
            if (connectedState == null)
            {
                // Failure already reported.
                return;
            }

            // Any status other than exactly "Enabled" triggers an enable attempt, including a null
            // status when the JSON has no "status" property.
            if (connectedState.Status != "Enabled")
            {
                bool success = await EnableHPWebServices(correlationData, request, device, cancelToken);
                if (!success)
                {
                    // Failure already reported.
                    return;
                }
            }

            // Ask the device for the postcard, this is an indication the device is enrolled to the cloud.
            // The retry delays are to prevent the initial registration from occurring too long if the enablement takes a few extra seconds.

            int[] retryDelays = new[]
            {
                0 /*[seconds] check immediately for fastest response*/,
                1 /*[seconds] then handle most common quick registration delay*/,1,1,1,1,
                5 /*[seconds] do more in case DC is slower to respond*/,5,5,
                10, /*[seconds] increase delay after fairly quick registration*/
                30
                /*[seconds] this is where we give up, it shouldn't take this long in most environments*/
            };

            // Each delay is paid before the next state poll, so the worst case is
            // 0+1+1+1+1+1+5+5+5+10+30 = 60 seconds of waiting over 11 polls. The 1 minute in the
            // timeout message depends on this sum, so changing the table means changing that text
            // too.
            foreach (int retryDelay in retryDelays)
            {
                // The state checked here is from the previous poll, so a device already registered
                // when first queried skips every delay. The state from the final poll is never
                // checked inside the loop and is handled by the check after it.
                if (connectedState.RegistrationState == "registered")
                {
                    break;
                }

                if (retryDelay > 0)
                {
                    // Task.Delay is not given cancelToken, so a cancellation does not cut a wait
                    // short. It only takes effect at the next device call.
                    await Task.Delay(retryDelay * 1000);
                }
                // A failed poll has already posted a failure result, so the handler returns at
                // once instead of posting a second result.
                connectedState = await GetCurrentConnectedState(correlationData, request, device, cancelToken);
                if (connectedState == null)
                {
                    // Failure already reported.
                    return;
                }
                _tracer.InfoMsg($"Device is not registered, current state is {connectedState.RegistrationState}");
            }

            // The comparison is exact and case-sensitive: any other casing or value from the
            // device counts as not registered.
            if (connectedState.RegistrationState != "registered")
            {
                PostFailureWithResultAndReason(correlationData, request, "HPWebServicesEnableTimeout", "Failed", "Device failed to enable IXVEVO Web Services within 1 minute.");
                return;
            }

            string postcard = await GetPostcard(correlationData, request, device, cancelToken);
            if (postcard == null)
            {
                // Failure already reported.
                return;
            }

            // Report success.
            PostSuccess(correlationData, postcard, request);
        }

        /// <summary>
        /// Call the device cache to retrieve the identity information for the device specified in the controller request.
        /// </summary>
        /// <param name="request">The controller request.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        /// <returns>
        /// The <see cref="DSDevice" /> if found; or <c>null</c> if the controller request could not be resolved to a device
        /// and a failure work result was posted.
        /// </returns>
        private async Task<DSDevice> ResolveDevice(IDictionary<string, string> correlationData, CloudConnectRequest request, CancellationToken cancelToken)
        {
            _tracer.DebugMsg(GetRequestInfoForTrace(request) + ", msg=Attempting to retrieve device identity information.");

            // Resolve the request device id string into a DSDevice.
            DSDeviceResponseResult deviceResult = await deviceCache.ResolveDeviceAsync(request.DeviceId, cancelToken);

            // Check for resolution errors.
            if (deviceResult == null || deviceResult.DSDevice == null || deviceResult.IsFailedOrCanceledDeviceResponse())
            {
                PostResolutionFailure(correlationData, deviceResult, request);
                return null;
            }

            // A device with null addressing is let through. Only addressing that is present and
            // not network-connected is rejected.
            if (deviceResult.DSDevice.Addressing != null && !deviceResult.DSDevice.Addressing.IsNetworkConnectedDevice())
            {
                PostFailureWithResultAndReason(correlationData, request, "NonNetworkConnectedDevice", "Failed", "Device is not a network connected device. Connect device to the network, update addressing, and try again.");
                return null;
            }

            _tracer.DebugMsg(GetRequestInfoForTrace(request) + ", msg=Successfully retrieved device identity information.");

            return deviceResult.DSDevice;
        }

        /// <summary>
        /// Call the device manager to determine if the device is currently enabled.
        /// </summary>
        /// <param name="request">The controller request.</param>
        /// <param name="device">The device.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        private async Task<HPWebServiceGetDetails> GetCurrentConnectedState(IDictionary<string, string> correlationData, CloudConnectRequest request, DSDevice device, CancellationToken cancelToken)
        {
            // Build a device request for the current HPWebServices state.
            DeviceRequest deviceRequest = BuildDeviceRequest(device, new ConfigItem { Name = "HPWebServices" });
            _tracer.DebugMsg(GetRequestInfoForTrace(request) + ", msg=Attempting to retrieve the current IXVEVO Web Services connection state.");
            // Each poll sends a fresh request through the device manager, so a registration wait
            // can make up to 12 device calls.
            InternalDeviceResponse getEnableHPWebServicesResponse = await deviceManager.SubmitAsync(deviceRequest, OcvStatus.Undetermined, device, false, cancelToken);
            if (IsFailedResponse(getEnableHPWebServicesResponse))
            {
                PostDeviceResponseFailure(correlationData, getEnableHPWebServicesResponse, request, "UndeterminedHPWebServicesState", "Failed to determine the current IXVEVO Web Services state.");
                _tracer.ErrorMsg("Failed to connected state");
                return null;
            }

            // Validate the received configuration settings.
            string enabledState = getEnableHPWebServicesResponse?.Response?.ConfigItems?.Where(i => i.Name == "HPWebServices").FirstOrDefault()?.Value?.ToString();
            if (enabledState == null)
            {
                PostDeviceResponseFailure(correlationData, getEnableHPWebServicesResponse, request, "UnexpectedResponseState", "Unexpected response from device. Failed to determine the current IXVEVO Web Services state.");
                _tracer.ErrorMsg("Failed to get json value from HPWebServices");
                return null;
            }

            // Deserialize the device json response
            try
            {
                // If the value is the JSON literal null, this returns null without throwing, so a
                // failure is posted here before returning null.
                var deserialized = JsonConvert.DeserializeObject<HPWebServiceGetDetails>(enabledState);
                if (deserialized == null)
                {
                    PostDeviceResponseFailure(correlationData, getEnableHPWebServicesResponse, request, "UnexpectedResponseState", "Unexpected response from device. Failed to determine the current IXVEVO Web Services state.");
                    return null;
                }
                _tracer.InfoMsg($"{GetRequestInfoForTrace(request)}, msg=Successfully retrieved the current IXVEVO Web Services connection state., value='{deserialized}'");
                return deserialized;
            }
            catch (System.Exception ex)
            {
                PostDeviceResponseFailure(correlationData, getEnableHPWebServicesResponse, request, "UndeterminedHPWebServicesState", "Failed to determine the current IXVEVO Web Services state.");
                _tracer.ErrorMsg($"Failed to convert json to HPWebServiceGetDetails: {enabledState}", ex);
                return null;
            }
        }

        /// <summary>
        /// Handles the workflow for enabling IXVEVO Web Services on the specified device.
        /// </summary>
        /// <param name="request">The controller request.</param>
        /// <param name="device">The device.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        /// <returns>
        /// <c>true</c> if the operation succeeded; <c>false</c> if it failed and a failure work result was posted.
        /// </returns>
        private async Task<bool> EnableHPWebServices(IDictionary<string, string> correlationData, CloudConnectRequest request, DSDevice device, CancellationToken cancelToken)
        {
            // Build a device request to set the HPWebServices enabled.
            ConfigItem enableHPWebServicesConfigItem = new ConfigItem { Name = "HPWebServices", Value = "Enabled", Operation = DeviceItemOperation.Set };
            // This parameter travels with the Set request. The value is passed to the device as it
            // stands.
            enableHPWebServicesConfigItem.Parameters.Add("RegistrationTriggeredBy", "JAM");
            DeviceRequest enableHPWebServicesDeviceRequest = BuildDeviceRequest(device, enableHPWebServicesConfigItem);

            // Attempt to enable IXVEVO Web Services.
            _tracer.DebugMsg(GetRequestInfoForTrace(request) + ", msg=Attempting to enable IXVEVO Web Services.");
            InternalDeviceResponse enableHPWebServicesResponse = await deviceManager.SubmitAsync(enableHPWebServicesDeviceRequest, OcvStatus.Undetermined, device, false, cancelToken);
            // Check response.
            if (IsFailedResponse(enableHPWebServicesResponse))
            {
                // Only a set-verification error has its reason replaced and the internet-access
                // hint added. Other failures pass the device's own reason through unchanged.
                bool isSetVerificationError = IsSetVerficationError(enableHPWebServicesResponse);
                if (isSetVerificationError)
                {
                    // This changes the reason inside the device response, and
                    // PostDeviceResponseFailure reads it just after. The order of these two calls
                    // therefore matters.
                    UpdateReason(enableHPWebServicesResponse, "HPWebServicesEnableError");
                }
                PostDeviceResponseFailure(correlationData, enableHPWebServicesResponse, request, "HPWebServicesEnableError",
                    "Failed to enable IXVEVO Web Services." + (isSetVerificationError ? " Verify the device has internet access." : string.Empty));
                return false;
            }

            _tracer.InfoMsg(GetRequestInfoForTrace(request) + ", msg=Successfully enabled IXVEVO Web Services.");
            return true;
        }

        /// <summary>
        /// Calls the device manager to get the device postcard.
        /// </summary>
        /// <param name="request">The controller request.</param>
        /// <param name="device">The device.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        /// <returns>The device cloud identity value or <c>null</c> if a failure response was posted.</returns>
        private async Task<string> GetPostcard(IDictionary<string, string> correlationData, CloudConnectRequest request, DSDevice device, CancellationToken cancelToken)
        {
            // Build a device request for the postcard.
            DeviceRequest deviceRequest = BuildDeviceRequest(device, new ConfigItem { Name = "ClaimPostcard" });

            // Get the device postcard.
            _tracer.DebugMsg(GetRequestInfoForTrace(request) + ", msg=Attempting to retrieve device postcard.");
            InternalDeviceResponse deviceResponse = await deviceManager.SubmitAsync(deviceRequest, OcvStatus.Undetermined, device, false, cancelToken);
            // Check response.
            if (IsFailedResponse(deviceResponse))
            {
                PostDeviceResponseFailure(correlationData, deviceResponse, request, "UnexpectedResponseState", "Failed to retrieve device cloud identity.");
                return null;
            }

            // Validate the received ClaimPostcard configuration settings.
            string postcard = GetConfigItemValue(deviceResponse, "ClaimPostcard");
            // An empty postcard is rejected as well as a missing one, so success is only posted
            // with a non-empty value.
            if (string.IsNullOrEmpty(postcard))
            {
                PostDeviceResponseFailure(correlationData, deviceResponse, request, "DeviceReturnedEmptyPostcard", "Failed to retrieve device cloud identity.");
                return null;
            }

            _tracer.DebugMsg(GetRequestInfoForTrace(request) + ", msg=Successfully retrieved device cloud identity.");

            return postcard;
        }

        /// <summary>
        /// Build a <see cref="DeviceRequest"/> that targets the specified device without and request configuration
        /// with the specified <see cref="ConfigItem"/>.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="configItem">The configuration item.</param>
        /// <returns>The device request.</returns>
        private static DeviceRequest BuildDeviceRequest(DSDevice device, ConfigItem configItem)
        {
            // The request targets the device by its identity and resolution addressing, and
            // carries exactly one config item.
            return new DeviceRequest
            {
                DeviceIdentifier = new DeviceIdentifier
                {
                    DeviceIdentity = device.DeviceIdentity,
                    Addressing = device.ResolutionAddressing
                },
                ConfigItems = new List<ConfigItem> { configItem }
            };
        }

        /// <summary>
        /// Posts a work result failure for the given device resolution result and the specified controller request.
        /// </summary>
        /// <param name="result">The device resolution result.</param>
        /// <param name="request">The controller request.</param>
        private void PostResolutionFailure(IDictionary<string, string> correlationData, DSDeviceResponseResult result, CloudConnectRequest request)
        {
            string message = string.Empty;
            string stateReason = result?.DeviceResponse?.State?.Reason;
            string stateResult = result?.DeviceResponse?.State?.Result;
            // The branches are ordered to match the checks in ResolveDevice. A failed response
            // that is neither null, deviceless nor canceled keeps the device's own reason and
            // result and gets an empty message.
            if (result == null)
            {
                message = "Failed to resolve a device from the passed device ID.";
                stateReason = "DeviceResolutionFailure";
                stateResult = "Failed";
            }
            else if (result.DSDevice == null)
            {
                message = "Failed to find the passed device ID in connector device list.";
                stateReason = "DeviceIdNotFoundInDeviceCache";
                stateResult = "Failed";
            }
            else if (result.IsCanceledDeviceResponse())
            {
                // Device manager request was canceled.
                message = "Cloud connect operation was canceled.";
                // Don't replace the reason or result.
            }

            // Reason and result can still be null here if the device response carried none on the
            // failed or canceled path.
            PostFailureWithResultAndReason(correlationData, request, stateReason, stateResult, message);
        }

        /// <summary>
        /// Posts a work result failure for the <see cref="InternalDeviceResponse"/> response,
        /// the specified controller request, and the specified null state reason in case the device did not return an expected state reason.
        /// </summary>
        /// <param name="result">The device response.</param>
        /// <param name="request">The controller request.</param>
        /// <param name="nullReason">The state reason to post if the result does not have a result reason.</param>
        /// <param name="message">The message.</param>
        private void PostDeviceResponseFailure(IDictionary<string, string> correlationData, InternalDeviceResponse result, CloudConnectRequest request, string nullReason, string message)
        {
            // Post the error with the result and reason from the device response when present.
            string stateReason = result?.Response?.State?.Reason ?? nullReason; // post the specified reason if none was in the response
            string stateResult = result?.Response?.State?.Result ?? "Failed"; // Use failed if none present
            // A device result of "Success" on a path that is reporting a failure is rewritten to
            // "Failed", so the service never reads a failure result as a running long job.
            if (stateResult == "Success")
            {
                // Connector expects Success when the plugin is running a long-running job.
                stateResult = "Failed";
            }

            PostFailureWithResultAndReason(correlationData, request, stateReason, stateResult, message);
        }

        /// <summary>
        /// Posts a work result failure for the specified state and controller request.
        /// </summary>
        /// <param name="request">The controller request.</param>
        /// <param name="stateReason">The state reason.</param>
        /// <param name="stateResult">The state result.</param>
        /// <param name="message">The message.</param>
        private void PostFailureWithResultAndReason(IDictionary<string, string> correlationData, CloudConnectRequest request, string stateReason, string stateResult, string message)
        {
            _tracer.ErrorMsg(
                GetRequestInfoForTrace(request) + ", operation_result=" + stateResult
                + ", reason=" + stateReason + (string.IsNullOrEmpty(message) ? string.Empty : ", msg=" + message));

            // Postcard is always null on failure, and OperationResult carries whatever result
            // string was chosen by the caller.
            CloudConnectResponse failureResponse = new CloudConnectResponse
            {
                CustomerId = request.CustomerId,
                DeviceId = request.DeviceId,
                FailureDetails = new FailureDetails { Reason = stateReason, Message = message },
                OperationId = request.OperationId,
                OperationResult = stateResult,
                RequestId = request.RequestId,
                Postcard = null
            };

            // Every path in HandleAsync posts exactly one result, either here or in PostSuccess,
            // and then stops.
            PostResult(CreateWorkResult(correlationData, failureResponse));
        }

        /// <summary>
        /// Posts a work result success.
        /// </summary>
        /// <param name="postcard">The postcard.</param>
        /// <param name="request">The controller request.</param>
        private void PostSuccess(IDictionary<string, string> correlationData, string postcard, CloudConnectRequest request)
        {
            CloudConnectResponse successResponse = new CloudConnectResponse
            {
                CustomerId = request.CustomerId,
                DeviceId = request.DeviceId,
                OperationId = request.OperationId,
                OperationResult = "Success",
                RequestId = request.RequestId,
                Postcard = postcard
            };

            WorkResult finalResponse = CreateWorkResult(correlationData, successResponse);

            PostResult(finalResponse);
        }

        /// <summary>
        /// Gets a request information string for tracing.
        /// </summary>
        /// <param name="request">The request to summarize.</param>
        /// <returns>A request information string for tracing.</returns>
        private static string GetRequestInfoForTrace(CloudConnectRequest request)
        {
            return $"request_id={request.RequestId}, customer_id={request.CustomerId}, device_id={request.DeviceId}, "
                + $"operation_id={request.OperationId}";
        }

        /// <summary>
        /// Creates a work result for the specified response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>A <see cref="WorkResult"/>.</returns>
        private static WorkResult CreateWorkResult(IDictionary<string, string> correlationData, CloudConnectResponse response)
        {
            // Success and failure share this envelope, so the service tells them apart only by
            // OperationResult and FailureDetails.
            return new WorkResult
            {
                CorrelationData = new Dictionary<string, string>(correlationData) { ["JobType"] = "CloudConnect" },
                Descriptor = "wr.cloud_connect",
                DescriptorSpecified = true,
                WorkType = "CloudConnect",
                Response = response
            };
        }

        /// <summary>
        /// Gets the config item value for <paramref name="itemName"/> from the specified response or <c>null</c>
        /// if it does not exist.
        /// </summary>
        /// <param name="connectedStateResponse">The device response.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <returns>The config item value or <c>null</c> if not found.</returns>
        private static string GetConfigItemValue(InternalDeviceResponse connectedStateResponse, string itemName)
        {
            // Unlike IsFailedResponse, this dereferences the response without a null check. It
            // relies on the caller having already rejected a null response.
            ConfigItemResponse configItemResponse = connectedStateResponse.ConfigItems?.FirstOrDefault(cir => cir.Name == itemName);
            // A value that is not a string gives null, which the caller reports as an empty
            // postcard.
            return configItemResponse?.Value as string;
        }

        /// <summary>
        /// Determines whether the response is missing a state result or has a state result that is not success.
        /// </summary>
        /// <param name="deviceResponse">The response to check.</param>
        /// <returns>
        /// <c>true</c> if there is no state result or <see cref="DeviceResponse.IsSuccessResponse()"/> returns <c>false</c>.
        /// </returns>
        private static bool IsFailedResponse(InternalDeviceResponse deviceResponse)
        {
            // A null response, state or result counts as failed. Every caller can therefore rely
            // on Response.State being present once this returns false.
            return deviceResponse?.Response?.State?.Result == null || !deviceResponse.Response.IsSuccessResponse();
        }

        /// <summary>
        /// Determines whether [is set verfication error] [the specified enable h p web services response].
        /// </summary>
        /// <param name="enableHPWebServicesResponse">The enable h p web services response.</param>
        private static bool IsSetVerficationError(InternalDeviceResponse enableHPWebServicesResponse)
        {
            // This is false when the reason is missing, so a response with no reason is never
            // treated as a set-verification error.
            return !(enableHPWebServicesResponse?.Response?.State?.Reason == null
                || enableHPWebServicesResponse.Response.State.ReasonAsEnum() != DeviceResultReason.SetVerificationError);
        }

        /// <summary>
        /// Updates the reason.
        /// </summary>
        /// <param name="enableHPWebServicesResponse">The enable h p web services response.</param>
        /// <param name="newReason">The new reason.</param>
        private static void UpdateReason(InternalDeviceResponse enableHPWebServicesResponse, string newReason)
        {
            // When the device gave no reason, nothing is written here, and the nullReason passed
            // to PostDeviceResponseFailure supplies the same value.
            if (enableHPWebServicesResponse?.Response?.State?.Reason != null)
            {
                enableHPWebServicesResponse.Response.State.Reason = newReason;
            }
        }
    }

    /// <summary>
    /// This maps the JSON held in the HPWebServices config value. Only Status and RegistrationState
    /// are read by the handler.
    /// </summary>
    internal class HPWebServiceGetDetails
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "stack")]
        public string Stack { get; set; }

        [JsonProperty(PropertyName = "registrationState")]
        public string RegistrationState { get; set; }
    }
}
