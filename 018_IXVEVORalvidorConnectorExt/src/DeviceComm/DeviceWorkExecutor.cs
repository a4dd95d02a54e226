using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Extended debug device command executor.
    /// </summary>
    public class DeviceWorkExecutor : IDeviceWorkExecutor
    {   private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DeviceWorkExecutor));

        /// <summary>
        /// Reference to the device manager.
        /// </summary>
        private readonly IDeviceManager deviceManager;

        private readonly IDeviceCache deviceCache;

        /// <summary>
        /// Provides a new instance of the DeviceWorkExecutor class.
        /// </summary>
        public DeviceWorkExecutor(IDeviceManager deviceManager,
                                  IDeviceCache deviceCache)
        {
            Guard.ArgumentNotNull(deviceManager, "deviceManager");
            Guard.ArgumentNotNull(deviceCache, "deviceCache");

            this.deviceManager = deviceManager;
            this.deviceCache = deviceCache;
        }

        /// <summary>
        /// Performs the device work
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public async Task<DeviceResponse> PerformDeviceWorkAsync(
            DeviceRequest request,
            CancellationToken cancelToken)
        {
            // NotApplicable means no status was supplied, so the overload below takes the status
            // from the cached device.
            return await PerformDeviceWorkAsync(request, OcvStatus.NotApplicable, cancelToken);
        }

        public async Task<DeviceResponse> PerformDeviceWorkAsync(
            DeviceRequest request,
            OcvStatus ocvStatus,
            CancellationToken cancelToken)
        {
            var sw = Stopwatch.StartNew();
            Tracer.DebugMsg("Device Resolution begins:");

            var dsDeviceResponseResult = await deviceCache.ResolveDeviceAsync(request.DeviceIdentifier, cancelToken);
            var dsDevice = dsDeviceResponseResult.DSDevice;

            // Failed or ignored resolution returns early without contacting the device, giving
            // each requested config item the resolution's result and reason.
            if ( dsDeviceResponseResult.DeviceResponse.State.Result == DeviceResultStatus.DeviceQueryFailed.ToString() ||
                 dsDeviceResponseResult.DeviceResponse.State.Result == DeviceResultStatus.Ignored.ToString())
            {
                dsDeviceResponseResult.InternalDeviceResponse.Response.ConfigItems = GetDeviceRequestConfigItems(request, dsDeviceResponseResult.DeviceResponse);
                return dsDeviceResponseResult.InternalDeviceResponse.Response;
            }

            if (dsDevice != null)
            {
                if (ocvStatus == OcvStatus.NotApplicable)
                {
                    // A status that does not parse leaves ocvStatus at its default enum value,
                    // because TryParse overwrites the out value even when it fails.
                    Enum.TryParse(dsDevice.OcvStatus, out ocvStatus);
                }

                // Requests use the address chosen during resolution, and the retries below replace
                // it only on hostname failure.
                request.DeviceIdentifier.Addressing = dsDevice.ResolutionAddressing;
            }

            Tracer.DebugMsg("PerformDeviceWorkAsync before deviceManager.SubmitAsync");
            var internalDeviceResponse = await deviceManager.SubmitAsync(request, ocvStatus, dsDevice, cancelToken);

            if (dsDevice != null)
            {
                // The fallback retries run only when resolution chose a hostname, because
                // address-based requests have no other address to fall back to.
                if (dsDevice.ResolutionAddressMethod == AddressingMethod.HostName)
                {
                    // handle host name failure errors, regardless of error
                    // handle model resolution errors ex. "GL522-DCCCCC" because "GL522" not unique
                    if (HasHostnameFailedResponseState(internalDeviceResponse.Response) ||
                        HasHostnameFailedResponseConfigItemsState(internalDeviceResponse.Response))
                    {
                        Tracer.InfoMsg("hostname=" + internalDeviceResponse.Response.DeviceIdentifier.Addressing.HostName +
                            ", result=" + internalDeviceResponse.Response.State .Result + ", reason=" + internalDeviceResponse.Response.State.Reason +
                            ", msg=Request failed using hostname after model resolution.");

                        // try with IPv6
                        // NOTE: This will use IPAddress addressing for (SDS/DSS, Pull) potentially bypassing IPv6 addressing for those.
                        if (dsDevice.Addressing.IPv6Address != null)
                        {
                            Tracer.InfoMsg("hostname=" + internalDeviceResponse.DeviceIdentifier.Addressing.HostName + 
                                ",  ipv6address=" + dsDevice.Addressing.IPv6Address + 
                                ", result=" + internalDeviceResponse.Response.State.Result + ", reason=" + internalDeviceResponse.Response.State.Reason +
                                ", msg=Attempting IPv6 address after failure with hostname following model resolution.");

                            // Each retry replaces the whole Addressing object, so only one address
                            // form is sent per attempt.
                            request.DeviceIdentifier.Addressing = new Addressing {IPv6Address = dsDevice.Addressing.IPv6Address};
                            internalDeviceResponse = await deviceManager.SubmitAsync(request, ocvStatus, dsDevice, cancelToken);
                        }

                        // try with IPv4
                        if ((dsDevice.Addressing.IPAddress != null && dsDevice.Addressing.IPv6Address == null) ||
                            (dsDevice.Addressing.IPAddress != null && dsDevice.Addressing.IPv6Address != null &&
                            (HasIPv6AddressFailedResponseState(internalDeviceResponse.Response) || 
                            HasIPv6AddressFailedResponseConfigItemsState(internalDeviceResponse.Response))))
                        {
                            Tracer.InfoMsg("hostname=" + internalDeviceResponse.DeviceIdentifier.Addressing.HostName +
                                ",  ipv4address=" + dsDevice.Addressing.IPAddress +
                                ", result=" + internalDeviceResponse.Response.State.Result + ", reason=" + internalDeviceResponse.Response.State.Reason +
                                ", msg=Attempting IPv4 address after failure with hostname following model resolution.");

                            request.DeviceIdentifier.Addressing = new Addressing {IPAddress = dsDevice.Addressing.IPAddress};
                            internalDeviceResponse = await deviceManager.SubmitAsync(request, ocvStatus, dsDevice, cancelToken);
                        }
            
                    }
                }
            }

            // Credential state from the resolution response is carried over when the device
            // response lacks it.
            var deviceResponse = PreserveCredentialStateInformation(internalDeviceResponse.Response, dsDeviceResponseResult.DeviceResponse);
            Tracer.DebugMsg("PerformDeviceWorkAsync after deviceManager.SubmitAsync");

            Tracer.InfoMsg("DeviceRequest complete. et=DWE1, deviceId={0}, deviceAddress={1}, configItemsCount={2}, firstConfig={3}, status={4} elapsed={5}s", null,
                            dsDevice?.DeviceIdentity?.DeviceId, dsDevice?.Addressing?.Address, 
                            request.ConfigItems?.Count(),request.ConfigItems?.FirstOrDefault()?.Name,
                            deviceResponse?.State?.Reason, sw.Elapsed.TotalSeconds.ToString("F3", CultureInfo.InvariantCulture ));

            // The stopwatch is stopped after the log line, so the elapsed time logged includes
            // everything up to that point.
            sw.Stop();

            return deviceResponse;
        }

        private static bool HasHostnameFailedResponseConfigItemsState(DeviceResponse internalDeviceResponse)
        {
            if (internalDeviceResponse.State.ResultAsEnum() == DeviceResultStatus.Failed &&
                   internalDeviceResponse.State.ReasonAsEnum() == DeviceResultReason.DeviceModelResolutionFailed)
            {
                // A model-resolution failure counts as a hostname failure when any item reports
                // host-resolve or connection errors. With none of the first two, the unreachable
                // check decides.
                if (!internalDeviceResponse.ConfigItems.Any(x => x.State.ReasonAsEnum() == DeviceResultReason.CannotResolveHost))
                {
                    if (!internalDeviceResponse.ConfigItems.Any(x => x.State.ReasonAsEnum() == DeviceResultReason.DeviceToIPConnectionError))
                    {
                        return internalDeviceResponse.ConfigItems.Any(x => x.State.ReasonAsEnum() == DeviceResultReason.DestinationTargetHostUnreachable);
                    }
                }

                return true;
            }

            return false;
        }
        private static bool HasHostnameFailedResponseState(DeviceResponse internalDeviceResponse)
        {
            return internalDeviceResponse.State.ResultAsEnum() == DeviceResultStatus.DeviceQueryFailed && (
                            internalDeviceResponse.State.ReasonAsEnum() == DeviceResultReason.CannotResolveHost ||
                           internalDeviceResponse.State.ReasonAsEnum() == DeviceResultReason.DeviceToIPConnectionError ||
                           internalDeviceResponse.State.ReasonAsEnum() == DeviceResultReason.DestinationTargetHostUnreachable);
        }
        private static bool HasIPv6AddressFailedResponseConfigItemsState( DeviceResponse deviceResponse)
        {
            if (deviceResponse.State.ResultAsEnum() == DeviceResultStatus.Failed &&
                    deviceResponse.State.ReasonAsEnum() == DeviceResultReason.DeviceModelResolutionFailed)
            {
                // The IPv4 retry after IPv6 is triggered only by CannotResolveHost, not by
                // connection or unreachable errors.
                return deviceResponse.ConfigItems.Any(x => x.State.ReasonAsEnum() == DeviceResultReason.CannotResolveHost);
            }

            return false;
        }
        private static bool HasIPv6AddressFailedResponseState(DeviceResponse deviceResponse)
        {
            return deviceResponse.State.ResultAsEnum() == DeviceResultStatus.DeviceQueryFailed && deviceResponse.State.ReasonAsEnum() == DeviceResultReason.CannotResolveHost;
        }

        private static IEnumerable<ConfigItemResponse> GetDeviceRequestConfigItems(DeviceRequest request, DeviceResponse response)
        {
            List<ConfigItemResponse> requestConfigItemResponses = new List<ConfigItemResponse>();
            foreach (var ci in request.ConfigItems)
            {
                requestConfigItemResponses.Add(GetConfigItemResponse(ci, response));
            }

            return requestConfigItemResponses;
        }

        private static ConfigItemResponse GetConfigItemResponse(ConfigItem item, DeviceResponse response)
        {
            var requestConfigItemResponse = new ConfigItemResponse()
            {
                Name = item.Name,
                State = new State()
                {
                    Result = response.State.Result,
                    Reason = response.State.Reason
                }
            };

            return requestConfigItemResponse;
        }

        private static DeviceResponse PreserveCredentialStateInformation(DeviceResponse recentDeviceResponse,
            DeviceResponse oldDeviceResponse )
        {
            if (recentDeviceResponse == null )
            {
                // A null response is passed through, so there is nothing to wrap.
                return recentDeviceResponse;
            }
            
            // The wrapping is done only once: a response that already carries credential state is
            // left as it is.
            if (oldDeviceResponse is CredentialStateDeviceResponse csDeviceResponse && !(recentDeviceResponse is CredentialStateDeviceResponse))
            {
                var credentialStateInformation = csDeviceResponse.CredentialState;
                recentDeviceResponse = new CredentialStateDeviceResponse(recentDeviceResponse, credentialStateInformation);
            }

            return recentDeviceResponse;
        }
    }
}
