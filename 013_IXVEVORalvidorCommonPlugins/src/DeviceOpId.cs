/*
 * Wraps a long in its own id type for device operations. The value and comparison logic come from
 * RalvidorBigId, and the operators here call its shared helpers.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using System;

    /// <summary>
    /// Typed long identifier for device operations. Equality and hashing come from RalvidorBigId.
    /// </summary>
    public class DeviceOpId : RalvidorBigId
    {
        public DeviceOpId()
            : base()
        {
        }

        public DeviceOpId(long id)
            : base(id)
        {
        }

        /// <summary>
        /// Lets a plain long be assigned directly, so DeviceOpId x = 9 builds an id holding 9.
        /// </summary>
        public static implicit operator DeviceOpId(long value)
        {
            return new DeviceOpId(value);
        }

        /// <summary>
        /// A null id throws rather than giving 0.
        /// </summary>
        public static long FromDeviceOpId(DeviceOpId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            return id.Value;
        }

        /// <summary>
        /// Builds a DeviceOpId even though its name says ToDeviceId.
        /// </summary>
        public static DeviceOpId ToDeviceId(long value)
        {
            return new DeviceOpId(value);        
        }

        public override bool Equals(object obj)
        {
            // The as cast makes Equals return false for any other id type that holds the same
            // number.
            DeviceOpId other = obj as DeviceOpId;

            return this == other;
        }

        public static bool operator ==(DeviceOpId id1, DeviceOpId id2)
        {
            return RalvidorBigId.OperatorEqual(id1, id2);
        }

        public static bool operator !=(DeviceOpId id1, DeviceOpId id2)
        {
            return RalvidorBigId.OperatorNotEqual(id1, id2);
        }
        /// <summary>
        /// Hashes the stored long through the base class.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
