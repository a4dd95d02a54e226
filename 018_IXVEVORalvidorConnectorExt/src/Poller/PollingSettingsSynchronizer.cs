namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Common.Api.Proxy;
    using Common.Api.Proxy.Poller;
    using Common.Code;
    using Common.Code.EventRouter;
    using Common.Diagnostic;
    using Common.Utility;
    using Connector.Base;

    /// <summary>
    /// This is used when
    ///     * The connect goes online
    ///     * Need to download the new settings from the server.
    ///     * Need to reboot the AIO.
    /// </summary>
    public class PollingSettingsSynchronizer : IPollingSettingsSynchronizer, IEventListener
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("PollingSettingsSynchronizer", typeof(PollingSettingsSynchronizer));
        private static readonly TimeSpan RetryWaitTime = TimeSpan.FromMinutes(2);

        private const string PollingInstructionSubPath = "/ProxyAPI/Settings/PollingInstructions";

        private readonly IConnectorStateQuery connectorState;
        private readonly IRalvidorJsonClient client;
        private readonly IPollingWorkRepository repository;

        /// <summary>
        /// An initial count of 1 makes this an async-friendly lock.
        /// </summary>
        private SemaphoreSlim mutex = new SemaphoreSlim(1);

        private IEventSubscription statusSubscription;

        private const int SynchronizeRetryCount = 3;

        // Added for unit test
        private Func<TimeSpan, Task> delayFunc = Task.Delay;

        // Added for unit test
        internal Func<TimeSpan, Task> DelayFunc
        {
            set
            {
                // Replaces the pause between retries so a test need not wait the two minutes.
                this.delayFunc = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PollingSettingsSynchronizer" /> class.
        /// </summary>
        /// <param name="connectorState">Connector state query</param>
        /// <param name="client">ralvidor http client</param>
        /// <param name="repository">Polling settings repository</param>
        public PollingSettingsSynchronizer(IConnectorStateQuery connectorState, IRalvidorJsonClient client, IPollingWorkRepository repository)
        {
            Guard.ArgumentNotNull(connectorState, nameof(connectorState));
            Guard.ArgumentNotNull(client, nameof(client));
            Guard.ArgumentNotNull(repository, nameof(repository));

            this.connectorState = connectorState;
            this.client = client;
            this.repository = repository;
        }

        #region ConnectorModule implementation

        /// <summary>
        /// Starts the polling settings synchronizer.
        /// This will quickly fail if already the Starting or Started status.
        /// Asynchronous because it may need to get settings from server when online.
        /// </summary>
        /// <returns>nothing</returns>
        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;

            // Subscribe to the event that says we are coming online.
            this.statusSubscription = ConnectorContext.EventRouter.SubscribeEvent(
                this,
                typeof(ConnectorStatusChangedEvent),
                EventFilter.Equals(nameof(ConnectorStatusChangedEvent.Status), ConnectorStatus.Online.ToString()));

            this.Status = ConnectorModuleStatus.Started;

            // Start does no fetching. Synchronization only happens when an Online status event
            // arrives.
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Gets the status of the PollingSettingsSynchronizer.
        /// </summary>
        public ConnectorModuleStatus Status { get; private set; }

        /// <summary>
        /// Stops the polling settings and it's settings monitor.
        /// </summary>
        public void Stop()
        {
            Tracer.InfoMsg("Stopping PollingSettingsSynchronizer.");

            try
            {
                this.Status = ConnectorModuleStatus.Stopping;

                // Stopped is set below even if unsubscribing throws, so Stop always leaves the
                // module in Stopped.
                ConnectorContext.EventRouter.UnsubscribeEvent(this.statusSubscription);
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("PollingSettingsSynchronizer experienced an error. We may not stop correctly.", e);
            }

            this.Status = ConnectorModuleStatus.Stopped;
            Tracer.InfoMsg("PollingSettingsSynchronizer Stopped.");
        }
        #endregion ConnectorModule implementation

        #region Helper Methods

        /// <summary>
        /// Call this when you think the polling settings on the server have changed.
        /// </summary>
        /// <param name="doResetState">If true, this will reset the state in the settings object it downloads.</param>
        /// <param name="source">A string indicating why the synchronize is happening.</param>
        /// <returns>Nothing</returns>
        public async Task SynchronizePollingSettingsAsync(bool doResetState, string source)
        {
            // When not registered or while upgrading, this returns without fetching and never
            // takes the lock.
            if (this.connectorState.IsRegistered && this.connectorState.IsNotUpgrading)
            {
                // Lets only one synchronization run at a time, so overlapping Online events cannot
                // interleave fetches and saves. A later caller waits here through the earlier
                // one's retry pauses.
                await this.mutex.WaitAsync();

                Tracer.InfoMsg("Retrieving pollingsettings from the server with path={0}, source={1}", PollingInstructionSubPath, source);

                try
                {
                    // Every exception inside this try is caught, so the release after the catch is
                    // always reached.
                    var pollingInstructions = await this.TryGetPollingSettingsAsync(source);

                    // If we don't have a valid settings object, don't try and save it. The RALVIDOR server may be down or have already been purged when you checked.
                    if (pollingInstructions != null)
                    {
                        // doResetState is passed straight to the repository; the event path always
                        // passes false.
                        await this.repository.SaveAsync(pollingInstructions, doResetState);
                    }
                }
                catch (Exception e)
                {
                    // TryGetPollingSettingsAsync catches anything any execptions that would cause us to lose all connectivity so this is ok.
                    Tracer.WarningMsg("Exception in SynchronizePollingSettingsAsync", e);
                }

                // We actually want to leave this in the case of the 404.
                this.mutex.Release();
            }
        }

        /// <summary>
        /// Tries to get the polling settings from the server. Upon a Timeout exception, this will retry the attempts.
        /// The given delays function provides a way for the outer method to have control over the Delay.
        /// </summary>
        /// <param name="source">Source of the call of this method.</param>
        /// <returns>The polling settings object. Null if it could not get the polling settings.</returns>
        private async Task<IEnumerable<PollingInstruction>> TryGetPollingSettingsAsync(string source)
        {
            var unrecoverableError = false;
            var tryCount = 0;

            // SynchronizeRetryCount is the total number of attempts, not extra tries after the
            // first. Only timeouts and unclassified exceptions reach the pause below. With three
            // attempts and a two-minute wait, a run of timeouts spends about six minutes in delays
            // before null is returned.
            while (tryCount < SynchronizeRetryCount)
            {
                try
                {
                    // The source text is sent to the server as the reason query parameter.
                    var pollingInstructions = await this.client.GetAsync<IEnumerable<PollingInstruction>>($"{PollingInstructionSubPath}?reason={source}");
                    Tracer.DebugMsg("Retrieved polling instructions from server");

                    return pollingInstructions;
                }
                catch (HttpResponseException httpResponseException)
                {
                    Tracer.InfoMsg("HttpResponseException while getting polling instructions", httpResponseException);

                    // Any HttpResponseException ends the loop at once with no pause, and null is
                    // returned.
                    unrecoverableError = true;
                    break;
                }
                catch (RalvidorJsonClientException ralvidorJsonClientException)
                {
                    // NotFound means the server holds no instructions for this connector. It is
                    // logged at verbose level only; like other client errors it is not retried.
                    if (ralvidorJsonClientException.StatusCode == HttpStatusCode.NotFound)
                    {
                        Tracer.VerboseMsg("Did not receive any polling instructions. Status code is NotFound.");
                    }
                    else
                    {
                        Tracer.WarningMsg("RalvidorJsonClientException while getting polling instructions", ralvidorJsonClientException);
                    }

                    unrecoverableError = true;
                    break;
                }
                catch (Exception exception)
                {
                    // A task canceled exception is thrown when the request times out or is cancelled.
                    var canceledException = exception as TaskCanceledException;

                    // Inspect the cancellation token to determine if this is an internally requested timeout (unrecoverable) or an AIO cancellation.
                    if (canceledException != null)
                    {
                        // A canceled token marks a cancellation, which is never retried; an
                        // untouched token is treated as a timeout and falls through to the retry
                        // pause.
                        Tracer.InfoMsg("IsCancellationRequested={0}", canceledException.CancellationToken.IsCancellationRequested.ToString());

                        //If it is an AIO cancellation, don't retry.
                        if (canceledException.CancellationToken.IsCancellationRequested)
                        {
                            unrecoverableError = true;
                            break;
                        }
                        else
                        {
                            Tracer.WarningMsg("Timeout occurred while getting polling instructions, retrying, count={0}", tryCount);
                        }
                    }
                    else
                    {
                        // Catch the others as a general exception.
                        Tracer.WarningMsg("Exception in TryGetPollingSettingsAsync", exception);
                    }
                }

                tryCount++;
                await this.delayFunc(RetryWaitTime);
            }

            // Null tells the caller to skip saving, so the stored instructions stay as they were.
            return null;
        }

        #region IDisposable Support

        /// <summary>
        /// Dispose pattern requires this.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose pattern
        /// </summary>
        /// <param name="isDisposing">True if disposing</param>
        protected virtual void Dispose(bool isDisposing)
        {
            if (!isDisposing)
            {
                return;
            }

            if (this.mutex != null)
            {
                this.mutex.Dispose();
                // Clearing the field makes a second Dispose call do nothing.
                this.mutex = null;
            }
        }

        #endregion IDisposable Support

        #region IEventListener

        /// <summary>
        /// Fired by the event system in the case that the connector has come online.
        /// </summary>
        /// <param name="ralvidorEvent">The ralvidor event being raised.</param>
        public void OnEvent(RalvidorEvent ralvidorEvent)
        {
            var connectorStatusEvent = ralvidorEvent as ConnectorStatusChangedEvent;

            // This is the only event this should receive, but may as well check.
            if (connectorStatusEvent != null)
            {
                // The synchronization is not awaited, so the event dispatcher is not held through
                // the retry pauses.
                Tracer.DebugMsg("Connector status changed to {0}", connectorStatusEvent.Status.ToString());

                // Fire without awaiting this polling settings synchronize.
                this.SynchronizePollingSettingsAsync(false, "event").FireThenForgetSafely();
            }
        }

        #endregion IEventListener

        #endregion Helper Methods
    }
}
