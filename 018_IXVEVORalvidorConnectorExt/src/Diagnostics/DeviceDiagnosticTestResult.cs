/*
 * Records what a diagnostic test run produced: the test's name, description, retry and timeout
 * settings, the input parameters used, and a map of CaseResult entries keyed by case. Equality is
 * by value across all six. Inputs go through StringToStringDictionaryEquals, and each result is
 * matched by key through CaseResult's own Equals. ToString flattens the inputs and every case's
 * own ToString into one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public class DeviceDiagnosticTestResult
    {
        private Dictionary<string, string> inputParameters = new Dictionary<string, string>();

        public string Name { get; set; }

        public string Description { get; set; }

        public int Retries { get; set; }

        public int Timeout { get; set; }

        public Dictionary<string, CaseResult> Results { get; } = new Dictionary<string, CaseResult>();

        public Dictionary<string, string> InputParameters
        {
            get { return inputParameters; }
            // Assigning null swaps in an empty dictionary, so Equals and ToString can use
            // InputParameters without a null check.
            set { inputParameters = value ?? new Dictionary<string, string>(); }
        }

        public override string ToString()
        {
            var inputs = InputParameters.Select(parameter => $"{parameter.Key}={parameter.Value}").ToList();
            // Each case is printed in brackets through CaseResult.ToString; the dictionary keys
            // are left out.
            var results = Results.Select(result => $"[{result.Value}]").ToList();

            return $"{nameof(Name)}={Name}, {nameof(Description)}={Description}, {nameof(Retries)}={Retries}, {nameof(Timeout)}={Timeout}, "
                   + "InputParameters=[" + string.Join(",", inputs) + "], Results:[" + string.Join(",", results) + "]";
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj.GetType() == this.GetType() && Equals(obj as DeviceDiagnosticTestResult);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Name?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (Description?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ Retries;
                hashCode = (hashCode * 397) ^ Timeout;
                // An empty dictionary contributes 0 and skips the helper, as the Results line
                // below also does.
                hashCode = (hashCode * 397) ^ (InputParameters != null && InputParameters.Count > 0 ? InputParameters.GetDictionaryHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Results != null && Results.Count > 0 ? Results.GetDictionaryHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(DeviceDiagnosticTestResult left, DeviceDiagnosticTestResult right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(DeviceDiagnosticTestResult left, DeviceDiagnosticTestResult right)
        {
            return !Object.Equals(left, right);
        }

        protected bool Equals(DeviceDiagnosticTestResult other)
        {
            return other != null &&
                   string.Equals(Name, other.Name) &&
                   string.Equals(Description, other.Description) &&
                   Retries == other.Retries &&
                   Timeout == other.Timeout &&
                   InputParameters.StringToStringDictionaryEquals(other.InputParameters) &&
                   CompareResults(Results, other.Results);
        }

        private static bool CompareResults(Dictionary<string, CaseResult> results, IReadOnlyDictionary<string, CaseResult> other)
        {
            // Counts are compared first, so a one-sided check is enough: equal counts, plus every
            // key of results found in other with an equal CaseResult, mean both maps hold the same
            // pairs in any order. Object.Equals also lets null entries match.
            return results.Count == other.Count &&
                   results.All(kvp => other.TryGetValue(kvp.Key, out var otherValue) && Object.Equals(otherValue, kvp.Value));
        }
    }
}
