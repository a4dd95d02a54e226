using System;
using System.Globalization;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// A class which contains the polling state information for a device + polling work combination
    /// </summary>
    public class DevicePollingState
    {
        /// <summary>
        /// One tracer is shared by every polling state instance.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DevicePollingState", typeof(DevicePollingState));

        /// <summary>
        /// Every time this class reads comes from this provider, while the cache sets some times
        /// straight from DateTime.Now.
        /// </summary>
        private readonly ITimeProvider timeProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePollingState"/> class.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="intervalInSeconds">The interval in seconds.</param>
        public DevicePollingState(long devicePollingWorkId, long deviceId, int intervalInSeconds)
        {
            // The provider is created here and cannot be injected, so tests cannot control the
            // clock through this constructor.
            this.timeProvider = new TimeProvider();

            this.DevicePollingWorkId = devicePollingWorkId;
            this.DeviceId = deviceId;
            this.IntervalInSeconds = intervalInSeconds;

            this.RetryCount = 0;
            this.LastSuccessfulPollingTime = null;
            this.PollingIsInProgress = false;

            // A new state is due at once, so the first overdue scan after creation picks it up.
            this.NextPollingTime = this.timeProvider.Now;
            // The interval window starts at creation, and IsNearEndOfPollingInterval measures from
            // this point.
            this.PollingIntervalStartTime = this.timeProvider.Now;
        }

        /// <summary>
        /// Gets the device polling work identifier.
        /// </summary>
        /// <value>
        /// The device polling work identifier.
        /// </value>
        public long DevicePollingWorkId { get; }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>
        /// The device identifier.
        /// </value>
        public long DeviceId { get; }

        /// <summary>
        /// Gets or sets the interval in seconds.
        /// </summary>
        /// <value>
        /// The interval in seconds.
        /// </value>
        public int IntervalInSeconds { get; set; }

        /// <summary>
        /// Gets or sets the retry count.
        /// </summary>
        /// <value>
        /// The retry count.
        /// </value>
        public int RetryCount { get; set; }

        /// <summary>
        /// Gets or sets the next polling time.
        /// </summary>
        /// <value>
        /// The next polling time.
        /// </value>
        public DateTime? NextPollingTime { get; set; }

        /// <summary>
        /// Gets or sets the last successful polling time.
        /// </summary>
        /// <value>
        /// The last successful polling time.
        /// </value>
        public DateTime? LastSuccessfulPollingTime { get; set; }

        /// <summary>
        /// Gets or sets the polling interval start time.
        /// </summary>
        /// <value>
        /// The polling interval start time.
        /// </value>
        public DateTime PollingIntervalStartTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [polling is in progress].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [polling is in progress]; otherwise, <c>false</c>.
        /// </value>
        public bool PollingIsInProgress { get; set; }

        /// <summary>
        /// Resets the state after successful poll.
        /// </summary>
        public void ResetStateAfterSuccessfulPoll()
        {
            // A success clears any retry backoff, so the next failure starts again from the base
            // requeue time.
            this.RetryCount = 0;

            this.LastSuccessfulPollingTime = this.timeProvider.Now;
            // The next poll is counted from when the success was recorded, not from when it was
            // due. For example, a success at 10:00:07 with a 3600 second interval schedules
            // 11:00:07.
            this.NextPollingTime = this.LastSuccessfulPollingTime.Value.AddSeconds(this.IntervalInSeconds);
            // The next window starts at the scheduled time, so the near-end check measures the
            // following interval from this point.
            this.PollingIntervalStartTime = this.NextPollingTime.Value;

            this.PollingIsInProgress = false;

            Tracer.InfoMsg("Reset polling state after successful poll, DeviceId={0} PollingWorkId={1} LastSuccessful={2} NextPolling={3} IntervalStart={4}",
                this.DeviceId, this.DevicePollingWorkId, this.LastSuccessfulPollingTime.ToString(), this.NextPollingTime.ToString(), PollingIntervalStartTime.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// If the polling task has failed with notification to a device manager worker then we need to
        /// reset the polling state to prevent an overlap.
        /// </summary>
        internal void ResetStateAfterDeviceManagerTimeout()
        {
            // This checks whether the current interval ends within two hours or has already ended.
            if (this.IsNearEndOfPollingInterval(2))
            {
                // Near the end of the interval, the next poll is put off to the interval's end
                // rather than an hour from now.
                this.NextPollingTime = this.PollingIntervalStartTime.AddSeconds(this.IntervalInSeconds);
            }
            else
            {
                // Otherwise the state waits one hour, which matches DeviceManagerTaskWaitTime in
                // DevicePollerConfig, before being picked up again.
                this.NextPollingTime = this.timeProvider.Now.AddHours(1);
            }

            // The new window starts at the chosen time, so repeated timeouts move the window
            // forward each time.
            this.PollingIntervalStartTime = this.NextPollingTime.Value;
            this.RetryCount = 0;
            this.PollingIsInProgress = false;
            Tracer.InfoMsg("Reset polling state after request timed out, DeviceId={0} PollingWorkId={1} LastSuccessful={2} NextPolling={3} IntervalStart={4}",
                this.DeviceId, this.DevicePollingWorkId, this.LastSuccessfulPollingTime.HasValue ? this.LastSuccessfulPollingTime.Value.ToUniversalTime().ToString(CultureInfo.InvariantCulture) : "",
                this.NextPollingTime.Value.ToUniversalTime().ToString(CultureInfo.InvariantCulture), PollingIntervalStartTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Increments the retry count.
        /// </summary>
        internal void IncrementRetryCount()
        {
            this.RetryCount++;
        }

        /// <summary>
        /// Sets the next polling time.
        /// </summary>
        /// <param name="nextPollingTime">The next polling time.</param>
        /// <exception cref="ArgumentOutOfRangeException">Next polling time must be later than the current time</exception>
        internal void SetNextPollingTime(DateTime nextPollingTime)
        {
            // A time equal to now is also rejected, so a retry always moves into the future. The
            // caller has already cleared the in-progress flag and raised the retry count before
            // this throws.
            if (nextPollingTime <= this.timeProvider.Now)
            {
                throw new ArgumentOutOfRangeException("nextPollingTime", "Next polling time must be later than the current time");
            }

            this.NextPollingTime = nextPollingTime;
        }

        /// <summary>
        /// Determines whether the polling request is close to being overdue.
        /// </summary>
        /// <param name="thresholdInHours">The threshold in hours.</param>
        /// <returns>
        ///   <c>true</c> if the end of the polling interval is within the threshold hours or has already passed; otherwise, <c>false</c>.
        /// </returns>
        private bool IsNearEndOfPollingInterval(int thresholdInHours)
        {
            // For example, a start of 08:00 with an interval of 86400 seconds and a threshold of 2
            // gives true from 06:00 the next day onward.
            var expirationTime = this.PollingIntervalStartTime.AddSeconds(this.IntervalInSeconds);
            var notLaterThanTime = expirationTime.AddHours(-thresholdInHours);
            return timeProvider.Now >= notLaterThanTime;
        }
    }
}
