using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    /// <summary>
    /// Incoming diagnostic work item: the device to test and the named tests to run on it.
    /// </summary>
    public class DiagnosticRequest
    {
        public DeviceUnderTest Device { get; set; }

        public List<DeviceDiagnosticTestRequest> Tests { get; set; }
    }
}
