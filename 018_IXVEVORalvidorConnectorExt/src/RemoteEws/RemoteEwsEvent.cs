/*
 * Works out whether remote EWS write operations are allowed for a device, based on the device's
 * CSRF prevention setting. The full constructor either allows writes at once or starts a lookup
 * and returns without waiting for it. The lookup sends one ConfigGeneric request for the
 * "CSRFPrevention" config item through the device work executor. When it finishes, its result
 * becomes WriteOperationsAllowed, and WriteOperationsReason may take the device's reason text.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    public class RemoteEwsEvent : RalvidorEvent
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("RemoteEwsEvent", typeof(RemoteEwsEvent));

        /// <summary>
        /// Set only by the full constructor; after the parameterless constructor it stays null.
        /// </summary>
        private readonly IDeviceWorkExecutor deviceWorkExecutor;

        public DeviceIdentifier DeviceIdentifier { get; set; }

        public string RemoteEwsWebServiceLocation { get; set; }

        public bool WriteOperationsAllowed { get; set; }

        public string WriteOperationsReason { get; set; }

        public RemoteEwsEvent()
        {
        }

        /// <summary>
        /// Both the device and the executor must be non-null. WriteOperationsReason starts empty
        /// and may be replaced once the CSRF check completes.
        /// </summary>
        public RemoteEwsEvent(DSDevice device, IDeviceWorkExecutor deviceWorkExecutor, string remoteEwsWebServiceLocation, bool isCsrfPreventionRequired, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(device, nameof(device));
            Guard.ArgumentNotNull(deviceWorkExecutor, nameof(deviceWorkExecutor));

            this.deviceWorkExecutor = deviceWorkExecutor;
            RemoteEwsWebServiceLocation = remoteEwsWebServiceLocation;
            DeviceIdentifier = device.ToDeviceIdentifier();
            // Nullable and used only in log messages, so a device without an identity still logs,
            // with an empty id.
            long? deviceId = DeviceIdentifier?.DeviceIdentity?.DeviceId;
            WriteOperationsReason = string.Empty;

            if (isCsrfPreventionRequired)
            {
                Tracer.InfoMsg(
                    $"CSRF prevention is required. Going to check if it is enabled in a new thread. For now considering it disabled for device {deviceId}");
                // The returned task is not awaited. WriteOperationsAllowed keeps its default false
                // until the check completes and assigns its result. Any exception is caught inside
                // the check, so the unobserved task does not fault.
                CheckandSetCSRFPreventionAsync(device, cancelToken);
            }
            else
            {
                Tracer.InfoMsg(
                    $"CSRF prevention is not required by the user for device {deviceId}. All HTTP methods are allowed");
                // Skipping the check means every HTTP method is permitted right away.
                WriteOperationsAllowed = true;
            }
        }

        private async Task CheckandSetCSRFPreventionAsync(DSDevice device, CancellationToken cancelToken)
        {
            WriteOperationsAllowed = await CheckCSRFPreventionAsync(device, cancelToken);
        }

        /// <summary>
        /// Returns true only when the request succeeds, the first returned item is named
        /// "CSRFPrevention", and its value is "true" in any letter case. Every other path,
        /// exceptions included, logs and returns false.
        /// </summary>
        public async Task<bool> CheckCSRFPreventionAsync(DSDevice device, CancellationToken cancelToken)
        {
            var configItemName = "CSRFPrevention";
            try
            {
                var deviceResponse = await GetDeviceResponseFromConfigItem(configItemName, deviceWorkExecutor, device, cancelToken);

                if (deviceResponse.State.Result == DeviceResultStatus.Success.ToString())
                {
                    // Only the first returned item is examined. An empty collection makes First
                    // throw, which the catch below turns into false.
                    var config = deviceResponse.ConfigItems.First();
                    if (config.Name == configItemName)
                    {
                        // ToLower makes "True" and "TRUE" match. A null or non-string value throws
                        // and also ends as false.
                        if ((config.Value as string).ToLower() == "true")
                        {
                            Tracer.InfoMsg(
                                $"device {device.DeviceIdentity.DeviceId} has CSRF Prevention enabled");
                            WriteOperationsReason = deviceResponse.State.Reason;
                            return true;
                        }
                        else
                        {
                            Tracer.InfoMsg(
                                $"Found config item {config.Name} with a value of {config.Value}");
                        }
                    }
                    else
                    {
                        Tracer.InfoMsg(
                            $"Expected config item {configItemName} but found config item {config.Name}");
                    }
                }
                else
                {
                    // A failed request keeps the device's reason even though writes stay
                    // disallowed.
                    WriteOperationsReason = deviceResponse.State.Reason;
                    Tracer.InfoMsg(
                        $"Unable to find {configItemName} deviceResponse.State.Result is {deviceResponse.State.Result} Reason is {deviceResponse.State.Reason}");
                }
            }
            catch (Exception exc)
            {
                Tracer.ErrorMsg("GetBoolFromDeviceResponseAsync() Exception occured ", exc);
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh identifier from the device's addressing and identity, with a single Get
        /// item, then awaits the executor's response.
        /// </summary>
        private static async Task<DeviceResponse> GetDeviceResponseFromConfigItem(string configItemName, IDeviceWorkExecutor deviceWorkExecutor, DSDevice device, CancellationToken cancelToken)
        {
            var configItems = new[] { new ConfigItem() { Name = configItemName, Operation = DeviceItemOperation.Get }, };

            var deviceIdentifier = new DeviceIdentifier()
            {
                Addressing = device.Addressing,
                DeviceIdentity = device.DeviceIdentity,
            };

            var deviceRequest = GetDeviceRequest(deviceIdentifier, configItems);
            var deviceResponse = await deviceWorkExecutor.PerformDeviceWorkAsync(deviceRequest, cancelToken);

            return deviceResponse;
        }

        /// <summary>
        /// The operation is sent as the name of WorkType.ConfigGeneric.
        /// </summary>
        internal static DeviceRequest GetDeviceRequest(DeviceIdentifier deviceIdentifier, IEnumerable<ConfigItem> configItems)
        {
            return new DeviceRequest()
            {
                ConfigItems = configItems,
                DeviceIdentifier = deviceIdentifier,
                Operation = WorkType.ConfigGeneric.ToString()
            };
        }
    }
}
