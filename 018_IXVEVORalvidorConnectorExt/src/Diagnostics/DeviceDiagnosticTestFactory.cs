namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Creates instances of Device diagnostic tests.
    /// </summary>
    public class DeviceDiagnosticTestFactory : IDeviceDiagnosticTestFactory
    {
        /// <summary>
        /// Order matters: when several factories accept the same name, the first one in this
        /// sequence wins.
        /// </summary>
        private IEnumerable<IDiagnosticTestFactory> factories;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDiagnosticTestFactory"/> class.
        /// </summary>
        /// <param name="testFactories">The diagnostics test factories.</param>
        public DeviceDiagnosticTestFactory(IEnumerable<IDiagnosticTestFactory> testFactories)
        {
            this.factories = testFactories;
        }

        /// <summary>
        /// Creates a Device diagnostic test with the specified test name or Null if there is no such test.
        /// </summary>
        /// <param name="testName">The name of the test.</param>
        /// <returns>An instance of a Device diagnostic test or null if there is no such test.</returns>
        public DeviceDiagnosticTest Create(string testName)
        {
            var firstFactory = this.factories.FirstOrDefault(f => f.CanCreate(testName));
            if (firstFactory == null)
            {
                // An unknown name returns the null-object test rather than null, so callers need
                // no null check despite the summary.
                return NullDeviceDiagnosticTest.Create();
            }

            return firstFactory.Create();
        }
    }
}
