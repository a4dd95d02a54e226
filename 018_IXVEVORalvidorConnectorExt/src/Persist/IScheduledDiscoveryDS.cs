using IXVEVO.Ralvidor.Connector.Ext.Discovery;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    /// <summary>
    /// Stores scheduled discoveries; Create returns the stored record, whose int id the update and
    /// delete calls use.
    /// </summary>
    public interface IScheduledDiscoveryDS
    {
        /// <summary>
        /// Retrieve discoveries
        /// </summary>
        IEnumerable<ScheduledDiscovery> RetrieveDiscoveries();

        /// <summary>
        /// Create discovery
        /// </summary>
        ScheduledDiscovery Create(DeviceDiscoverySettings settings);

        /// <summary>
        /// Update discovery
        /// </summary>
        bool UpdateInfo(int id, DiscoveryScheduleInfo info);

        /// <summary>
        /// Delete discovery
        /// </summary>
        bool Delete(int id);

        /// <summary>
        /// Drop the scheduled discovery data store
        /// </summary>
        void DropCollection();
    }
}
