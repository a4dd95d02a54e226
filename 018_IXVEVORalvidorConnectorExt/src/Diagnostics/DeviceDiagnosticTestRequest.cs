/*
 * Describes a diagnostic test to request: a name, retry and timeout counts, and string parameters.
 * Requests compare by value, and Equals and GetHashCode both cover all four members. The parameter
 * dictionary is compared by StringToStringDictionaryEquals and hashed by GetDictionaryHashCode.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public class DeviceDiagnosticTestRequest
    {
        public string Name { get; set; }

        public int Retries { get; set; }

        public int Timeout { get; set; }

        /// <summary>
        /// This is get-only and created with the instance, so callers fill it in place and it is
        /// never null when Equals dereferences it.
        /// </summary>
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj.GetType() == this.GetType() && Equals(obj as DeviceDiagnosticTestRequest);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Name is part of the hash, matching Equals, which also compares Name; requests
                // differing only by name compare unequal.
                var hashCode = Name != null ? Name.GetHashCode() : 0;
                // Worked example: with Name null, Retries 3 and Timeout 5, the hash goes 0, then
                // 0*397^3 = 3, then 3*397^5 = 1191^5 = 1186, and only then are the parameters
                // mixed in.
                hashCode = (hashCode * 397) ^ Retries;
                hashCode = (hashCode * 397) ^ Timeout;
                hashCode = (hashCode * 397) ^ (Parameters != null ? Parameters.GetDictionaryHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(DeviceDiagnosticTestRequest left, DeviceDiagnosticTestRequest right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(DeviceDiagnosticTestRequest left, DeviceDiagnosticTestRequest right)
        {
            return !Object.Equals(left, right);
        }

        protected bool Equals(DeviceDiagnosticTestRequest other)
        {
            return other != null &&
                   string.Equals(Name, other.Name) &&
                   Retries == other.Retries &&
                   Timeout == other.Timeout &&
                   Parameters.StringToStringDictionaryEquals(other.Parameters);
        }
    }
}
