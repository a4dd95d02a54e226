/*
 * Sends a device request through a communication strategy, optionally throttled per device.
 * SubmitAsync checks cancellation first. When the cloud proxy data asks for throttling, it builds
 * a device matcher, waits for a slot on the rate limiter, runs the request and releases the slot
 * in a finally block; otherwise it runs the request directly. EapSubmitAsync logs the request and
 * stored device addressing, asks the factory for a strategy and executes it. For the default
 * strategy only, it also logs the last good credential state.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Plugins;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Common.Utility.Limiters;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Ext.Persist;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class DeviceManager : IDeviceManager
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DeviceManager", typeof(DeviceManager));
        private readonly ICloudProxyData cloudProxyData;
        private readonly ICommunicationStrategyFactory communicationStrategyFactory;
        /// <summary>
        /// Held for the object's lifetime; each throttled call pairs its wait with a Release in a
        /// finally block.
        /// </summary>
        private IItemRateLimiter<DeviceIdentifierMatcher> deviceRateLimiter;

        public DeviceManager(
            ICloudProxyData cloudProxyData,
            IItemRateLimiter<DeviceIdentifierMatcher> deviceRateLimiter,
            ICommunicationStrategyFactory communicationStrategyFactory)
        {
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(deviceRateLimiter, nameof(deviceRateLimiter));
            Guard.ArgumentNotNull(communicationStrategyFactory, nameof(communicationStrategyFactory));

            this.cloudProxyData = cloudProxyData;
            this.deviceRateLimiter = deviceRateLimiter;
            this.communicationStrategyFactory = communicationStrategyFactory;
        }

        /// <summary>
        /// Defaults performDeviceVerification to true.
        /// </summary>
        public Task<InternalDeviceResponse> SubmitAsync(
            DeviceRequest request,
            OcvStatus ocvStatus,
            DSDevice dsDevice,
            CancellationToken cancelToken)
        {
            return this.SubmitAsync(request, ocvStatus, dsDevice, true, cancelToken);
        }

        public async Task<InternalDeviceResponse> SubmitAsync(
            DeviceRequest request,
            OcvStatus ocvStatus,
            DSDevice dsDevice,
            bool performDeviceVerification,
            CancellationToken cancelToken)
        {
            // The request, its identifier, addressing and config items must be non-null; dsDevice
            // is only read through null-conditional access in this class.
            Guard.ArgumentNotNull(request, nameof(request));
            Guard.ArgumentNotNull(request.DeviceIdentifier, nameof(request.DeviceIdentifier));
            Guard.ArgumentNotNull(request.DeviceIdentifier.Addressing, nameof(request.DeviceIdentifier.Addressing));
            Guard.ArgumentNotNull(request.ConfigItems, nameof(request.ConfigItems));

            // Cancellation is checked only before any work starts. An already cancelled token
            // yields a canceled response instead of an exception, and later cancellation is left
            // to the strategy that receives the token.
            if (cancelToken.IsCancellationRequested)
            {
                Tracer.InfoMsg("SubmitAsync - returning null due to canceling the task.");
                return new InternalDeviceResponse() { Response = DeviceResponse.CreateCanceledResponse(request.DeviceIdentifier) };
            }

            // The trace id ties together the start and completion debug messages of one call; if
            // the strategy throws, no completion message is written.
            Guid traceId = Guid.NewGuid();
            Tracer.DebugMsg("SubmitAsync starting traceId={0}", null, traceId);

            InternalDeviceResponse response;
            if (this.cloudProxyData.ThrottleDeviceRequests)
            {
                // Building the matcher may perform a DNS lookup when the request has only a host
                // name, so this await can take time before the limiter wait begins.
                var deviceIdentifier = await DeviceIdentifierMatcher.CreateMatcherAsync(request.DeviceIdentifier);

                // Throttle device request. you need to wait until a resource (eap thread) is available.
                LimitedItem<DeviceIdentifierMatcher> waiting = await this.deviceRateLimiter.WaitItemRateAsync(deviceIdentifier);

                try
                {
                    // Handle device request. It will take time to complete.
                    response = await this.EapSubmitAsync(request, dsDevice, ocvStatus, cancelToken, performDeviceVerification);
                }
                finally
                {
                    // Release the device wait to release the resource.
                    this.deviceRateLimiter.Release(waiting);
                }
            }
            else
            {
                response = await this.EapSubmitAsync(request, dsDevice, ocvStatus, cancelToken, performDeviceVerification);
            }

            Tracer.DebugMsg("SubmitAsync complete traceId={0}", null, traceId);
            return response;
        }

        /// <summary>
        /// Returns the strategy's response unchanged; the surrounding code only logs.
        /// </summary>
        private async Task<InternalDeviceResponse> EapSubmitAsync(
            DeviceRequest request,
            DSDevice dsDevice,
            OcvStatus ocvStatus,
            CancellationToken cancelToken,
            bool performDeviceVerification)
        {
            // Devices without an id are logged as none; the id is formatted with the invariant
            // culture.
            string deviceId = "none";
            if (request.DeviceIdentifier?.DeviceIdentity?.DeviceId != null)
            {
                deviceId = request.DeviceIdentifier.DeviceIdentity.DeviceId.Value.ToString(CultureInfo.InvariantCulture);
            }

            // Null values print as null. If dsDevice is null, every dsDevice field, including the
            // UUID, prints as null, while a present device with no UUID prints the UUID type's
            // default value.
            Tracer.DebugMsg(
                    "EapSubmitAsync: Entered, request.DeviceIdentifier.Addressing.HostName={0}, request.DeviceIdentifier.Addressing.IPv6Address={1}, request.DeviceIdentifier.Addressing.IPAddress={2}, request.DeviceIdentifier.Addressing.VerifiedHostName={3}, request.DeviceIdentifier.Addressing.VerifiedIPv6Address={4}, request.DeviceIdentifier.Addressing.VerifiedIPAddress={5}, deviceId={6}, dsDevice.Id={7}, dsDevice.Addressing.HostName={8}, dsDevice.Addressing.IPv6Address={9}, dsDevice.Addressing.IPAddress={10}, dsDevice.Addressing.VerifiedHostName={11}, dsDevice.Addressing.VerifiedIPv6Address={12}, dsDevice.Addressing.VerifiedIPAddress={13}, dsDevice.DeviceIntrinsicUuid={14}",
                    null,
                    ToLogString(request.DeviceIdentifier?.Addressing?.HostName),
                    ToLogString(request.DeviceIdentifier?.Addressing?.IPv6Address),
                    ToLogString(request.DeviceIdentifier?.Addressing?.IPAddress),
                    ToLogString(request.DeviceIdentifier?.Addressing?.VerifiedHostName),
                    ToLogString(request.DeviceIdentifier?.Addressing?.VerifiedIPv6Address),
                    ToLogString(request.DeviceIdentifier?.Addressing?.VerifiedIPAddress),
                    deviceId,
                    dsDevice?.Id,
                    ToLogString(dsDevice?.Addressing?.HostName),
                    ToLogString(dsDevice?.Addressing?.IPv6Address),
                    ToLogString(dsDevice?.Addressing?.IPAddress),
                    ToLogString(dsDevice?.Addressing?.VerifiedHostName),
                    ToLogString(dsDevice?.Addressing?.VerifiedIPv6Address),
                    ToLogString(dsDevice?.Addressing?.VerifiedIPAddress),
                    ToLogString(dsDevice?.DeviceIntrinsicUuid.GetValueOrDefault().ToString()));

            // The strategy is chosen from the request identifier and the stored device's Mcid,
            // which is null when there is no stored device.
            ICommunicationStrategy strategy = this.communicationStrategyFactory.CreateCommunicationStrategy(request.DeviceIdentifier, dsDevice?.Mcid);

            // Initializing the ConfigItems
            IEnumerable<ConfigItem> initialConfigItems = Enum.GetNames(typeof(DeviceCache.ConfigItemName)).Select(name => new ConfigItem() { Name = name });

            InternalDeviceResponse response = await strategy.Execute(request, dsDevice, ocvStatus, cancelToken, performDeviceVerification);

            // determine whether, taken in total, credentials were updated.  it's possible that for a given
            // workitem, a user didn't want to user their provided credentials (asked for IP only) but coding in the connector
            // got a new credential.
            if (strategy is DefaultCommunicationStrategy)
            {
                // Except uses ConfigItem's own equality, so this is true only when every name is
                // matched by some requested item under that equality; the branch changes only the
                // log wording.
                if (!initialConfigItems.Except(request.ConfigItems).Any())
                {
                    Tracer.InfoMsg("LastGood state post resolution = {0}", null, dsDevice?.LastGoodCredStore.ToString());
                }
                else
                {
                    Tracer.InfoMsg("LastGood state post work = {0}", null, dsDevice?.LastGoodCredStore.ToString());
                }
            }

            return response;
        }

        /// <summary>
        /// Keeps missing values visible in log text.
        /// </summary>
        private static string ToLogString(string value)
        {
            return value ?? "null";
        }
    }
}
