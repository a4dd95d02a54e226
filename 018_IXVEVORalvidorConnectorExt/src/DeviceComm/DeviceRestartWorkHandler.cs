/*
 * Carries out a device restart request in two device operations and reports the outcome. The
 * device is resolved through the cache, its SysUpTime is read and recorded, and then DeviceReset
 * is set to PowerCycleReset; each early exit posts a result and returns. When the reset succeeds,
 * an Accepted/DeviceRestarting result is posted, a reboot monitor is inserted with the enriched
 * correlation data, and a RebootDeviceMonitorEvent is published. The shared correlation dictionary
 * is changed in place throughout, and PostRestartResult picks the output channel from its
 * PublishType entry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class DeviceRestartWorkHandler : WorkHandler<DeviceRestartRequest, DeviceRestartResponse>
    {
        /// <summary>
        /// Queue descriptor used by PostRestartResult whenever the PublishType correlation entry is
        /// present and not equal to WorkType.
        /// </summary>
        private const string Descriptor = "wr.device.op.devicerestart";
        private readonly IDeviceManager deviceManager;
        private readonly IDeviceCache deviceCache;
        private readonly IDeviceDS deviceDS;
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(DeviceRestartWorkHandler), typeof(DeviceRestartWorkHandler));

        public DeviceRestartWorkHandler(
            IWorkResultResponder workResultResponder,
            IDeviceManager deviceManager,
            IDeviceCache deviceCache,
            IDeviceDS deviceDS)
            : base(workResultResponder)
        {
            Guard.ArgumentNotNull(deviceManager, nameof(deviceManager));
            Guard.ArgumentNotNull(deviceCache, nameof(deviceCache));
            Guard.ArgumentNotNull(deviceDS, nameof(deviceDS));

            this.deviceManager = deviceManager;
            this.deviceCache = deviceCache;
            this.deviceDS = deviceDS;
        }

        /// <summary>
        /// Each path that completes posts at least one result; the success path can post two,
        /// Accepted first and then Failed/RetryLimitReached if the monitor cannot be inserted. Code
        /// after the try block uses finalOpResponse and dsDevice, which holds because every path
        /// that leaves them unset returns inside the try or the catch.
        /// </summary>
        protected override async Task HandleAsync(
            IDictionary<string, string> correlationData,
            DeviceRestartRequest request,
            CancellationToken cancelToken)
        {
            Tracer.InfoMsg("Received Device Restart Request");

            Guard.ArgumentNotNull(request, nameof(request));

            var deviceRestartResponse = new DeviceRestartResponse
            {
                DeviceId = request.DeviceId,
                CustomerId = request.CustomerId,
                State = new State()
            };

            DeviceResponse finalOpResponse = null;
            // Without a PublishType entry the result goes out through the work type; any present
            // value other than WorkType sends it to the Descriptor queue.
            string publishType = "WorkType";
            if (correlationData.TryGetValue("PublishType", out string type))
            {
                publishType = type;
            }

            DSDevice dsDevice;
            try
            {
                Tracer.DebugMsg("HandleAsync before deviceCache.ResolveDeviceAsync");

                var deviceResponseResult = await deviceCache.ResolveDeviceAsync(request.DeviceId, cancelToken);

                Tracer.DebugMsg("HandleAsync after deviceCache.ResolveDeviceAsync");

                dsDevice = deviceResponseResult.DSDevice;

                // A failed or canceled resolution reuses the state from the resolved internal
                // response instead of building one here.
                if (deviceResponseResult.IsFailedOrCanceledDeviceResponse())
                {
                    deviceRestartResponse.State = deviceResponseResult.InternalDeviceResponse?.Response.State;
                    PostRestartResult(publishType, correlationData, deviceRestartResponse);
                    return;
                }

                // A successful resolution with no device record is reported as Failed with
                // DeviceUnreachable.
                if (dsDevice == null)
                {
                    deviceRestartResponse.State.Result = DeviceResultStatus.Failed.ToString();
                    deviceRestartResponse.State.Reason = DeviceResultReason.DeviceUnreachable.ToString();
                    PostRestartResult(publishType, correlationData, deviceRestartResponse);
                    return;
                }

                Tracer.DebugMsg($"Adding IPv6Address={dsDevice.Addressing.IPv6Address} to correlation data");
                Tracer.DebugMsg($"Adding IPAddress={dsDevice.Addressing.IPAddress} to correlation data");
                Tracer.DebugMsg($"Adding HostName={dsDevice.Addressing.HostName} to correlation data");
                // These entries, like SysUpTime and CustomerId later, go into the caller's
                // dictionary and travel with every posted result and into the reboot monitor; Add
                // throws if a key is already present, which the catch turns into
                // Failed/GeneralErrors.
                correlationData.Add("IPv6Address", dsDevice.Addressing.IPv6Address);
                correlationData.Add("IPAddress", dsDevice.Addressing.IPAddress);
                correlationData.Add("HostName", dsDevice.Addressing.HostName);

                // The first request reads SysUpTime; its outcome does not stop the restart, since
                // a null response only skips recording the value.
                var configItems = new ConfigItem[]
                {
                    new ConfigItem { Name = "SysUpTime", Operation = DeviceItemOperation.Read }
                };
                var identifier = new DeviceIdentifier
                {
                    Addressing = dsDevice.ResolutionAddressing,
                    DeviceIdentity = dsDevice.DeviceIdentity
                };
                var deviceRequest = DeviceMonitorModule.GetDeviceRequest(identifier, configItems);

                Tracer.InfoMsg($"Retrieving SysUpTime from device {deviceRequest.DeviceIdentifier.DeviceIdentity.DeviceId} at {deviceRequest.DeviceIdentifier.Addressing.Address}");
                Tracer.DebugMsg("HandleAsync before SysUpTime deviceManager.SubmitAsync");
                var result = await deviceManager.SubmitAsync(deviceRequest, OcvStatus.Untouched, dsDevice, cancelToken);

                Tracer.DebugMsg("HandleAsync after SysUpTime deviceManager.SubmitAsync");
                var opResponse = result.Response;
                if (opResponse != null)
                {
                    string sysUpTime = null;
                    // If several items are named SysUpTime, the last one wins.
                    foreach (var response in opResponse.ConfigItems)
                    {
                        if (response.Name == "SysUpTime")
                        {
                            sysUpTime = response.Value?.ToString();
                        }
                    }

                    Tracer.InfoMsg($"SysUpTime Response before restarting result={opResponse.State.Result}, reason={opResponse.State.Reason}, value={sysUpTime}");
                    // The uptime from before the restart is kept in the correlation data, so the
                    // reboot monitor inserted below receives it.
                    if (sysUpTime != null)
                    {
                        Tracer.DebugMsg($"Adding SysUpTime={sysUpTime} (hundredths of a second) to correlation data");
                        correlationData.Add("SysUpTime", sysUpTime);
                    }
                }
                
                // The second request sets DeviceReset to PowerCycleReset using the same addressing
                // and identity as the uptime read; both use OcvStatus.Untouched, so no OCV subitem
                // filtering applies to their responses.
                configItems = new ConfigItem[] {
                    new ConfigItem {
                        Name = "DeviceReset",
                        Value = "PowerCycleReset",
                        Operation =  DeviceItemOperation.Set }
                };
                
                identifier = new DeviceIdentifier
                {
                    Addressing = dsDevice.ResolutionAddressing,
                    DeviceIdentity = dsDevice.DeviceIdentity
                };
                deviceRequest = DeviceMonitorModule.GetDeviceRequest(identifier, configItems);

                Tracer.InfoMsg($"Sending PowerCycleReset Request to the device {deviceRequest.DeviceIdentifier.DeviceIdentity.DeviceId} at {deviceRequest.DeviceIdentifier.Addressing.Address}");

                Tracer.DebugMsg("HandleAsync before deviceManager.SubmitAsync");

                var deviceOperaiton = await deviceManager.SubmitAsync(deviceRequest, OcvStatus.Untouched, dsDevice, cancelToken);

                Tracer.DebugMsg("HandleAsync after deviceManager.SubmitAsync");

                finalOpResponse = deviceOperaiton.Response;
                
                // A non-null response copies its Result and Reason; whether the restart counts as
                // successful is decided after the try block.
                if(finalOpResponse != null)
                {
                    Tracer.InfoMsg("After sending PowerCycleReset Request, Device Response result=" + finalOpResponse.State.Result +
                        ", reason=" + finalOpResponse.State.Reason);
                    deviceRestartResponse.State.Reason = finalOpResponse.State.Reason;
                    deviceRestartResponse.State.Result = finalOpResponse.State.Result;
                }
                else
                {
                    // No response at all maps to Cancel with InternalError when the token was
                    // canceled, otherwise to Failed with GeneralErrors, and is posted at once.
                    if (cancelToken.IsCancellationRequested)
                    {
                        deviceRestartResponse.State.Reason = DeviceResultReason.InternalError.ToString();
                        deviceRestartResponse.State.Result = DeviceResultStatus.Cancel.ToString();
                    }
                    else
                    {
                        deviceRestartResponse.State.Reason = DeviceResultReason.GeneralErrors.ToString();
                        deviceRestartResponse.State.Result = DeviceResultStatus.Failed.ToString();
                    }
                    PostRestartResult(publishType, correlationData, deviceRestartResponse);
                    return;
                }
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg($"Error in DeviceRestartWorkHandler " + e.Message, e);

                // State can be null here when a failed resolution copied a null state, so a fresh
                // one is created before GeneralErrors is set.
                if (deviceRestartResponse.State == null)
                {
                    deviceRestartResponse.State = new State();
                }

                deviceRestartResponse.State.Reason = DeviceResultReason.GeneralErrors.ToString();
                deviceRestartResponse.State.Result = DeviceResultStatus.Failed.ToString();
                PostRestartResult(publishType, correlationData, deviceRestartResponse);
                return;
            }

            // Result is a string, so any value other than the Success name, including a failure
            // copied from the device, is posted unchanged.
            if (deviceRestartResponse.State.Result != DeviceResultStatus.Success.ToString())
            {
                PostRestartResult(publishType, correlationData, deviceRestartResponse);
                return;
            }

            //Set the state result to accepted to avoid trying again.
            deviceRestartResponse.State.Result = DeviceResultStatus.Accepted.ToString();
            // Accepted is posted before the monitor insert; a later insert failure posts a second,
            // failed result for the same request.
            deviceRestartResponse.State.Reason = DeviceResultReason.DeviceRestarting.ToString();
            PostRestartResult(publishType, correlationData, deviceRestartResponse);

            // CustomerId is added only on this path, as the last entry before the correlation data
            // is stored with the monitor.
            correlationData.Add("CustomerId", request.CustomerId.ToString());
            // finalOpResponse is non-null here because the null case returned inside the try; the
            // monitor uses the identifier echoed in the device response.
            bool result2 = InsertDeviceMonitor(finalOpResponse.DeviceIdentifier, correlationData, WorkType.DiscoveryMonitor);
            if (result2)
            {
                // The event is published only after the insert reported success.
                ConnectorContext.EventRouter.PublishEvent(new RebootDeviceMonitorEvent());
            }
            else
            {
                Tracer.WarningMsg("Failed to add a device restart monitor for device=" + request.DeviceId);
                // When every insert attempt fails, the device is marked lost and a
                // Failed/RetryLimitReached result follows the Accepted one already posted.
                deviceDS.SetupLostDevice(dsDevice.ToDeviceIdentifier());
                deviceRestartResponse.State.Result = DeviceResultStatus.Failed.ToString();
                deviceRestartResponse.State.Reason = DeviceResultReason.RetryLimitReached.ToString();
                PostRestartResult(publishType, correlationData, deviceRestartResponse);
            }
        }

        /// <summary>
        /// The work type for the device restart request.
        /// </summary>
        public override WorkType WorkType => WorkType.DiscoveryMonitor;

        /// <summary>
        /// Posts the device restart results, either to the WorkType or the specific Descriptor queue,
        /// based on the PublishType property in the correlation data.
        /// </summary>
        /// <param name="publishType">The type of the result to publish.</param>
        /// <param name="correlationData">The correlation data.</param>
        /// <param name="deviceRestartResponse">The device restart result.</param>
        private void PostRestartResult(
            string publishType,
            IDictionary<string, string> correlationData,
            DeviceRestartResponse deviceRestartResponse)
        {
            // Exact, case-sensitive match; for example a PublishType of workType goes to the
            // Descriptor queue.
            if(publishType == "WorkType")
            {
                Tracer.InfoMsg($"Posting results of the device restart using WorkType. Device={deviceRestartResponse.DeviceId}, Result={deviceRestartResponse.State.Result}, Reason={deviceRestartResponse.State.Reason}");
                PostResult(correlationData, deviceRestartResponse);
            }
            else
            {
                Tracer.InfoMsg($"Posting results of the device restart using Descriptor=wr.device.op.devicerestart, Device={deviceRestartResponse.DeviceId}, Result={deviceRestartResponse.State.Result}, Reason={deviceRestartResponse.State.Reason}");
                PostResult(Descriptor, correlationData, deviceRestartResponse);
            }
        }

        /// <summary>
        /// Insert discovery monitor for device restart.
        /// </summary>
        /// <param name="device">The device identifier.</param>
        /// <param name="correlationData">The correlation data.</param>
        /// <param name="monitorType">The device request monitor type.</param>
        /// <returns>The boolean flag result if insert monitor was successful or not.</returns>
        private bool InsertDeviceMonitor(
            DeviceIdentifier device,
            IDictionary<string, string> correlationData,
            WorkType monitorType)
        {
            // Up to 10 attempts, one right after another with no delay, each asking for a 30
            // second interval and a 2 hour timeout. Example: if attempts 1 to 3 fail and the
            // fourth succeeds, the loop stops with retryCount 4 and returns true; ten failures
            // return false.
            var maxRetryCount = 10;
            var statusResult = false;
            var retryCount = 0;

            Tracer.InfoMsg("Inserting reboot monitor for device restart.");
            do
            {
                statusResult = deviceDS.InsertRebootMonitor(
                    device,
                    correlationData,
                    TimeSpan.FromSeconds(30),
                    TimeSpan.FromHours(2),
                    monitorType);
                retryCount++;
            }
            while (!statusResult && retryCount < maxRetryCount);

            Tracer.InfoMsg(
                "Inserted Device Monitor " + (statusResult ? "successfully." : "failed."));

            return statusResult;
        }
    }
}
