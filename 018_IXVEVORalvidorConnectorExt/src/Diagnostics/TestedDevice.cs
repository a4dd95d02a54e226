/*
 * Records which device was tested, how it was reached, and the names of the credential kinds that
 * were supplied, never the credential values. The constructor turns a DeviceCredentials object
 * into a list of property names through GetNonNullCredentials. That list is what ToString prints
 * and what equality compares. Equality and hashing ignore the order of the names, so two devices
 * that differ only in that order are equal and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public class TestedDevice
    {
        public string DeviceAccess { get; }
        public DeviceAccessType AccessType { get; }
        /// <summary>
        /// Filled only by the constructor; each name appears at most once, because each credential
        /// check adds one fixed name.
        /// </summary>
        public Collection<string> PassedCredentialTypes { get; } = new Collection<string>();

        public TestedDevice(string deviceAccess, DeviceAccessType accessType, DeviceCredentials credentials)
        {
            DeviceAccess = deviceAccess;
            AccessType = accessType;
            foreach (var name in GetNonNullCredentials(credentials)) PassedCredentialTypes.Add(name);
        }

        private static IEnumerable<string> GetNonNullCredentials(DeviceCredentials credentials)
        {
            var nonNullCredentials = new List<string>();

            // With no credentials object, the device is recorded with an empty name list instead
            // of failing.
            if (credentials == null)
            {
                return nonNullCredentials;
            }

            if (!string.IsNullOrEmpty(credentials.SnmpV1V2Read?.Password))
            {
                nonNullCredentials.Add(nameof(credentials.SnmpV1V2Read));
            }

            if (!string.IsNullOrEmpty(credentials.SnmpV1V2ReadWrite?.Password))
            {
                nonNullCredentials.Add(nameof(credentials.SnmpV1V2ReadWrite));
            }

            // SnmpV3 is listed only when user name, authentication password and privacy password
            // are all non-empty; for example, a missing privacy password leaves it out entirely.
            if (!string.IsNullOrEmpty(credentials.SnmpV3?.UserName) &&
                !string.IsNullOrEmpty(credentials.SnmpV3?.AuthenticationPassword) &&
                !string.IsNullOrEmpty(credentials.SnmpV3?.PrivacyPassword))
            {
                nonNullCredentials.Add(nameof(credentials.SnmpV3));
            }

            // Admin needs both a user name and a password; nameof yields only the property name,
            // such as "Admin".
            if (!string.IsNullOrEmpty(credentials.Admin?.UserName) &&
                !string.IsNullOrEmpty(credentials.Admin?.Password))
            {
                nonNullCredentials.Add(nameof(credentials.Admin));
            }

            return nonNullCredentials;
        }

        public override string ToString()
        {
            // Enum.GetName returns null for a value outside DeviceAccessType, so such a value
            // prints as empty after AccessType=.
            return $"{nameof(DeviceAccess)}={DeviceAccess}, {nameof(AccessType)}={Enum.GetName(typeof(DeviceAccessType), AccessType)}, " +
                   $"{nameof(PassedCredentialTypes)}=[" + string.Join(",", PassedCredentialTypes) + "]";
        }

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

            return obj.GetType() == GetType() && Equals(obj as TestedDevice);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = DeviceAccess?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (int) AccessType;
                // XOR of the name hashes ignores order, matching ComparePassedCredentialTypes; for
                // example, [Admin,SnmpV3] and [SnmpV3,Admin] give the same value, and an empty
                // list gives 0.
                hashCode = (hashCode * 397) ^ (PassedCredentialTypes?.Select(p => p.GetHashCode()).Aggregate(0, (credTypeHash, nextCredTypeHash) => credTypeHash ^ nextCredTypeHash) ?? 0);
                return hashCode;
            }
        }

        public static bool operator ==(TestedDevice left, TestedDevice right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TestedDevice left, TestedDevice right)
        {
            return !Equals(left, right);
        }

        protected bool Equals(TestedDevice other)
        {
            return other != null && 
                   string.Equals(DeviceAccess, other.DeviceAccess) &&
                   AccessType == other.AccessType &&
                   ComparePassedCredentialTypes(PassedCredentialTypes, other.PassedCredentialTypes);
        }

        private static bool ComparePassedCredentialTypes(IEnumerable<string> passedCredentials, IEnumerable<string> otherPassedCredentials)
        {
            var localizedPassedCredentials = passedCredentials.ToList();
            var localizedOtherPassedCredentials = otherPassedCredentials.ToList();

            // Requires equal counts and every name of one list to appear in the other; because
            // constructor lists hold no repeats, this amounts to the same set of names in any
            // order.
            return localizedPassedCredentials.Count == localizedOtherPassedCredentials.Count &&
                   localizedPassedCredentials.All(localizedOtherPassedCredentials.Contains);
        }
    }
}
