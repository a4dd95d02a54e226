namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using System;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Code;
    using IXVEVO.Ralvidor.Common.Code.EventRouter;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// Reloads the device cache from the cloud each time an <see cref="UpdateDeviceCacheEvent"/>
    /// is published (the SaveCloudCache work asks for it).
    /// </summary>
    public class DeviceCacheSynchronizer : IConnectorModule, IEventListener
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DeviceCacheSynchronizer", typeof(DeviceCacheSynchronizer));

        private readonly IDeviceCache deviceCache;

        private IEventSubscription subscription;

        public DeviceCacheSynchronizer(IDeviceCache deviceCache)
        {
            Guard.ArgumentNotNull(deviceCache, nameof(deviceCache));
            this.deviceCache = deviceCache;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;
            this.subscription = ConnectorContext.EventRouter.SubscribeEvent(this, typeof(UpdateDeviceCacheEvent));
            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=started");
            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping DeviceCacheSynchronizer.");
            this.Status = ConnectorModuleStatus.Stopping;
            try
            {
                if (this.subscription != null)
                {
                    ConnectorContext.EventRouter.UnsubscribeEvent(this.subscription);
                    this.subscription = null;
                }
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("DeviceCacheSynchronizer experienced an error. We may not stop correctly.", e);
            }

            this.Status = ConnectorModuleStatus.Stopped;
        }

        public void OnEvent(RalvidorEvent ralvidorEvent)
        {
            if (ralvidorEvent is UpdateDeviceCacheEvent)
            {
                Tracer.InfoMsg("Device cache update requested.");
                this.UpdateAsync().FireThenForgetSafely();
            }
        }

        private async Task UpdateAsync()
        {
            try
            {
                await this.deviceCache.UpdateDevicesAsync();
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("Updating the device cache from the cloud failed.", e);
            }
        }

        public void Dispose()
        {
            this.Stop();
        }
    }
}
