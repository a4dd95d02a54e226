/*
 * Holds a device's model and serial number, with null inputs stored as empty strings. Equality and
 * hashing ignore spaces and letter case in the model and letter case in the serial number. The
 * hash lowercases the serial so that serials differing only in case hash alike.
 */
using System;

namespace MelteRo
{
    public class Identity
    {
        private readonly string deviceModel;
        private readonly string serialNumber;

        /// <summary>
        /// Private, so Create is the only way to build an instance; null arguments become
        /// string.Empty, so the later Replace and ToLowerInvariant calls never see null.
        /// </summary>
        private Identity(string model, string serial)
        {
            deviceModel = model ?? string.Empty;
            serialNumber = serial ?? string.Empty;
        }

        public static Identity Create(string deviceModel, string serialNumber)
        {
            return new Identity(deviceModel, serialNumber);
        }

        public string DeviceModel
        {
            get { return deviceModel; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
        }

        internal string NormalizedDeviceModel
        {
            get
            {
                // Removes only space characters, not tabs, then uppercases with invariant rules:
                // "Laser Jet 4" and "laserjet 4" both become "LASERJET4".
                return DeviceModel.Replace(" ", string.Empty).ToUpperInvariant();
            }
        }

        /// <summary>
        /// Uses ReferenceEquals for the null checks so this operator does not call itself. The
        /// model is compared in its normalized form, and the serial number without regard to case.
        /// </summary>
        public static bool operator ==(Identity identity, Identity otherIdentity)
        {
            if (ReferenceEquals(identity, otherIdentity))
            { //Both are null or references are equal
                return true;
            }
            if (ReferenceEquals(identity, null) || ReferenceEquals(otherIdentity, null))
            { //One or the other is null so can't be equal
                return false;
            }
            return identity.NormalizedDeviceModel == otherIdentity.NormalizedDeviceModel &&
                String.Equals(identity.serialNumber, otherIdentity.serialNumber, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool operator !=(Identity identity, Identity otherIdentity)
        {
            return !(identity == otherIdentity);
        }

        public override bool Equals(object obj)
        {
            var otherIdentity = obj as Identity;
            return otherIdentity != null && (NormalizedDeviceModel == otherIdentity.NormalizedDeviceModel) &&
                string.Equals(serialNumber, otherIdentity.serialNumber, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            var hash = 4649;
            unchecked
            {
                hash = (hash * 4391) + NormalizedDeviceModel.GetHashCode();
                // Lowercasing here matches the case-insensitive serial comparison in Equals, so
                // "ab12" and "AB12" give the same hash.
                hash = (hash * 4391) + serialNumber.ToLowerInvariant().GetHashCode();
            }
            return hash;
        }

        public override string ToString()
        {
            return $"{nameof(Identity)}: {nameof(DeviceModel)}={DeviceModel}, {nameof(SerialNumber)}={serialNumber}";
        }
    }
}
