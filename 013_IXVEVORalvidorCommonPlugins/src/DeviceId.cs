/*
 * Wraps an int in a serializable device id type. Its operators call the OperatorEqual and
 * OperatorNotEqual helpers of RalvidorId, so ids holding the same int compare equal.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using System;

    using IXVEVO.Ralvidor.Common.Utility;

    /// <summary>
    /// Typed int identifier, marked serializable. Equality and hashing come from RalvidorId.
    /// </summary>
    [Serializable]
    public class DeviceId :RalvidorId
    {
        public DeviceId()
            : base()
        {
        }

        public DeviceId(int id)
            : base(id)
        {
        }

        /// <summary>
        /// Lets a plain int be assigned directly, so DeviceId d = 5 builds an id holding 5.
        /// </summary>
        public static implicit operator DeviceId(int value)
        {
            return new DeviceId(value);
        }

        /// <summary>
        /// A null id throws ArgumentNullException instead of giving a default int.
        /// </summary>
        public static int FromDeviceId(DeviceId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            return id.Value;
        }

        public static DeviceId ToDeviceId(int value)
        {
            return new DeviceId(value);
        }

        public override bool Equals(object obj)
        {
            // Objects of other types cast to null, so Equals returns false for them.
            DeviceId other = obj as DeviceId;

            return this == other;
        }

        public static bool operator ==(DeviceId id1, DeviceId id2)
        {
            return RalvidorId.OperatorEqual(id1, id2);
        }

        public static bool operator !=(DeviceId id1, DeviceId id2)
        {
            return RalvidorId.OperatorNotEqual(id1, id2);
        }

        /// <summary>
        /// Uses the base hash, so equal ids hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
