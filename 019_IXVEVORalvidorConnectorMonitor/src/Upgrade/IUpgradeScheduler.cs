/*
 * Schedules an upgrade from a ScheduledUpgradeRequest and cleans the scheduler, returning a
 * CleanTaskSchedulerResponse.
 */
using IXVEVO.Ralvidor.Connector.Monitor.Web;

namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    public interface IUpgradeScheduler
    {
        bool SchedulerUpgrade(ScheduledUpgradeRequest request);

        CleanTaskSchedulerResponse CleanScheduler();
    }
}
