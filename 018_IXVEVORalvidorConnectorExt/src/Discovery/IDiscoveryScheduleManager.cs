using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    public interface IDiscoveryScheduleManager
    {
        /// <summary>
        /// Returns every schedule, whether running or not.
        /// </summary>
        IEnumerable<ScheduledDiscovery> GetSchedules();

        /// <summary>
        /// deletes the schedule and stops the discovery if it was currently running
        /// </summary>
        /// <param name="scheduleId"></param>
        /// <returns></returns>
        bool DeleteSchedule(int scheduleId);

        /// <summary>
        /// Built from discovery settings. Deletion later uses the schedule's int id.
        /// </summary>
        ScheduledDiscovery CreateSchedule(DeviceDiscoverySettings deviceDiscoverySettings);

        /// <summary>
        /// Starts the discovery and also updates the schedule record.
        /// </summary>
        void StartScheduledDiscoveryAndUpdate(ScheduledDiscovery scheduledDiscovery);
    }
}
