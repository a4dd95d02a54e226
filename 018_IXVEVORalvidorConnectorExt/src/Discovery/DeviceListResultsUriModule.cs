namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Code;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

    /// <summary>
    /// When DeviceResultsUri is set, writes the device results file there every
    /// DeviceResultsUriInterval minutes (default 5).
    /// </summary>
    public class DeviceListResultsUriModule : IConnectorModule
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DeviceListResultsUriModule", typeof(DeviceListResultsUriModule));
        private const int DefaultIntervalInMinutes = 5;

        private readonly ICloudProxyData cloudProxyData;
        private readonly IDeviceResultManager deviceResultManager;

        private CancellationTokenSource cancellationTokenSource;

        public DeviceListResultsUriModule(ICloudProxyData cloudProxyData, IDeviceResultManager deviceResultManager)
        {
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(deviceResultManager, nameof(deviceResultManager));

            this.cloudProxyData = cloudProxyData;
            this.deviceResultManager = deviceResultManager;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;

            if (!string.IsNullOrWhiteSpace(this.cloudProxyData.DeviceResultsUri))
            {
                this.cancellationTokenSource = new CancellationTokenSource();
                var token = this.cancellationTokenSource.Token;
                Task.Run(() => this.WriteResultsAsync(token)).FireThenForgetSafely();
            }
            else
            {
                Tracer.InfoMsg("DeviceResultsUri is not set; no results file is written.");
            }

            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=started");
            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping DeviceListResultsUriModule.");
            this.Status = ConnectorModuleStatus.Stopping;
            this.cancellationTokenSource?.Cancel();
            this.Status = ConnectorModuleStatus.Stopped;
        }

        private TimeSpan Interval
        {
            get
            {
                int minutes;
                return int.TryParse(this.cloudProxyData.DeviceResultsUriInterval, NumberStyles.Integer, CultureInfo.InvariantCulture, out minutes) && minutes > 0
                    ? TimeSpan.FromMinutes(minutes)
                    : TimeSpan.FromMinutes(DefaultIntervalInMinutes);
            }
        }

        private async Task WriteResultsAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await Task.Delay(this.Interval, token);
                    try
                    {
                        this.deviceResultManager.WriteResultsToFileFromConfigFile();
                    }
                    catch (Exception e)
                    {
                        Tracer.WarningMsg("Writing the device results file failed.", e);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Tracer.InfoMsg("DeviceListResultsUriModule stopped.");
            }
        }

        public void Dispose()
        {
            this.Stop();
            this.cancellationTokenSource?.Dispose();
        }
    }
}
