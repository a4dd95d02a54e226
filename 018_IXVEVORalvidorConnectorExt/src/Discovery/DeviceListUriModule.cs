namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// In device-list mode (DeviceListUri set) this watches the device-list file. At start and on
    /// each change of its addresses, the specified-address schedules are replaced by one daily
    /// schedule over the listed addresses, which the schedule module starts at once.
    /// </summary>
    public class DeviceListUriModule : IConnectorModule
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DeviceListUriModule", typeof(DeviceListUriModule));

        private readonly ICloudProxyData cloudProxyData;
        private readonly IDeviceListFileFactory deviceListFileFactory;
        private readonly IDiscoveryScheduleManager scheduleManager;
        private readonly object sync = new object();

        private IDeviceListFile deviceListFile;

        public DeviceListUriModule(ICloudProxyData cloudProxyData, IDeviceListFileFactory deviceListFileFactory, IDiscoveryScheduleManager scheduleManager)
        {
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(deviceListFileFactory, nameof(deviceListFileFactory));
            Guard.ArgumentNotNull(scheduleManager, nameof(scheduleManager));

            this.cloudProxyData = cloudProxyData;
            this.deviceListFileFactory = deviceListFileFactory;
            this.scheduleManager = scheduleManager;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;

            if (this.cloudProxyData.IsDeviceListUriMode)
            {
                try
                {
                    var path = ToLocalPath(this.cloudProxyData.DeviceListUri);
                    Tracer.InfoMsg("Watching the device list file {0}", null, path);
                    this.deviceListFile = this.deviceListFileFactory.Create(path);
                    this.deviceListFile.IPAddressCollectionChanged += this.OnDeviceListChanged;
                    this.ScheduleDiscovery(this.deviceListFile.IPAddressCollection);
                }
                catch (Exception e)
                {
                    Tracer.ErrorMsg("The device list file could not be watched.", e);
                }
            }
            else
            {
                Tracer.InfoMsg("DeviceListUri is not set; no device list to watch.");
            }

            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=started");
            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping DeviceListUriModule.");
            this.Status = ConnectorModuleStatus.Stopping;
            if (this.deviceListFile != null)
            {
                this.deviceListFile.IPAddressCollectionChanged -= this.OnDeviceListChanged;
                this.deviceListFile.Dispose();
                this.deviceListFile = null;
            }

            this.Status = ConnectorModuleStatus.Stopped;
        }

        /// <summary>
        /// A file:// URI gives its local path; anything else is taken as a path.
        /// </summary>
        internal static string ToLocalPath(string uri)
        {
            return Uri.TryCreate(uri, UriKind.Absolute, out var parsed) && parsed.IsFile ? parsed.LocalPath : uri;
        }

        private void OnDeviceListChanged(object sender, EventArgs e)
        {
            try
            {
                this.ScheduleDiscovery(((IDeviceListFile)sender).IPAddressCollection);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Scheduling the device list discovery failed.", ex);
            }
        }

        private void ScheduleDiscovery(IReadOnlyCollection<string> addresses)
        {
            lock (this.sync)
            {
                foreach (var schedule in this.scheduleManager.GetSchedules() ?? Enumerable.Empty<ScheduledDiscovery>())
                {
                    if (schedule.Settings?.DiscoveryType == DiscoveryType.Specified)
                    {
                        this.scheduleManager.DeleteSchedule(schedule.ScheduleId);
                    }
                }

                if (addresses == null || addresses.Count == 0)
                {
                    Tracer.InfoMsg("The device list holds no addresses; nothing to discover.");
                    return;
                }

                var created = this.scheduleManager.CreateSchedule(new DeviceDiscoverySettings
                {
                    DiscoveryType = DiscoveryType.Specified,
                    Recurrence = DiscoveryRecurrence.Daily,
                    AddressRanges = addresses.Select(a => new IPAddressRange { StartAddress = a, EndAddress = a }).ToList()
                });
                Tracer.InfoMsg("Device list discovery scheduled for {0} addresses, scheduleId={1}", null, addresses.Count, created?.ScheduleId);
            }
        }

        public void Dispose()
        {
            this.Stop();
        }
    }
}
