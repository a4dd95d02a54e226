/*
 * Holds the outcome of a device diagnostic run: connector, operation and customer identifiers, the
 * TestedDevice, an OperationResult string and a list of per-test results, with value equality and
 * a readable ToString. Equals(object) checks the exact runtime type and then calls the typed
 * Equals. That method compares each field, hands the device check to TestedDevice's == operator,
 * and hands the result lists to CompareTestResults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public class DiagnosticTestResponse
    {
        /// <summary>
        /// Each status constant's value is its own identifier, so Completed is the string
        /// "Completed".
        /// </summary>
        public const string Completed = nameof(Completed);
        public const string InProgress = nameof(InProgress);
        public const string Failed = nameof(Failed);
        public const string MissingCorrelationData = nameof(MissingCorrelationData);
        public const string MissingConnectorOperationId = nameof(MissingConnectorOperationId);
        public const string MissingDescriptor = nameof(MissingDescriptor);
        public const string MissingTestList = nameof(MissingTestList);
        public const string EmptyTestList = nameof(EmptyTestList);

        /// <summary>
        /// The collection is get-only and set once, so it is never null on a constructed object;
        /// callers add results to it instead of replacing it.
        /// </summary>
        public Collection<DeviceDiagnosticTestResult> TestResults { get; } = new Collection<DeviceDiagnosticTestResult>();

        public long ConnectorId { get; set; }
        public long ConnectorOperationId { get; set; }
        public long CustomerId { get; set; }
        public TestedDevice TestedDevice { get; set; }
        public string OperationResult { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requiring the exact same runtime type stops a derived instance from equalling a base
            // instance, which keeps equality symmetric.
            return obj.GetType() == GetType() && Equals(obj as DiagnosticTestResponse);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 steps wrap on overflow instead of throwing when
            // overflow checking is on.
            unchecked
            {
                var hashCode = TestResults != null ? TestResults.GetEnumerableHashCode() : 0;
                hashCode = (hashCode * 397) ^ ConnectorId.GetHashCode();
                hashCode = (hashCode * 397) ^ ConnectorOperationId.GetHashCode();
                hashCode = (hashCode * 397) ^ CustomerId.GetHashCode();
                hashCode = (hashCode * 397) ^ (TestedDevice != null ? TestedDevice.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (OperationResult != null ? OperationResult.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(DiagnosticTestResponse left, DiagnosticTestResponse right)
        {
            // Goes through static object.Equals, which returns true for two nulls, false when only
            // one side is null, and otherwise calls the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(DiagnosticTestResponse left, DiagnosticTestResponse right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // Each result is wrapped in brackets, so two results render as
            // TestResults:[[first],[second]] and an empty list as TestResults:[].
            var testResultStrings = TestResults.Select(testResult => string.Format("[{0}]", testResult)).ToList();

            return $"{nameof(ConnectorId)}={ConnectorId}, {nameof(ConnectorOperationId)}={ConnectorOperationId}, {nameof(CustomerId)}={CustomerId}, " +
                   $"{nameof(OperationResult)}={OperationResult}, {nameof(TestedDevice)}:[{TestedDevice}], " +
                   $"{nameof(TestResults)}:[" + string.Join(",", testResultStrings) + "]";
        }

        protected bool Equals(DiagnosticTestResponse other)
        {
            // other != null uses the overloaded operator, which resolves through object.Equals and
            // does not recurse here; TestedDevice == likewise accepts null on either side.
            return other != null &&
                   CompareTestResults(TestResults, other.TestResults) &&
                   ConnectorId == other.ConnectorId &&
                   ConnectorOperationId == other.ConnectorOperationId &&
                   CustomerId == other.CustomerId &&
                   TestedDevice == other.TestedDevice &&
                   string.Equals(OperationResult, other.OperationResult);
        }

        private static bool CompareTestResults(IEnumerable<DeviceDiagnosticTestResult> testResults, IEnumerable<DeviceDiagnosticTestResult> otherTestResults)
        {
            // The two collections count as equal when their lists give the same
            // GetEnumerableHashCode value; nothing else is compared.
            var localizedTestResults = testResults.ToList();
            var localizedOtherTestResults = otherTestResults.ToList();

            return localizedTestResults.GetEnumerableHashCode() == localizedOtherTestResults.GetEnumerableHashCode();
        }
    }
}
