/*
 * Coordinates polling work for the poller: it fetches up to a given number of overdue items and
 * records in-progress state. After an attempt it either resets state or schedules a retry, and it
 * can report a retry count or whether the threshold is reached.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public interface IDevicePollingWorkManager
    {
        Task<IEnumerable<OverdueDevicePollingWork>> RetrieveOverdueWorkAsync(int overdueWorkCount);

        Task SetupRetryPollingWorkAsync(long devicePollingWorkId, long deviceId);

        Task ResetStateOnSuccessfulPollAsync(long devicePollingWorkId, long deviceId);

        Task ResetStateAfterDeviceManagerTimeoutAsync(long devicePollingWorkId, long deviceId);

        void SetPollingInProgressState(long devicePollingWorkId, long deviceId, bool inProgress);

        /// <summary>
        /// Retrieve the number of tries attempted by the poller for this work
        /// </summary>
        Task<int> PollingRetryCountAsync(long devicePollingWorkId, long deviceId);

        /// <summary>
        /// Takes the same work id and device id pair as the count query above.
        /// </summary>
        Task<bool> PollingRetryThresholdReachedAsync(long devicePollingWorkId, long deviceId);
    }
}
