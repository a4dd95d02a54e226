using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public class DiagnosticTestWorkExecutor : IDiagnosticTestWorkExecutor
    {
        public const string UnknownDeviceTestDescription = "Specified device was not known";
        public const string InvalidDeviceTestDescription = "Specified device access did not match expected format";
        private readonly IDeviceDiagnosticTestFactory testFactory;

        private readonly IDeviceAccessSelector addressSelector;

        public DiagnosticTestWorkExecutor(IDeviceDiagnosticTestFactory deviceCommunicationTestFactory, IDeviceAccessSelector deviceAddressSelector)
        {
            this.testFactory = deviceCommunicationTestFactory;
            this.addressSelector = deviceAddressSelector;
        }

        /// <summary>
        /// Builds the response for one request; correlationData must hold ConnectorId,
        /// ConnectorOperationId and CustomerId as longs, or long.Parse throws after the tests have
        /// run.
        /// </summary>
        public async Task<DiagnosticTestResponse> DiagnosticTestAsync(IDictionary<string, string> correlationData, DiagnosticRequest request)
        {
            DiagnosticTestResponse diagnosticTestResponse = new DiagnosticTestResponse();
            // accessInfo may be null; the two checks below tolerate that, and the null check
            // further down then skips the tests.
            var accessInfo = this.addressSelector.ResolveAccess(request.Device);

            // If there is an invalid device access, unknown device, bypass the tests and return failure responses
            var isTestRequired = request.Tests.Any(test => test.Name != "HttpExternal"); // HttpExternal can still run with bad or missing device access

            // Only one placeholder result is returned for a bad address, and no requested test
            // runs, not even HttpExternal ones mixed into the same request.
            if (isTestRequired && accessInfo?.MainAccess == "InvalidDeviceAccess")
            {
                var invalidResult = new DeviceDiagnosticTestResult()
                {
                    Name = accessInfo.MainAccess,
                    Description = InvalidDeviceTestDescription
                };

                diagnosticTestResponse.TestResults.Add(invalidResult);          
            }
            else if (isTestRequired && accessInfo?.MainAccess == "UnknownDevice")
            {
                var unknownResult = new DeviceDiagnosticTestResult()
                {
                    Name = accessInfo.MainAccess,
                    Description = UnknownDeviceTestDescription
                };

                diagnosticTestResponse.TestResults.Add(unknownResult);
            }
            else if (accessInfo != null)
            {
                foreach (var testRequest in request.Tests)
                {
                    // An unknown name is expected to come back as a test that reports itself
                    // rather than throwing, so the loop keeps going.
                    var deviceTest = this.testFactory.Create(testRequest.Name);
                    deviceTest.Access = accessInfo;
                    // Null credentials let a test fall back to stored or default credentials.
                    deviceTest.Credentials = request.Device?.Credentials;

                    // Tests run one after another in request order, and their results are appended
                    // in that order.
                    foreach (var testResult in await deviceTest.ExecuteAsync(testRequest))
                    {
                        diagnosticTestResponse.TestResults.Add(testResult);
                    }
                }
            }

            diagnosticTestResponse.ConnectorId = long.Parse(correlationData["ConnectorId"]);
            diagnosticTestResponse.ConnectorOperationId = long.Parse(correlationData["ConnectorOperationId"]);
            diagnosticTestResponse.CustomerId = long.Parse(correlationData["CustomerId"]);
            // Completed is set even when every test failed or was skipped; per-test outcomes live
            // in TestResults.
            diagnosticTestResponse.OperationResult = WorkResult.Completed.ToString();

            // TestedDevice is left unset when the request names no device.
            if (request.Device != null)
            {
                diagnosticTestResponse.TestedDevice = new TestedDevice(
                    request.Device.DeviceAccess, 
                    request.Device.AccessType, 
                    request.Device.Credentials);
            }

            return diagnosticTestResponse;
        }
    }
}
