/*
 * Matches the diagnostic test name "DevicePollingWork" and builds its test from the polling state
 * repository given at construction.
 */
using IXVEVO.Ralvidor.Connector.Ext.Poller;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Polling
{
    /// <summary>
    ///     This is the device factory for the device polling diagnostic test.
    /// </summary>
    public class DevicePollingWorkDiagnosticTestFactory : IDiagnosticTestFactory
    {
        IDevicePollingStateRepository repository;

        public DevicePollingWorkDiagnosticTestFactory(IDevicePollingStateRepository devicePollingStateRepository)
        {
            repository = devicePollingStateRepository;
        }

        public bool CanCreate(string name)
        {
            // Ordinal, case-sensitive match, so "devicepollingwork" or a null name returns false.
            return string.Equals(name, "DevicePollingWork");
        }

        public DeviceDiagnosticTest Create()
        {
            // Each call builds a new test, and all of them share the one repository.
            return DevicePollingWorkDiagnosticTest.Create(repository);
        }
    }
}
