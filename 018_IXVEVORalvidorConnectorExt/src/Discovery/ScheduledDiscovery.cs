using System;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    public class ScheduledDiscovery
    {
        public int ScheduleId { get; set; }
        public DeviceDiscoverySettings Settings { get; set; }
        public DiscoveryScheduleInfo Info { get; set; }
    }

    public class DiscoveryScheduleInfo
    {
        public DateTime? LastRun { get; set; }
        public DateTime? NextRun { get; set; }
        /// <summary>
        /// Accumulated across callbacks during a run, and reset to 0 when the next run starts.
        /// </summary>
        public int DeviceFound { get; set; }
        public TimeSpan? ElapsedTime { get; set; }
    }
}
