namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Code;
    using IXVEVO.Ralvidor.Common.Code.EventRouter;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Plugins;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Ext.Firmware;
    using IXVEVO.Ralvidor.Connector.Ext.Persist;
    using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;

    /// <summary>
    /// Watches devices after a restart or a firmware push (the reboot monitor a device carries in
    /// DSDevice.Reboot) and devices marked lost.
    /// A reboot monitor reads SysUpTime every Interval: an uptime lower than the one read before
    /// the restart (or any answer when none was read) means the device is back; the monitor is
    /// removed and the result posted. Past its Timeout the monitor is removed and the device
    /// marked lost. A lost device is tried every LostDeviceInterval; once it answers, the values
    /// changed for a firmware push are put back and it is no longer lost.
    /// A RebootDeviceMonitorEvent starts a check at once.
    /// </summary>
    public class DeviceMonitorModule : IConnectorModule, IEventListener
    {
        private const string SysUpTime = "SysUpTime";
        private const string RestartDescriptor = "wr.device.op.devicerestart";

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(DeviceMonitorModule), typeof(DeviceMonitorModule));

        /// <summary>
        /// How often the monitors are looked at when no reboot monitor asks for less.
        /// </summary>
        public static readonly TimeSpan LostDeviceInterval = TimeSpan.FromMinutes(15);

        private readonly IDeviceDS deviceDS;
        private readonly IDeviceManager deviceManager;
        private readonly IWorkResultResponder responder;
        private readonly IFirmwareUpgradeUtility firmwareUpgradeUtility;
        private readonly SemaphoreSlim wakeUp = new SemaphoreSlim(0);
        private readonly Dictionary<int, DateTime> lastLostDeviceCheck = new Dictionary<int, DateTime>();

        private CancellationTokenSource cancellationTokenSource;
        private IEventSubscription subscription;

        public DeviceMonitorModule(IDeviceDS deviceDS, IDeviceManager deviceManager, IWorkResultResponder responder, IFirmwareUpgradeUtility firmwareUpgradeUtility)
        {
            Guard.ArgumentNotNull(deviceDS, nameof(deviceDS));
            Guard.ArgumentNotNull(deviceManager, nameof(deviceManager));
            Guard.ArgumentNotNull(responder, nameof(responder));
            Guard.ArgumentNotNull(firmwareUpgradeUtility, nameof(firmwareUpgradeUtility));

            this.deviceDS = deviceDS;
            this.deviceManager = deviceManager;
            this.responder = responder;
            this.firmwareUpgradeUtility = firmwareUpgradeUtility;
        }

        public ConnectorModuleStatus Status { get; private set; }

        /// <summary>
        /// A device request for the given items of one device, as the monitors and the restart
        /// handler send it.
        /// </summary>
        public static DeviceRequest GetDeviceRequest(DeviceIdentifier identifier, IEnumerable<ConfigItem> configItems)
        {
            return new DeviceRequest
            {
                DeviceIdentifier = identifier,
                ConfigItems = configItems,
                Operation = WorkType.Device.ToString()
            };
        }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;
            this.cancellationTokenSource = new CancellationTokenSource();
            var token = this.cancellationTokenSource.Token;
            this.subscription = ConnectorContext.EventRouter.SubscribeEvent(this, typeof(RebootDeviceMonitorEvent));
            Task.Run(() => this.MonitorAsync(token)).FireThenForgetSafely();
            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=started");
            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping DeviceMonitorModule.");
            this.Status = ConnectorModuleStatus.Stopping;
            try
            {
                if (this.subscription != null)
                {
                    ConnectorContext.EventRouter.UnsubscribeEvent(this.subscription);
                    this.subscription = null;
                }

                this.cancellationTokenSource?.Cancel();
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("DeviceMonitorModule experienced an error. We may not stop correctly.", e);
            }

            this.Status = ConnectorModuleStatus.Stopped;
        }

        public void OnEvent(RalvidorEvent ralvidorEvent)
        {
            if (ralvidorEvent is RebootDeviceMonitorEvent)
            {
                this.wakeUp.Release();
            }
        }

        private async Task MonitorAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    var wait = LostDeviceInterval;
                    try
                    {
                        wait = await this.CheckMonitorsAsync(token);
                    }
                    catch (Exception e) when (!(e is OperationCanceledException))
                    {
                        Tracer.WarningMsg("Checking the device monitors failed.", e);
                    }

                    await this.wakeUp.WaitAsync(wait, token);
                }
            }
            catch (OperationCanceledException)
            {
                Tracer.InfoMsg("DeviceMonitorModule stopped.");
            }
        }

        /// <summary>
        /// One pass over the stored devices; returns how long to wait before the next pass.
        /// </summary>
        private async Task<TimeSpan> CheckMonitorsAsync(CancellationToken token)
        {
            var wait = LostDeviceInterval;
            var devices = this.deviceDS.RetrieveDevices() ?? new List<DSDevice>();
            foreach (var device in devices)
            {
                token.ThrowIfCancellationRequested();
                if (device.Reboot != null)
                {
                    var interval = TimeSpan.FromMilliseconds(Math.Max(device.Reboot.Interval, 1000));
                    if (interval < wait)
                    {
                        wait = interval;
                    }

                    await this.CheckRebootMonitorAsync(device, token);
                }
                else if (device.IsLost && this.LostDeviceCheckIsDue(device.Id))
                {
                    await this.CheckLostDeviceAsync(device, token);
                }
            }

            return wait;
        }

        private bool LostDeviceCheckIsDue(int id)
        {
            var now = DateTime.UtcNow;
            if (this.lastLostDeviceCheck.TryGetValue(id, out var last) && now - last < LostDeviceInterval)
            {
                return false;
            }

            this.lastLostDeviceCheck[id] = now;
            return true;
        }

        private async Task CheckRebootMonitorAsync(DSDevice device, CancellationToken token)
        {
            var monitor = device.Reboot;
            var identifier = device.ToDeviceIdentifier();
            var started = monitor.CreateDate ?? DateTime.UtcNow;

            if ((DateTime.UtcNow - started).TotalMilliseconds > monitor.Timeout)
            {
                Tracer.WarningMsg("Device {0} did not come back within the monitor timeout; it is marked lost.", null, identifier.DeviceIdentity?.DeviceId);
                this.deviceDS.RemoveDeviceMonitor(identifier);
                this.deviceDS.SetupLostDevice(identifier);
                await this.PostMonitorResultAsync(monitor, identifier, DeviceResultStatus.Failed,
                    monitor.MonitorType != WorkType.DiscoveryMonitor ? DeviceResultReason.UpgradeFirmwareDeviceMonitorFailure : DeviceResultReason.RebootModeDeviceMonitorFailure);
                return;
            }

            var upTime = await this.ReadSysUpTimeAsync(device, token);
            if (upTime == null)
            {
                return;
            }

            string before = null;
            monitor.CorrelationData?.TryGetValue(SysUpTime, out before);
            if (long.TryParse(before, out var beforeTicks) && long.TryParse(upTime, out var nowTicks) && nowTicks >= beforeTicks)
            {
                // Still the uptime from before the restart: the device has not gone down yet.
                return;
            }

            Tracer.InfoMsg("Device {0} is back after the restart, SysUpTime={1}", null, identifier.DeviceIdentity?.DeviceId, upTime);
            this.deviceDS.RemoveDeviceMonitor(identifier);
            if (monitor.MonitorType != WorkType.DiscoveryMonitor)
            {
                await this.RestoreFirmwareSettingsAsync(identifier, token);
            }

            await this.PostMonitorResultAsync(monitor, identifier, DeviceResultStatus.Success, DeviceResultReason.Success);
        }

        private async Task CheckLostDeviceAsync(DSDevice device, CancellationToken token)
        {
            var identifier = device.ToDeviceIdentifier();
            if (await this.ReadSysUpTimeAsync(device, token) == null)
            {
                return;
            }

            Tracer.InfoMsg("Lost device {0} answers again.", null, identifier.DeviceIdentity?.DeviceId);
            await this.RestoreFirmwareSettingsAsync(identifier, token);
            this.deviceDS.RemoveLostDeviceWatcher(identifier);
            this.lastLostDeviceCheck.Remove(device.Id);
        }

        private async Task RestoreFirmwareSettingsAsync(DeviceIdentifier identifier, CancellationToken token)
        {
            try
            {
                await this.firmwareUpgradeUtility.ResetPrinterPort9100Async(identifier, token);
                await this.firmwareUpgradeUtility.ResetRFUAsync(identifier, token);
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                Tracer.WarningMsg("Restoring the port 9100 and remote upgrade settings failed.", e);
            }
        }

        /// <summary>
        /// The device's SysUpTime, or null when it does not answer.
        /// </summary>
        private async Task<string> ReadSysUpTimeAsync(DSDevice device, CancellationToken token)
        {
            var identifier = new DeviceIdentifier
            {
                Addressing = device.ResolutionAddressing,
                DeviceIdentity = device.DeviceIdentity
            };
            var request = GetDeviceRequest(identifier, new[] { new ConfigItem { Name = SysUpTime, Operation = DeviceItemOperation.Read } });
            try
            {
                var result = await this.deviceManager.SubmitAsync(request, OcvStatus.Untouched, device, token);
                return result?.ConfigItems?.FirstOrDefault(c => c.Name == SysUpTime && c.Value != null)?.Value.ToString();
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                Tracer.DebugMsg("SysUpTime read failed: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// A restart result goes where the restart handler posted its Accepted result (the
        /// "PublishType" entry); a firmware push ends in a server log message.
        /// </summary>
        private async Task PostMonitorResultAsync(DeviceMonitorWork monitor, DeviceIdentifier identifier, DeviceResultStatus status, DeviceResultReason reason)
        {
            var correlationData = new Dictionary<string, string>(monitor.CorrelationData ?? new Dictionary<string, string>());
            correlationData.TryGetValue("cid", out var cid);
            ConnectorContext.EventRouter.PublishEvent(new DeviceMonitorTriggeredEvent(cid) { Status = status.ToString() });

            if (monitor.MonitorType != WorkType.DiscoveryMonitor)
            {
                var message = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("FWU6", "Firmware Upgrade Device Monitor", reason.ToString(), status.ToString(), identifier);
                await this.responder.PostResult(new WorkResult("wr.server_log_msg.default", correlationData, message));
                return;
            }

            correlationData.TryGetValue("CustomerId", out var customerId);
            var response = new DeviceRestartResponse
            {
                CustomerId = customerId,
                DeviceId = identifier,
                State = new State { Result = status.ToString(), Reason = reason.ToString() }
            };

            if (correlationData.TryGetValue("PublishType", out var publishType) && publishType != "WorkType")
            {
                await this.responder.PostResult(new WorkResult(RestartDescriptor, correlationData, response));
            }
            else
            {
                await this.responder.PostResult(new WorkResult(monitor.MonitorType, correlationData, response));
            }
        }

        public void Dispose()
        {
            this.Stop();
            this.cancellationTokenSource?.Dispose();
        }
    }
}
