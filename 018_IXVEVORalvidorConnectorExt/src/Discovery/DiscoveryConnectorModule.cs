namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    using System;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// Runs one auto discovery when the connector starts, if EnableDefaultAutoDiscovery is set and
    /// the connector is registered and not in device-list mode (where the list alone says which
    /// devices are managed). Stopping ends every discovery.
    /// </summary>
    public class DiscoveryConnectorModule : IConnectorModule
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DiscoveryConnectorModule", typeof(DiscoveryConnectorModule));

        private readonly IDiscoveryManager discoveryManager;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IConnectorStateQuery connectorState;

        public DiscoveryConnectorModule(IDiscoveryManager discoveryManager, ICloudProxyData cloudProxyData, IConnectorStateQuery connectorState)
        {
            Guard.ArgumentNotNull(discoveryManager, nameof(discoveryManager));
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(connectorState, nameof(connectorState));

            this.discoveryManager = discoveryManager;
            this.cloudProxyData = cloudProxyData;
            this.connectorState = connectorState;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;

            if (this.cloudProxyData.EnableDefaultAutoDiscovery && !this.cloudProxyData.IsDeviceListUriMode && this.connectorState.IsRegistered)
            {
                try
                {
                    // A request without ranges is an auto discovery.
                    var localJobId = this.discoveryManager.Start(this.discoveryManager.InitializeLocalDiscoveryRequest());
                    Tracer.InfoMsg("Auto discovery started at connector start, localJobId={0}", null, localJobId);
                }
                catch (Exception e)
                {
                    Tracer.WarningMsg("Auto discovery at connector start failed.", e);
                }
            }
            else
            {
                Tracer.InfoMsg("No auto discovery at connector start.");
            }

            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=started");
            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping DiscoveryConnectorModule.");
            this.Status = ConnectorModuleStatus.Stopping;
            try
            {
                this.discoveryManager.StopAllDiscoveriesForever();
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("DiscoveryConnectorModule experienced an error. We may not stop correctly.", e);
            }

            this.Status = ConnectorModuleStatus.Stopped;
        }

        public void Dispose()
        {
        }
    }
}
