namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Code;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// Runs the scheduled discoveries kept in the "discoveries" collection: every CheckInterval it
    /// starts each schedule whose next run has come, and the schedule manager then moves its next
    /// run on by its recurrence (a "once" schedule gets none and does not run again).
    /// </summary>
    public class DiscoveryScheduleModule : IConnectorModule
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DiscoveryScheduleModule", typeof(DiscoveryScheduleModule));

        /// <summary>
        /// New schedules are due at once; they start within this time.
        /// </summary>
        public static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(10);

        private readonly IDiscoveryScheduleManager scheduleManager;

        private CancellationTokenSource cancellationTokenSource;

        public DiscoveryScheduleModule(IDiscoveryScheduleManager scheduleManager)
        {
            Guard.ArgumentNotNull(scheduleManager, nameof(scheduleManager));
            this.scheduleManager = scheduleManager;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;
            this.cancellationTokenSource = new CancellationTokenSource();
            var token = this.cancellationTokenSource.Token;
            Task.Run(() => this.RunSchedulesAsync(token)).FireThenForgetSafely();
            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=started");
            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping DiscoveryScheduleModule.");
            this.Status = ConnectorModuleStatus.Stopping;
            this.cancellationTokenSource?.Cancel();
            this.Status = ConnectorModuleStatus.Stopped;
        }

        private async Task RunSchedulesAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    this.StartDueSchedules();
                    await Task.Delay(CheckInterval, token);
                }
            }
            catch (OperationCanceledException)
            {
                Tracer.InfoMsg("DiscoveryScheduleModule stopped.");
            }
        }

        private void StartDueSchedules()
        {
            var now = DateTime.Now;
            var schedules = this.scheduleManager.GetSchedules();
            if (schedules == null)
            {
                return;
            }

            foreach (var schedule in schedules.Where(s => s.Info?.NextRun != null && s.Info.NextRun <= now && s.Settings != null))
            {
                try
                {
                    Tracer.InfoMsg("Starting scheduled discovery scheduleId={0}", null, schedule.ScheduleId);
                    this.scheduleManager.StartScheduledDiscoveryAndUpdate(schedule);
                }
                catch (Exception e)
                {
                    Tracer.WarningMsg("Scheduled discovery scheduleId={0} failed to start.", e, schedule.ScheduleId);
                }
            }
        }

        public void Dispose()
        {
            this.Stop();
            this.cancellationTokenSource?.Dispose();
        }
    }
}
