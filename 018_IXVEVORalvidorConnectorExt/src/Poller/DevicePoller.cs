namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Code;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// The polling loop. After InitialDelay, and then every Interval, it takes the overdue polling
    /// work (at most MaximumOverdueWorkCount items) and hands each item to the processor that can
    /// handle its polling work id, marking the work in progress until the processor resets it.
    /// </summary>
    public class DevicePoller : IConnectorModule
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DevicePoller", typeof(DevicePoller));

        private readonly IDevicePollingWorkManager pollingWorkManager;
        private readonly IEnumerable<IPollingWorkProcessor> processors;
        private readonly IDevicePollerConfig pollerConfig;
        private readonly IConnectorStateQuery connectorState;

        private CancellationTokenSource cancellationTokenSource;

        public DevicePoller(IDevicePollingWorkManager pollingWorkManager, IEnumerable<IPollingWorkProcessor> processors, IDevicePollerConfig pollerConfig, IConnectorStateQuery connectorState)
        {
            Guard.ArgumentNotNull(pollingWorkManager, nameof(pollingWorkManager));
            Guard.ArgumentNotNull(processors, nameof(processors));
            Guard.ArgumentNotNull(pollerConfig, nameof(pollerConfig));
            Guard.ArgumentNotNull(connectorState, nameof(connectorState));

            this.pollingWorkManager = pollingWorkManager;
            this.processors = processors;
            this.pollerConfig = pollerConfig;
            this.connectorState = connectorState;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;
            this.cancellationTokenSource = new CancellationTokenSource();
            var token = this.cancellationTokenSource.Token;

            // The loop runs on its own; start returns once it is under way.
            Task.Run(() => this.PollAsync(token)).FireThenForgetSafely();

            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=started");
            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping DevicePoller.");
            this.Status = ConnectorModuleStatus.Stopping;
            try
            {
                this.cancellationTokenSource?.Cancel();
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("DevicePoller experienced an error. We may not stop correctly.", e);
            }

            this.Status = ConnectorModuleStatus.Stopped;
        }

        private async Task PollAsync(CancellationToken token)
        {
            try
            {
                await Task.Delay(this.pollerConfig.InitialDelay, token);
                while (!token.IsCancellationRequested)
                {
                    if (this.connectorState.IsRegistered && this.connectorState.IsNotUpgrading)
                    {
                        await this.ProcessOverdueWorkAsync(token);
                    }

                    await Task.Delay(this.pollerConfig.Interval, token);
                }
            }
            catch (OperationCanceledException)
            {
                Tracer.InfoMsg("DevicePoller stopped.");
            }
        }

        /// <summary>
        /// One pass: dispatches every overdue work item; processing goes on in the background.
        /// </summary>
        internal async Task ProcessOverdueWorkAsync(CancellationToken token)
        {
            IEnumerable<OverdueDevicePollingWork> overdueWork;
            try
            {
                overdueWork = await this.pollingWorkManager.RetrieveOverdueWorkAsync(this.pollerConfig.MaximumOverdueWorkCount);
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("Retrieving the overdue polling work failed.", e);
                return;
            }

            foreach (var work in overdueWork)
            {
                var processor = this.processors.FirstOrDefault(p => p.CanHandle(work.DevicePollingWorkId));
                if (processor == null)
                {
                    Tracer.WarningMsg("No polling work processor for devicePollingWorkId={0} device={1}", null, work.DevicePollingWorkId, work.DeviceId);
                    continue;
                }

                this.pollingWorkManager.SetPollingInProgressState(work.DevicePollingWorkId, work.DeviceId, true);
                this.ProcessAsync(processor, work, token).FireThenForgetSafely();
            }
        }

        private async Task ProcessAsync(IPollingWorkProcessor processor, OverdueDevicePollingWork work, CancellationToken token)
        {
            try
            {
                await processor.ProcessPollingWorkAsync(work, token);
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("Polling work failed for devicePollingWorkId={0} device={1}", e, work.DevicePollingWorkId, work.DeviceId);
                // A processor that throws never resets the state, so the work is retried later.
                await this.pollingWorkManager.SetupRetryPollingWorkAsync(work.DevicePollingWorkId, work.DeviceId);
            }
        }

        public void Dispose()
        {
            this.Stop();
            this.cancellationTokenSource?.Dispose();
        }
    }
}
