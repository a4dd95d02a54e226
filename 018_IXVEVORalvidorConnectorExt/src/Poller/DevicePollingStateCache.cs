using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Provides a thread-safe implementation of <see cref="IDevicePollingStateRepository"/>
    /// </summary>
    public class DevicePollingStateCache : IDevicePollingStateRepository
    {
        /// <summary>
        /// The key is (DevicePollingWorkId, DeviceId), so each work and device pair has exactly one
        /// state.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DevicePollingStateCache", typeof(DevicePollingStateCache));
        private readonly ConcurrentDictionary<Tuple<long, long>, DevicePollingStateState> stateCache = new ConcurrentDictionary<Tuple<long, long>, DevicePollingStateState>();

        /// <summary>
        /// Saves the specified polling state asynchronously.
        /// </summary>
        /// <param name="pollingState">The polling state to save.</param>
        /// <param name="resetState">if the state is to be reset</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// </returns>
        /// <exception cref="System.ArgumentNullException">pollingState cannot be null.</exception>
        public Task SaveAsync(DevicePollingState pollingState, bool resetState)
        {
            // This throws synchronously instead of returning a faulted task.
            Guard.ArgumentNotNull(pollingState, "pollingState");
            var tcs = new TaskCompletionSource<object>();

            try
            {
                Tracer.DebugMsg("SaveAsync called for device polling state: devicePollingWorkId={0} device={1} interval={2}",
                    pollingState.DevicePollingWorkId,
                    pollingState.DeviceId,
                    pollingState.IntervalInSeconds);
                var key = Tuple.Create(pollingState.DevicePollingWorkId, pollingState.DeviceId);

                // The value factories can run more than once under contention. The update path
                // changes the existing object in place, so other threads can see partly applied
                // changes.
                stateCache.AddOrUpdate(
                    key,
                    (newKey) =>
                    {
                        // The caller's object is stored as it is, so later changes the caller
                        // makes to it also change the cached state.
                        return InsertNewState(pollingState);
                    },
                    (existingKey, currentValue) =>
                    {
                        return UpdateExistingState(pollingState, resetState, currentValue);
                    });
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
                return tcs.Task;
            }

            tcs.SetResult(null);
            return tcs.Task;
        }

        /// <summary>
        /// Inserts the new state.
        /// </summary>
        /// <param name="pollingState">State of the polling.</param>
        /// <returns> Polling State</returns>
        private static DevicePollingStateState InsertNewState(DevicePollingState pollingState)
        {
            Tracer.InfoMsg(
                "Inserting new state for device={0} devicePollingWorkId={1} retryCount={2} currentIntervalInSec={3} nextPollingTime={4}",
                pollingState.DeviceId,
                pollingState.DevicePollingWorkId,
                pollingState.RetryCount,
                pollingState.IntervalInSeconds,
                pollingState.NextPollingTime);
            return new DevicePollingStateState(pollingState);
        }

        /// <summary>
        /// Updates the existing state.
        /// </summary>
        /// <param name="pollingState">State of the polling.</param>
        /// <param name="resetState">if the state is to be reset</param>
        /// <param name="currentValue">The current value.</param>
        /// <returns>Device Polling state</returns>
        private static DevicePollingStateState UpdateExistingState(
            DevicePollingState pollingState,
            bool resetState,
            DevicePollingStateState currentValue)
        {
            if (resetState)
            {
                Tracer.DebugMsg(
                    "Resetting the state for device={0} devicePollingWorkId={1}",
                    pollingState.DeviceId,
                    pollingState.DevicePollingWorkId);
                // A reset makes the state due at once and drops any history of success or retries.
                currentValue.DevicePollingState.RetryCount = 0;
                currentValue.DevicePollingState.LastSuccessfulPollingTime = default(DateTime?);
                // This uses DateTime.Now directly rather than the state's time provider.
                currentValue.DevicePollingState.NextPollingTime = DateTime.Now;
                currentValue.DevicePollingState.PollingIntervalStartTime = DateTime.Now;
            }
            else
            {
                // The next polling time is only moved when the interval has changed, the device has had a successful
                // poll and it is not waiting on a retry backoff; otherwise the existing (possibly backoff) time is kept.
                if (currentValue.DevicePollingState.IntervalInSeconds != pollingState.IntervalInSeconds
                    && currentValue.DevicePollingState.RetryCount == 0
                    && currentValue.DevicePollingState.LastSuccessfulPollingTime != null)
                {
                    // Recompute the next polling time from the last successful poll using the new interval.
                    currentValue.DevicePollingState.NextPollingTime = currentValue.DevicePollingState.LastSuccessfulPollingTime.Value.AddSeconds(pollingState.IntervalInSeconds);
                    Tracer.InfoMsg(
                        "Update the state for device={0} devicePollingWorkId={1} retryCount={2} currentIntervalInSec={3} nextPollingTime={4}",
                        pollingState.DeviceId,
                        pollingState.DevicePollingWorkId,
                        currentValue.DevicePollingState.RetryCount,
                        currentValue.DevicePollingState.IntervalInSeconds,
                        currentValue.DevicePollingState.NextPollingTime);
                }
                else
                {
                    Tracer.DebugMsg(
                        "Did not update the next polling time for device={0} devicePollingWorkId={1} retryCount={2} currentIntervalInSec={3}",
                        pollingState.DeviceId,
                        pollingState.DevicePollingWorkId,
                        currentValue.DevicePollingState.RetryCount,
                        currentValue.DevicePollingState.IntervalInSeconds);
                }
            }

            // The interval is stored after the comparison above, which needs the old value.
            currentValue.DevicePollingState.IntervalInSeconds = pollingState.IntervalInSeconds;
            // Marking the entry as touched keeps it from removal in the next
            // DeleteUntouchedRecordsAsync pass.
            currentValue.WasTouched = true;
            return currentValue;
        }

        /// <summary>
        /// Sets all touched states asynchronously.
        /// </summary>
        /// <param name="wasTouched">The value to set the touched state to.</param>
        /// <returns>
        /// A task that represents the asynchronous set all operation.
        /// </returns>
        public Task SetAllTouchedStatesAsync(bool wasTouched)
        {
            // The work runs synchronously, and the task is already finished when it is returned.
            var tcs = new TaskCompletionSource<object>();

            try
            {
                Tracer.DebugMsg($"SetAllTouchedStatesAsync - Setting all state records to the untouched state.");
                // This loop is not atomic with concurrent saves, so a save that happens during the
                // loop can be overwritten with the new value.
                foreach (var entry in stateCache.Values)
                {
                    entry.WasTouched = wasTouched;
                }
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
                return tcs.Task;
            }

            tcs.SetResult(null);
            return tcs.Task;
        }

        /// <summary>
        /// Deletes all records older than last check asynchronously.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous delete all old records.
        /// </returns>
        public Task DeleteUntouchedRecordsAsync()
        {
            var tcs = new TaskCompletionSource<object>();
            try
            {
                Tracer.DebugMsg($"SetAllTouchedStatesAsync - Setting all state records to the untouched state.");
                // ConcurrentDictionary allows removal while its values are being enumerated.
                foreach (var entry in stateCache.Values)
                {
                    if (!entry.WasTouched)
                    {
                        stateCache.TryRemove(Tuple.Create(entry.DevicePollingState.DevicePollingWorkId, entry.DevicePollingState.DeviceId), out _);
                    }
                }
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
                return tcs.Task;
            }

            tcs.SetResult(null);
            return tcs.Task;
        }

        /// <summary>
        /// Gets the state for the specified device polling work and device asynchronously.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>
        /// A task that represents the asynchronous get operation. The result value contains the
        /// device polling state if found; otherwise, null.
        /// </returns>
        public Task<DevicePollingState> GetByIdsAsync(long devicePollingWorkId, long deviceId)
        {
            DevicePollingState result;
            var tcs = new TaskCompletionSource<DevicePollingState>();

            try
            {
                Tracer.DebugMsg($"{nameof(GetByIdsAsync)} - Getting the device polling state for devicePollingWorkId={devicePollingWorkId} and device={deviceId}");
                DevicePollingStateCache.DevicePollingStateState stateState;
                // A missing key leaves stateState null, so the result is null rather than an
                // exception.
                stateCache.TryGetValue(Tuple.Create(devicePollingWorkId, deviceId), out stateState);
                result = stateState?.DevicePollingState;
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
                return tcs.Task;
            }

            tcs.SetResult(result);
            return tcs.Task;
        }

        /// <summary>
        /// Gets all polling states for the specified device asynchronously.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>
        /// A task that represents the asynchronous get operation and any related exceptions.
        /// </returns>
        public Task<IEnumerable<DevicePollingState>> GetAllForDeviceIdAsync(long deviceId)
        {
            IEnumerable<DevicePollingState> result;
            var tcs = new TaskCompletionSource<IEnumerable<DevicePollingState>>();

            try
            {
                Tracer.DebugMsg($"{nameof(GetByIdsAsync)} - Getting the polling states for device={deviceId}");
                // This query is lazy and runs against the live dictionary each time the result is
                // enumerated, so it reflects changes made after the call.
                result = this.stateCache.Where(tuple => tuple.Key.Item2 == deviceId).Select(tuple => tuple.Value.DevicePollingState);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
                return tcs.Task;
            }

            tcs.SetResult(result);
            return tcs.Task;
        }

        /// <summary>
        /// Gets the earliest overdue polling work asynchronously.
        /// </summary>
        /// <param name="numberOfRecordsToRetrieve">The maximum number of polling records to retrieve.</param>
        /// <returns>
        /// A task that represents the asynchronous get operation. The task result contains a the earliest records where the
        /// polling state is not in progress and that are overdue (those where the next polling time has already passed).
        /// </returns>
        public Task<IList<DevicePollingState>> GetOverdueWorkAsync(int numberOfRecordsToRetrieve)
        {
            // The time is taken once, so every entry is compared against the same "now".
            var startTime = DateTime.Now;
            IList<DevicePollingState> result;
            var tcs = new TaskCompletionSource<IList<DevicePollingState>>();

            try
            {
                // Here we retrieve all polling work that has been scheduled to be done
                // before the current time and ensure that it sorted in ascending order 
                // by next polling time. I.e. Grab earliest work first.
                Tracer.VerboseMsg($"GetOverdueWorkAsync - Getting earliest {numberOfRecordsToRetrieve} records of overdue work.");

                List<DevicePollingState> allWork = new List<DevicePollingState>();
                foreach (var x in stateCache)
                {
                    string st = x.Value.DevicePollingState.NextPollingTime?.ToUniversalTime().ToString(CultureInfo.InvariantCulture) ?? "null";
                    Tracer.VerboseMsg("Evaluate state utc nextpollingtime={0} device={1} devicePollingWorkId={2}",
                        st,
                        x.Value.DevicePollingState.DeviceId,
                        x.Value.DevicePollingState.DevicePollingWorkId);
                    // States that are in progress are skipped, so a state that is never marked
                    // done is never polled again.
                    if (!x.Value.DevicePollingState.PollingIsInProgress 
                        && (!x.Value.DevicePollingState.NextPollingTime.HasValue
                            || x.Value.DevicePollingState.NextPollingTime <= startTime))
                    {
                        Tracer.DebugMsg("Adding polling work for device={0} devicePollingWorkId={1}",
                            x.Value.DevicePollingState.DeviceId,
                            x.Value.DevicePollingState.DevicePollingWorkId);
                        allWork.Add(x.Value.DevicePollingState);
                    }
                }
                // Entries with a null NextPollingTime sort first, and the rest sort earliest
                // first.
                allWork.Sort(delegate (DevicePollingState state1, DevicePollingState state2)
                    {
                        if (state1.NextPollingTime == null && state2.NextPollingTime == null)
                        {
                            return 0;
                        }
                        if (state1.NextPollingTime == null)
                        {
                            return -1;
                        }
                        if (state2.NextPollingTime == null)
                        {
                            return 1;
                        }
                        return state1.NextPollingTime.Value.CompareTo(state2.NextPollingTime.Value);
                    });
                // For example, with 250 overdue entries and a limit of 100 this returns the first
                // 100. A negative limit makes GetRange throw, which produces a faulted task.
                result = allWork.GetRange(0, numberOfRecordsToRetrieve > allWork.Count ? allWork.Count : numberOfRecordsToRetrieve);
                if (allWork.Count > 0)
                {
                    Tracer.InfoMsg("GetOverdueWorkAsync: allWork has {0} work items, retrieved {1} work items", allWork.Count, result.Count);
                }
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
                return tcs.Task;
            }

            tcs.SetResult(result);
            return tcs.Task;
        }

        /// <summary>
        /// Given a device polling request that has completed successfully, update the polling state to schedule
        /// the next poll of the device.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <remarks>This method has to be synchronous because it is called from a task that has already failed out. The <see cref="PollingTask"/>
        /// does not wait for the notification tasks to complete. Unless we want to add more complexity to that we need to be synchronous.</remarks>
        public void ResetStateAfterSuccessfulPoll(long devicePollingWorkId, long deviceId)
        {
            // This updates the cached state in place, and nothing here locks it against concurrent
            // changes.
            var state = this.TryGetValue(devicePollingWorkId, deviceId);
            if (state != null)
            {
                state.ResetStateAfterSuccessfulPoll();
            }
            else
            {
                Tracer.WarningMsg("Not able to reset state for devicePollingWorkId={0} device={1}", devicePollingWorkId, deviceId);
            }
        }

        /// <summary>
        /// Given a device polling request that has generated a no retry error response, update the polling state to allow polling to pick up
        /// the device again.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <remarks>This method has to be synchronous because it is called from a task that has already failed out. The <see cref="PollingTask"/>
        /// does not wait for the notification tasks to complete. Unless we want to add more complexity to that we need to be synchronous.</remarks>
        public void ResetStateAfterDeviceManagerTimeout(long devicePollingWorkId, long deviceId)
        {
            var state = this.TryGetValue(devicePollingWorkId, deviceId);
            if (state != null)
            {
                state.ResetStateAfterDeviceManagerTimeout();
            }
            else
            {
                Tracer.WarningMsg("Not able to reset state after device manager timeout for devicePollingWorkId={0} device={1}", devicePollingWorkId, deviceId);
            }
        }

        /// <summary>
        /// Given a device polling request set the in progress status.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="inProgress">If polling is in progress set to true, otherwise false</param>
        /// <remarks>This method has to be synchronous because it is called from a task that has already failed out. The <see cref="PollingTask"/>
        /// does not wait for the notification tasks to complete. Unless we want to add more complexity to that we need to be synchronous.</remarks>
        public void SetPollingInProgressState(long devicePollingWorkId, long deviceId, bool inProgress)
        {
            var state = this.TryGetValue(devicePollingWorkId, deviceId);
            if (state != null)
            {
                state.PollingIsInProgress = inProgress;
            }
            else
            {
                Tracer.WarningMsg("Not able to set in progress state for devicePollingWorkId={0} device={1}", devicePollingWorkId, deviceId);
            }
        }

        /// <summary>
        /// Given a device polling request that has generated a retry error response, update the polling state to allow polling to pick up
        /// this device again.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="nextPollingTime">The time of the next poll.</param>
        /// <remarks>This method has to be synchronous because it is called from a task that has already failed out. The <see cref="PollingTask"/>
        /// does not wait for the notification task to complete. Unless we want to add more complexity to that we need to be synchronous.</remarks>
        public void SetupRetryPollingWork(long devicePollingWorkId, long deviceId, DateTime nextPollingTime)
        {
            var state = this.TryGetValue(devicePollingWorkId, deviceId);
            if (state != null)
            {
                Tracer.InfoMsg("Retry polling work device={0} devicePollingWorkId={1} nextPollingTime={2}, nowTime={3}", 
                    deviceId, devicePollingWorkId, 
                    nextPollingTime.ToString(CultureInfo.InvariantCulture), 
                    DateTime.Now.ToString(CultureInfo.InvariantCulture)); 
                // The in-progress flag is cleared and the retry count raised before
                // SetNextPollingTime, so those two changes remain even if that call throws.
                state.PollingIsInProgress = false;
                state.IncrementRetryCount();
                state.SetNextPollingTime(nextPollingTime); 
            }
            else
            {
                Tracer.WarningMsg("Not able to reset state for devicePollingWorkId={0} device={1}", devicePollingWorkId, deviceId);
            }
        }

        /// <summary>
        /// Tries to find the state object using the specified device polling work identifier and device identifier.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>Device Polling State</returns>
        private DevicePollingState TryGetValue(long devicePollingWorkId, long deviceId)
        {
            // This is null when no state exists for the pair, and callers log a warning in that
            // case.
            this.stateCache.TryGetValue(Tuple.Create(devicePollingWorkId, deviceId), out var state);

            return state?.DevicePollingState;
        }

        /// <summary>
        /// A simple class used to wrap some data about the state and whether it was touched recently
        /// </summary>
        private class DevicePollingStateState
        {
            /// <summary>
            /// Initializes a new instance of the DevicePollingStateState class.
            /// </summary>
            /// <param name="state">Device State Polling</param>
            public DevicePollingStateState(DevicePollingState state)
            {
                // A new wrapper starts as touched, so a state inserted since the last reset
                // survives the next cleanup.
                this.WasTouched = true;
                this.DevicePollingState = state;
            }

            /// <summary>
            /// Gets or sets a value indicating whether this instance was touched. This is used to fully remove a record.
            /// </summary>
            /// <value><c>true</c> if touched; otherwise, <c>false</c>.</value>
            public bool WasTouched { get; set; }

            /// <summary>
            /// Gets the device polling state.
            /// </summary>
            /// <value>The device polling state.</value>
            public DevicePollingState DevicePollingState { get; }
        }
    }
}
