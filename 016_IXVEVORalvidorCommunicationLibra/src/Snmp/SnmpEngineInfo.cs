using NetToolWorks.Snmp;
using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Holds discovered engine details with the moment they were last read, so the engine time can
    /// be kept current.
    /// </summary>
    internal class SnmpEngineInfo
    {
        private readonly SnmpAuthoritiveEngineInformation snmpEngineInfo;
        private long discoverTime;

        public SnmpEngineInfo(SnmpAuthoritiveEngineInformation engineInfo)
        {
            this.snmpEngineInfo = engineInfo;
            this.discoverTime = DateTime.Now.Ticks;
        }

        public SnmpAuthoritiveEngineInformation EngineInfo
        {
            get
            {
                // Only whole seconds are added, for example 1.9 seconds adds 1; the remainder is
                // carried over to the next read.
                long now = DateTime.Now.Ticks;
                int elapsedSeconds = (int)(TimeSpan.FromTicks(now - this.discoverTime)).TotalSeconds;
                this.snmpEngineInfo.Time += elapsedSeconds; //Update time to engineInfo to accurately keep report time
                // Advancing the reference point by the seconds counted keeps each elapsed interval
                // from being counted twice.
                this.discoverTime += elapsedSeconds * TimeSpan.TicksPerSecond;
                return this.snmpEngineInfo;
            }
        }
    }
}
