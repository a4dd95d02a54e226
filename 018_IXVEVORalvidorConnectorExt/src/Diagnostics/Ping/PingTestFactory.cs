using IXVEVO.Ralvidor.Connector.Ext.Diagnostics;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Ping
{
    /// <summary>
    /// Registers the Ping test under its Name for lookup by test name.
    /// </summary>
    public class PingTestFactory : IDiagnosticTestFactory
    {
        private IPing ping;

        public PingTestFactory(IPing ping)
        {
            this.ping = ping;
        }

        public bool CanCreate(string name)
        {
            // Ordinal comparison, so the name must match PingTest.Name exactly, including case.
            return string.CompareOrdinal(name, PingTest.Name) == 0;
        }

        public DeviceDiagnosticTest Create()
        {
            return PingTest.Create(ping);
        }

    }
}
