/*
 * Wraps a long in its own id type for customer operations. The value and the comparison logic come
 * from RalvidorBigId, and the operators here call its OperatorEqual and OperatorNotEqual helpers.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using System;

    /// <summary>
    /// Typed long identifier for customer operations. Equality and hashing come from RalvidorBigId, so
    /// equal values give equal ids.
    /// </summary>
    public class CustomerOpId : RalvidorBigId
    {
        public CustomerOpId()
            : base()
        {
        }

        public CustomerOpId(long id)
            : base(id)
        {
        }

        /// <summary>
        /// Lets a plain long be assigned directly, so CustomerOpId x = 7 builds an id holding 7.
        /// </summary>
        public static implicit operator CustomerOpId(long value)
        {
            return new CustomerOpId(value);
        }

        /// <summary>
        /// A null id throws instead of turning into 0.
        /// </summary>
        public static long FromCustomerOpId(CustomerOpId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            return id.Value;
        }

        public static CustomerOpId ToCustomerOpId(long value)
        {
            return new CustomerOpId(value);
        }

        public override bool Equals(object obj)
        {
            // The as cast gives null for other types, so a CustomerOpId never equals another id
            // type, even one holding the same number.
            CustomerOpId other = obj as CustomerOpId;

            return this == other;
        }

        public static bool operator ==(CustomerOpId id1, CustomerOpId id2)
        {
            return RalvidorBigId.OperatorEqual(id1, id2);
        }

        public static bool operator !=(CustomerOpId id1, CustomerOpId id2)
        {
            return RalvidorBigId.OperatorNotEqual(id1, id2);
        }

        /// <summary>
        /// Uses the base hash of the stored long, matching value equality.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
