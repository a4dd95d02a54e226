using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Connector.Ext.Poller;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Polling
{
    /// <summary>
    /// Reports, per configured polling work item, its retry count, interval and last and next poll
    /// times for the device in Access.
    /// </summary>
    public class DevicePollingWorkDiagnosticTest : DeviceDiagnosticTest
    {
        public const string Name = "DevicePollingWork";
        public const string Description = "Retrieves the device polling state for each kind of automatic collection configured for the device.";

        public const string DeviceIdRequiredCaseName = "DeviceIdRequired";
        public const string RequiredAccessTypeFailureCaseError = "RequiredAccessTypeFailure";
        public const string RequiredAccessTypeFailureCaseDetails = "A device id is required to run the polling states diagnostic test.";

        public const string NoPollingWorkCaseName = "NoPollingWork";
        public const string NoPollingWorkCaseDetails = "There is no polling work configured for the device.";

        IDevicePollingStateRepository devicePollingStateRepository;

        private DevicePollingWorkDiagnosticTest(IDevicePollingStateRepository devicePollingStateRepository)
        {
            this.devicePollingStateRepository = devicePollingStateRepository;
        }

        public static DevicePollingWorkDiagnosticTest Create(IDevicePollingStateRepository devicePollingStateRepository)
        {
            return new DevicePollingWorkDiagnosticTest(devicePollingStateRepository);
        }

        public override string TestName
        {
            get { return Name; }
        }

        public override string TestDescription
        {
            get { return Description; }
        }

        public override async Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request)
        {
            var pollingStatesTestResult = new DeviceDiagnosticTestResult() { Name = TestName, Description = TestDescription };
            IEnumerable<DevicePollingState> devicePollingStates;
            // The repository is keyed by a numeric device id, so without one the test is reported
            // as not tested rather than failed.
            if (string.IsNullOrEmpty(Access.DeviceId))
            {
                var caseResult = new CaseResult()
                {
                    Name = DeviceIdRequiredCaseName,
                    Error = RequiredAccessTypeFailureCaseError,
                    Details = RequiredAccessTypeFailureCaseDetails,
                    Result = NotTestedResult
                };
                pollingStatesTestResult.Results.Add(caseResult.Name, caseResult);

                return new List<DeviceDiagnosticTestResult>() { pollingStatesTestResult };
            }

            // long.Parse throws on a non-numeric DeviceId; only null or empty is screened above.
            devicePollingStates = await devicePollingStateRepository.GetAllForDeviceIdAsync(long.Parse(Access.DeviceId));
            // A device with no polling work is a valid configuration, so this case passes rather
            // than fails.
            if (devicePollingStates == null || !devicePollingStates.Any())
            {
                var caseResult = new CaseResult()
                {
                    Name = NoPollingWorkCaseName,
                    Details = NoPollingWorkCaseDetails,
                    Result = PassedResult
                };
                pollingStatesTestResult.Results.Add(caseResult.Name, caseResult);
            }
            else
            {
                // Results is keyed by case name, so two work items resolving to the same name
                // would make Add throw.
                foreach (var devicePollingState in devicePollingStates)
                {
                    var caseResult = new CaseResult()
                    {
                        Name = GetCaseName(request, devicePollingState.DevicePollingWorkId),
                        Value = $"[RetryCount={devicePollingState.RetryCount}, " + 
                            $"IntervalInSeconds={devicePollingState.IntervalInSeconds}, " +
                            $"IntervalStart={devicePollingState.PollingIntervalStartTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture)}, " +
                            $"LastSuccess={SafeGetUtcTime(devicePollingState.LastSuccessfulPollingTime)}, " +
                            $"Next={SafeGetUtcTime(devicePollingState.NextPollingTime)}, " +
                            $"InProgress={$"{devicePollingState.PollingIsInProgress}]"}",
                        Result = PassedResult
                    };

                    pollingStatesTestResult.Results.Add(caseResult.Name, caseResult);
                }
            }

            return new List<DeviceDiagnosticTestResult>() { pollingStatesTestResult };
        }

        /// <summary>
        /// Lets the caller label a work item by passing a parameter whose key is the work id as
        /// text, e.g. key "42" with value "Toner"; otherwise the id itself is the name.
        /// </summary>
        private static string GetCaseName(DeviceDiagnosticTestRequest request, long workId)
        {
            string returnValue = workId.ToString(CultureInfo.InvariantCulture);
            if (request.Parameters.TryGetValue(returnValue, out string caseName))
            {
                return caseName;
            }
            return returnValue;
        }

        private static string SafeGetUtcTime(DateTime? time)
        {
            // A missing time is shown as an empty field instead of a default date.
            if (!time.HasValue) { return ""; }
            return time.Value.ToUniversalTime().ToString(CultureInfo.InvariantCulture);
        }
    }
}
