namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    /// <summary>
    /// Creates a test by name, unlike IDiagnosticTestFactory, whose Create takes no name.
    /// </summary>
    public interface IDeviceDiagnosticTestFactory
    {
        /// <summary>
        /// Creates a new test from the corresponding IDeviceDiagnosticTest factory.
        /// </summary>
        /// <param name="testName"></param>
        /// <returns></returns>
        DeviceDiagnosticTest Create(string testName);
    }
}
