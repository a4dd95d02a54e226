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
                // Whole seconds are truncated, so up to a second is lost on each read, for example
                // 1.9 seconds adds 1.
                this.snmpEngineInfo.Time += (int)(TimeSpan.FromTicks(DateTime.Now.Ticks - this.discoverTime)).TotalSeconds; //Update time to engineInfo to accurately keep report time
                // Resetting the reference point keeps each elapsed interval from being counted
                // twice.
                this.discoverTime = DateTime.Now.Ticks;
                return this.snmpEngineInfo;
            }
        }
    }
}
