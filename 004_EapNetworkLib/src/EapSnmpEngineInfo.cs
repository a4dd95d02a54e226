using NetToolWorks.Snmp;
using System;

namespace EapNetworkLib
{
    /// <summary>
    /// For SnmpV3 communications, the time value increments faster than actual wall clock time, and can get out of sync with the device.
    /// This is a wrapper class that imitates a SnmpAuthoritiveEngineInformation, except returns an updated time value to ensure we remain in sync.
    /// </summary>
    public class EapSnmpEngineInfo
    {
        readonly SnmpAuthoritiveEngineInformation snmpEngineInfo;
        private long discoverTime;

        public EapSnmpEngineInfo(SnmpAuthoritiveEngineInformation engineInfo)
        {
            snmpEngineInfo = engineInfo;
            // Local wall-clock ticks are taken when this object is created, so engine time
            // advances from that point.
            discoverTime = DateTime.Now.Ticks;
        }

        public SnmpAuthoritiveEngineInformation EngineInfo
        {
            get
            {
                // Each read adds the whole seconds since the previous read; for example, 2.7 s
                // adds 2. The remaining 0.7 s is carried over because the reference time only
                // advances by the whole seconds added.
                int elapsedSeconds = (int)TimeSpan.FromTicks(DateTime.Now.Ticks - discoverTime).TotalSeconds;
                snmpEngineInfo.Time += elapsedSeconds;
                // Reading this property changes the shared engine information.
                discoverTime += elapsedSeconds * TimeSpan.TicksPerSecond;
                return snmpEngineInfo;
            }
        }
    }
}
