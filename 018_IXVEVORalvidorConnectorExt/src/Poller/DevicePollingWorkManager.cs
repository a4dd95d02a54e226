namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Api.Proxy.Poller;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Common.Code;

    /// <summary> The device polling work manager.</summary>
    public class DevicePollingWorkManager : IDevicePollingWorkManager
    {
        /// <summary>The tracer instance for this class.</summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DevicePollingWorkManager));

        /// <summary> Protects accesses to the shared state.</summary>
        private readonly object critical = new object();

        /// <summary> Manage access to the repository of device polling work objects.</summary>
        private readonly IDevicePollingWorkRepository pollingWorkRepository;

        /// <summary> Access to the state of polling per-device.</summary>
        private readonly IDevicePollingStateRepository pollingStateRepository;

        /// <summary> The device polling configuration accessor.</summary>
        private readonly IDevicePollerConfig pollerConfig;

        /// <summary> Determines the time associated with repository operations.</summary>
        private ITimeProvider timeProvider;

        /// <summary> Initializes a new instance of the DevicePollingWorkManager class.</summary>
        /// <param name="pollingWorkRepository">The polling work repository.</param>
        /// <param name="pollerConfig">  The device poller configuration.</param>
        /// <param name="pollingStateRepository">The polling state repository.</param>
        /// <exception cref="ArgumentNullException"> Thrown when one or more required arguments are null.</exception>
        public DevicePollingWorkManager(IDevicePollingWorkRepository pollingWorkRepository, IDevicePollerConfig pollerConfig, IDevicePollingStateRepository pollingStateRepository)
        {
            Guard.ArgumentNotNull(pollingWorkRepository, nameof(pollingWorkRepository));
            Guard.ArgumentNotNull(pollerConfig, nameof(pollerConfig));
            Guard.ArgumentNotNull(pollingStateRepository, nameof(pollingStateRepository));

            this.pollingWorkRepository = pollingWorkRepository;
            this.pollerConfig = pollerConfig;
            this.pollingStateRepository = pollingStateRepository;
        }

        /// <summary> Gets or sets the time provider.</summary>
        /// <value> The time provider.</value>
        internal ITimeProvider TimeProvider
        {
            get
            {
                // The lock keeps two first readers from each creating their own default provider.
                lock (this.critical)
                {
                    if (this.timeProvider == null)
                    {
                        this.timeProvider = new TimeProvider();
                    }

                    return this.timeProvider;
                }
            }

            set
            {
                Guard.ArgumentNotNull(value, nameof(value));

                // The provider may be set only once and only before the first read, since a read
                // installs the default and any later set then throws.
                if (this.timeProvider != null)
                {
                    throw new InvalidOperationException();
                }

                this.timeProvider = value;
            }
        }

        public async Task<IEnumerable<OverdueDevicePollingWork>> RetrieveOverdueWorkAsync(int overdueWorkCount)
        {
            var overdueWork = new List<OverdueDevicePollingWork>();
            var pollingStates = await this.pollingStateRepository.GetOverdueWorkAsync(overdueWorkCount);
            // A null result from the repository is treated as no overdue work, so callers always
            // get a list.
            if (pollingStates == null)
            {
                return overdueWork;
            }

            Tracer.VerboseMsg("RetrieveOverdueWorkAsync returned {0} items", null, pollingStates.Count);

            foreach (var pollingState in pollingStates)
            {
                Tracer.DebugMsg("Calling GetByIdAsync for device={0} DevicePollingWorkId={1} retryCount={2}", null, pollingState.DeviceId, pollingState.DevicePollingWorkId, pollingState.RetryCount);

                var pollingWork = await this.pollingWorkRepository.GetByIdAsync(pollingState.DevicePollingWorkId);
                // A state whose work record is missing is skipped with a warning, so the result
                // can hold fewer items than states returned.
                if (pollingWork == null)
                {
                    Tracer.WarningMsg("Not able to find device polling work for devicePollingWorkId={0}", null, pollingState.DevicePollingWorkId);
                    continue;
                }

                overdueWork.Add(DevicePollingWorkManager.CreateOverdueWorkItem(pollingState, pollingWork));
            }

            return overdueWork;
        }

        public async Task SetupRetryPollingWorkAsync(long devicePollingWorkId, long deviceId)
        {
            var pollingState = await this.pollingStateRepository.GetByIdsAsync(devicePollingWorkId, deviceId);
            if (pollingState == null)
            {
                Tracer.WarningMsg("Not able to find polling work for device={0} devicePollingWorkId={1}", null, deviceId, devicePollingWorkId);
                return;
            }

            var retryCount = pollingState.RetryCount;
            var delay = this.CalculateRetryDelay(retryCount);
            Tracer.DebugMsg("Delay is {0} for device={1} devicePollingWorkId={2}", null, delay.ToString(), deviceId, devicePollingWorkId);

            // The fall-off time is taken from the injected provider so tests can pin the clock;
            // the delay grows with the retry count already stored.
            var fallOffTime = this.TimeProvider.Now.AddSeconds(delay.TotalSeconds);
            // This call is not awaited, so the returned task completes without waiting for the
            // repository.
            this.pollingStateRepository.SetupRetryPollingWork(devicePollingWorkId, deviceId, fallOffTime);
        }

        public Task ResetStateOnSuccessfulPollAsync(long devicePollingWorkId, long deviceId)
        {
            // deviceId is a value type, so this check cannot fail.
            Guard.ArgumentNotNull(deviceId, nameof(deviceId));

            // The reset runs synchronously; the completed task only fits the async interface.
            this.pollingStateRepository.ResetStateAfterSuccessfulPoll(devicePollingWorkId, deviceId);

            return CompletedTask.Create();
        }

        public Task ResetStateAfterDeviceManagerTimeoutAsync(long devicePollingWorkId, long deviceId)
        {
            Guard.ArgumentNotNull(deviceId, nameof(deviceId));

            this.pollingStateRepository.ResetStateAfterDeviceManagerTimeout(devicePollingWorkId, deviceId);

            return CompletedTask.Create();
        }

        public void SetPollingInProgressState(long devicePollingWorkId, long deviceId, bool inProgress)
        {
            this.pollingStateRepository.SetPollingInProgressState(devicePollingWorkId, deviceId, inProgress);
        }

        public async Task<int> PollingRetryCountAsync(long devicePollingWorkId, long deviceId)
        {
            var pollingState = await this.pollingStateRepository.GetByIdsAsync(devicePollingWorkId, deviceId);
            // -1 means no polling state exists for this work and device pair; real counts are
            // never negative here.
            return pollingState?.RetryCount ?? -1;
        }

        /// <summary>Determine if retry has reached threshold.</summary>
        /// <remarks>Calculates the start of the retry window and compares against current time.</remarks>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>true if threshold has been met, false if not.</returns>
        public async Task<bool> PollingRetryThresholdReachedAsync(long devicePollingWorkId, long deviceId)
        {
            var pollingState = await this.pollingStateRepository.GetByIdsAsync(devicePollingWorkId, deviceId);
            if (pollingState != null)
            {
                var startTime = pollingState.PollingIntervalStartTime;
                var interval = pollingState.IntervalInSeconds;
                var delay = CalculateRetryDelay(pollingState.RetryCount);

                // The retry window opens one back-off delay before the interval ends. Example:
                // start 10:00:00, interval 300 s, delay 60 s gives 10:04:00.
                var beginRetryTime = startTime.AddSeconds(interval) - delay;
                var now = this.TimeProvider.Now;

                if (now < beginRetryTime)
                {
                    return false;
                }

                // Only want to log when we're actually going to attempt a retry
                Tracer.DebugMsg(
                    "startTime={0}, interval={1}, delay={2} device={3} devicePollingWorkId={4}",
                    null,
                    startTime.ToString(CultureInfo.InvariantCulture),
                    interval,
                    delay,
                    deviceId,
                    devicePollingWorkId
                );

                return true;
            }

            // With no stored state the threshold counts as reached, so the caller proceeds.
            return true;
        }

        private static OverdueDevicePollingWork CreateOverdueWorkItem(DevicePollingState pollingState, DevicePollingWork pollingWork)
        {
            return new OverdueDevicePollingWork
            {
                IntervalInSeconds = pollingWork.IntervalInSeconds,
                DevicePollingWorkId = pollingState.DevicePollingWorkId,
                DeviceId = pollingState.DeviceId,
                CompositeSnmpItems = pollingWork.MVDeviceRequests?.Where(x => x.DeviceId == pollingState.DeviceId).Select(x => x.MVSnmpItems).FirstOrDefault(),
                ConfigItems = pollingWork.ConfigItems,
                ARPollingData = pollingWork.ARPollingData,
                CorrelationData = new Dictionary<string, string>(pollingWork.CorrelationData),
            };
        }

        /// <summary>
        /// Back-off is base × multiplier^retryCount, clamped to [base, maximum]. Example: base 30
        /// s, multiplier 2, maximum 600 s gives 30, 60, 120, 240, 480, then 600 s for retry 5 and
        /// beyond.
        /// </summary>
        private TimeSpan CalculateRetryDelay(int retryCount)
        {
            // Calculate the time to delay for this retry using a geometric function
            var baseTime = this.pollerConfig.BaseRequeueTime;
            var maximumRequeueTime = this.pollerConfig.MaximumRequeueTime;
            var multiplier = this.pollerConfig.RequeueTimeMultiplier;

            // Starts at the maximum, so a product at or above the cap, including one that
            // overflows to infinity, falls through to the cap.
            var delay = maximumRequeueTime;
            var secondsAfterMultiply = baseTime.TotalSeconds * Math.Pow(multiplier, retryCount);

            // A multiplier below 1 or a negative retry count can shrink the product under the
            // base; the base is then the floor.
            if (secondsAfterMultiply < baseTime.TotalSeconds)
            {
                delay = baseTime;
            }
            else if (secondsAfterMultiply < maximumRequeueTime.TotalSeconds)
            {
                delay = TimeSpan.FromSeconds(secondsAfterMultiply);
            }

            return delay;
        }
    }
}
