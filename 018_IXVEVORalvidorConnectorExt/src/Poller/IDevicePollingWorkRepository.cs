/*
 * Persists polling work definitions by id, with single and bulk deletion, a listing of all ids and
 * an IsEmpty check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public interface IDevicePollingWorkRepository
    {
        Task SaveAsync(DevicePollingWork pollingWork);

        bool IsEmpty { get; }

        Task DeleteByIdAsync(long devicePollingWorkId);

        Task DeleteAllAsync();

        Task<ICollection<long>> GetAllIdsAsync();

        Task<DevicePollingWork> GetByIdAsync(long devicePollingWorkId);
    }
}
