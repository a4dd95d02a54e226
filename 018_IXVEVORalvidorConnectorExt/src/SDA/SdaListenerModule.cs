namespace IXVEVO.Ralvidor.Connector.Ext.SDA
{
    using System;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Code;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// Runs the UDP listener that USB agent PCs ping to find the connector.
    /// </summary>
    public class SdaListenerModule : IConnectorModule
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("SdaListenerModule", typeof(SdaListenerModule));

        private readonly IUdpListener udpListener;

        public SdaListenerModule(IUdpListener udpListener)
        {
            Guard.ArgumentNotNull(udpListener, nameof(udpListener));
            this.udpListener = udpListener;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;

            if (this.udpListener.StartListener())
            {
                this.udpListener.Listen().FireThenForgetSafely();
                this.Status = ConnectorModuleStatus.Started;
                Tracer.InfoMsg("ConnectorModuleStatus=started");
            }
            else
            {
                this.Status = ConnectorModuleStatus.NotRunning;
                Tracer.WarningMsg("ConnectorModuleStatus=notrunning, the UDP listener could not start.");
            }

            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping SdaListenerModule.");
            this.Status = ConnectorModuleStatus.Stopping;
            try
            {
                this.udpListener.StopListener();
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("SdaListenerModule experienced an error. We may not stop correctly.", e);
            }

            this.Status = ConnectorModuleStatus.Stopped;
        }

        public void Dispose()
        {
            this.udpListener.PerformDispose();
        }
    }
}
