/*
 * Holds the outcome of one diagnostic case and compares it by value: Equals, the hash and both
 * operators cover all six properties. The operators go through Object.Equals, so two null operands
 * are equal and a single null is unequal before the virtual Equals runs.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public class CaseResult
    {
        public string Name { get; set; }

        public string Result { get; set; }

        public string Value { get; set; }

        public long Elapsed { get; set; }

        public override string ToString()
        {
            // For example, this prints "Name=ping, Result=ok, Value=, Error=None, Details=None,
            // Elapsed=12ms"; a null property prints as empty text.
            return string.Format("{0}={1}, {2}={3}, {4}={5}, {6}={7}, {8}={9}, {10}={11}ms",
                nameof(Name), Name,
                nameof(Result), Result,
                nameof(Value), Value,
                nameof(Error), Error,
                nameof(Details), Details,
                nameof(Elapsed), Elapsed);
        }

        /// <summary>
        /// Defaults to "None" rather than null, so an unset instance never equals one whose Error
        /// was set to null.
        /// </summary>
        public string Error { get; set; } = "None";

        public string Details { get; set; } = "None";

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact runtime type must match, so a derived-type instance never equals a base
            // instance, even with identical properties.
            return obj.GetType() == this.GetType() && Equals(obj as CaseResult);
        }

        public override int GetHashCode()
        {
            // The multiply-by-397 chain may overflow; unchecked makes it wrap instead of throwing
            // in a checked build.
            unchecked
            {
                var hashCode = Name != null ? Name.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Result != null ? Result.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Value != null ? Value.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Error != null ? Error.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Details != null ? Details.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Elapsed.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(CaseResult left, CaseResult right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(CaseResult left, CaseResult right)
        {
            return !Object.Equals(left, right);
        }

        protected bool Equals(CaseResult other)
        {
            return other != null &&
                string.Equals(Name, other.Name) &&
                string.Equals(Result, other.Result) &&
                string.Equals(Value, other.Value) &&
                string.Equals(Error, other.Error) &&
                string.Equals(Details, other.Details) &&
                Elapsed == other.Elapsed;
        }
    }
}
