/*
 * Wraps a long in its own id type so cloud proxy operation ids are not mixed up with other long
 * ids. The value and the equality logic live in RalvidorBigId, and the operators here pass
 * comparisons to its OperatorEqual and OperatorNotEqual helpers.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using System;

    using IXVEVO.Ralvidor.Common.Utility;

    /// <summary>
    /// Typed long identifier. Equality and hashing come from RalvidorBigId, so two instances holding the
    /// same value compare equal and hash alike.
    /// </summary>
    public class CloudProxyOpId : RalvidorBigId
    {
        public CloudProxyOpId()
            : base()
        {
        }

        public CloudProxyOpId(long id)
            : base(id)
        {
        }

        /// <summary>
        /// Lets a plain long be assigned directly, so CloudProxyOpId x = 42 builds an id holding
        /// 42.
        /// </summary>
        public static implicit operator CloudProxyOpId(long value)
        {
            return new CloudProxyOpId(value);
        }

        /// <summary>
        /// A null id throws instead of turning into 0, so a missing id is never read as a real
        /// value.
        /// </summary>
        public static long FromConnectorOpId(CloudProxyOpId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            return id.Value;
        }

        public static CloudProxyOpId ToCloudProxyOpId(long value) 
        {
            return new CloudProxyOpId(value);        
        }

        public override bool Equals(object obj)
        {
            // The as cast gives null for any other type, including another RalvidorBigId subclass
            // with the same number, so Equals returns false for it.
            CloudProxyOpId other = obj as CloudProxyOpId;

            return this == other;
        }

        public static bool operator ==(CloudProxyOpId id1, CloudProxyOpId id2)
        {
            return RalvidorBigId.OperatorEqual(id1, id2);
        }

        public static bool operator !=(CloudProxyOpId id1, CloudProxyOpId id2)
        {
            return RalvidorBigId.OperatorNotEqual(id1, id2);
        }
        /// <summary>
        /// Hashes only the stored long, matching the value comparison used by the == operator.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
