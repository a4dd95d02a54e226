namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Common.Api.Proxy;
    using Connector.Base;
    using Credentials;
    using DeviceComm;
    using Discovery;

    /// <summary>
    /// A base class for diagnostic tests that may be run on Devices.
    /// </summary>
    public abstract class DeviceDiagnosticTest
    {
        /// <summary>
        /// Format suffix that appends a qualifier in parentheses to a test name, e.g.
        /// string.Format(NameExtensionFormat, "IPv4") gives " (IPv4)".
        /// </summary>
        public const string NameExtensionFormat = " ({0})";
        public const string FailedResult = "Failed";
        public const string NotTestedResult = "NotTested";
        public const string None = "None";
        public const string PassedResult = "Passed";
        public const string TimedOut = "TimedOut";
        public const string UnhandledError = "UnhandledError";

        /// <summary>
        /// Gets the test name.
        /// </summary>
        public abstract string TestName { get; }

        /// <summary>
        /// Gets the test description.
        /// </summary>
        public abstract string TestDescription { get; }

        /// <summary>
        /// Gets the credentials.
        /// </summary>
        public DeviceCredentials Credentials { get; set; }

        /// <summary>
        /// Gets the access channel for the device being tested.
        /// </summary>
        public TestDeviceAccess Access { get; set; }

        /// <summary>
        /// Gets the collection of credential types used in this test.
        /// </summary>
        protected ReadOnlyCollection<DSCredentialsType> TestedCredTypes { get; } =
            new ReadOnlyCollection<DSCredentialsType>(new List<DSCredentialsType> { DSCredentialsType.Local, DSCredentialsType.Global, DSCredentialsType.Cloud, DSCredentialsType.GlobalCloud });
        
        /// <summary>
        /// Executes the Request asynchronously, the Request identifies the device on which to perform the test.
        /// </summary>
        /// <param name="request">Identifies the Device on which to perform the test.</param>
        /// <returns>A task that promises all the events which occur in the test.</returns>
        public abstract Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request);
    }
}
