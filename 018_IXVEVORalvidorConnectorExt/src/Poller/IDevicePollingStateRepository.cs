/*
 * Stores polling state per device, addressed by a pair of polling work id and device id. The
 * synchronous setters cover each stage of a poll: marking it in progress, scheduling a retry at a
 * given time, and resetting after a success or a device manager timeout.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public interface IDevicePollingStateRepository
    {
        Task SaveAsync(DevicePollingState pollingState, bool resetState);

        Task<DevicePollingState> GetByIdsAsync(long devicePollingWorkId, long deviceId);

        Task<IEnumerable<DevicePollingState>> GetAllForDeviceIdAsync(long deviceId);

        /// <summary>
        /// The count caps how many overdue records one call returns.
        /// </summary>
        Task<IList<DevicePollingState>> GetOverdueWorkAsync(int numberOfRecordsToRetrieve);

        Task SetAllTouchedStatesAsync(bool wasTouched);

        Task DeleteUntouchedRecordsAsync();

        void ResetStateAfterSuccessfulPoll(long devicePollingWorkId, long deviceId);

        void SetPollingInProgressState(long devicePollingWorkId, long deviceId, bool inProgress);

        void SetupRetryPollingWork(long devicePollingWorkId, long deviceId, System.DateTime nextPollingTime);

        void ResetStateAfterDeviceManagerTimeout(long devicePollingWorkId, long deviceId);
    }
}
