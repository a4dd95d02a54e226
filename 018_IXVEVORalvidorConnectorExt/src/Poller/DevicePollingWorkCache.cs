using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Provides a thread-safe implementation of <see cref="IDevicePollingWorkRepository"/>
    /// </summary>
    public class DevicePollingWorkCache : IDevicePollingWorkRepository
    {
        /// <summary>
        /// One tracer is shared by all instances of the cache.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DevicePollingWorkCache", typeof(DevicePollingWorkCache));
        /// <summary>
        /// The cache is keyed by DevicePollingWorkId, and saving an existing ID replaces the whole
        /// work object.
        /// </summary>
        private readonly ConcurrentDictionary<long, DevicePollingWork> devicePollingWork = new ConcurrentDictionary<long, DevicePollingWork>();

        /// <summary>
        /// Saves the specified polling work asynchronously.
        /// </summary>
        /// <param name="pollingWork">The polling work to save.</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// </returns>
        /// <exception cref="System.ArgumentNullException">pollingWork cannot be null.</exception>
        public Task SaveAsync(DevicePollingWork pollingWork)
        {
            // This throws synchronously instead of returning a faulted task.
            Guard.ArgumentNotNull(pollingWork, "pollingWork");
            var tcs = new TaskCompletionSource<object>();

            try
            {
                Tracer.DebugMsg("SaveAsync - saving the device polling work.");
                devicePollingWork.AddOrUpdate(
                    pollingWork.DevicePollingWorkId,
                    pollingWork,
                    (existingKey, currentValue) =>
                    {
                        // The last write wins, and nothing from the previous work object is merged
                        // in.
                        return pollingWork;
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
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty => this.devicePollingWork.IsEmpty;

        /// <summary>
        /// Gets all polling work identifiers asynchronously.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous get operation. The task result contains the numeric IDs of the current set of device polling work.
        /// </returns>
        public Task<ICollection<long>> GetAllIdsAsync()
        {
            ICollection<long> result;
            var tcs = new TaskCompletionSource<ICollection<long>>();

            try
            {
                Tracer.DebugMsg("GetAllIdsAsync - Retrieving all polling work IDs");
                // Keys returns a snapshot, so later changes to the cache do not appear in this
                // collection.
                result = this.devicePollingWork.Keys;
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
        /// Gets the specified polling work by identifier asynchronously.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <returns>
        /// A task that represents the asynchronous get operation. The result value contains the
        /// device polling work if found; otherwise, null.
        /// </returns>
        public Task<DevicePollingWork> GetByIdAsync(long devicePollingWorkId)
        {
            DevicePollingWork result;
            var tcs = new TaskCompletionSource<DevicePollingWork>();

            try
            {
                // A missing ID leaves result null, so the task completes with null.
                this.devicePollingWork.TryGetValue(devicePollingWorkId, out result);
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
        /// Deletes the specified polling work by identifier asynchronously.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier of the work to delete.</param>
        /// <returns>
        /// A task that represents the asynchronous delete operation
        /// </returns>
        /// <exception cref="System.ArgumentNullException">devicePollingWorkId cannot be null.</exception>
        public Task DeleteByIdAsync(long devicePollingWorkId)
        {
            // The argument is a long, which can never be null, so this check has no effect.
            Guard.ArgumentNotNull(devicePollingWorkId, "devicePollingWorkId");
            var tcs = new TaskCompletionSource<object>();

            try
            {
                Tracer.DebugMsg($"DeleteByIdAsync - deleting the device polling work for ID: {devicePollingWorkId}");
                // Deleting an ID that does not exist does nothing. The matching polling states are
                // not removed here.
                this.devicePollingWork.TryRemove(devicePollingWorkId, out _);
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
        /// Deletes all polling work asynchronously.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous delete all operation.
        /// </returns>
        public Task DeleteAllAsync()
        {
            var tcs = new TaskCompletionSource<object>();

            try
            {
                Tracer.DebugMsg("DeleteAllAsync - deleting all device polling work");
                // Only the work definitions are cleared here. The polling states are kept in
                // DevicePollingStateCache.
                this.devicePollingWork.Clear();
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
                return tcs.Task;
            }

            tcs.SetResult(null);
            return tcs.Task;
        }
    }
}
