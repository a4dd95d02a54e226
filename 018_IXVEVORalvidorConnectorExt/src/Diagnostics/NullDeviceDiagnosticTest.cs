using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public sealed class NullDeviceDiagnosticTest : DeviceDiagnosticTest
    {
        public const string NullTestDescriptionFormat = "No test with name {0} exists.";
        public const string Name = "UnknownTestName";

        public static NullDeviceDiagnosticTest Create()
        {
            return new NullDeviceDiagnosticTest();
        }

        public override string TestName
        {
            get
            {
                return Name;
            }
        }

        public override string TestDescription
        {
            get
            {
                // The description is a format string; ExecuteAsync fills {0} with the requested
                // name, e.g. "No test with name Foo exists.".
                return NullTestDescriptionFormat;
            }
        }

        public override Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request)
        {
            var results = new List<DeviceDiagnosticTestResult>();
            // A null request gives an empty result sequence rather than an error.
            if (request == null)
            {
                return Task.FromResult(results.AsEnumerable());
            }
           
            var result = new DeviceDiagnosticTestResult()
            {
                Description = string.Format(TestDescription, request.Name),
                Name = TestName
            };
            result.Retries = request.Retries;
            result.Timeout = request.Timeout;
            result.InputParameters = request.Parameters;
            results.Add(result);

            return Task.FromResult(results.AsEnumerable());
        }
    }
}
