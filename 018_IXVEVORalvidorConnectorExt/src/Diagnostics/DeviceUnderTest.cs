using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    /// <summary>
    /// Device a diagnostic request targets; Credentials may be null, which changes how SNMP
    /// credentials are chosen.
    /// </summary>
    public class DeviceUnderTest
    {
        public string DeviceAccess { get; set; }

        public DeviceAccessType AccessType { get; set; }

        public DeviceCredentials Credentials { get; set; }
    }
}
