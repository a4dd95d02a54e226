/*
 * Handles overdue polling work with cancellation. CanHandle picks a processor by its numeric work
 * type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public interface IPollingWorkProcessor
    {
        Task ProcessPollingWorkAsync(OverdueDevicePollingWork overdueWork, CancellationToken cancelToken);

        bool CanHandle(long workType);
    }
}
