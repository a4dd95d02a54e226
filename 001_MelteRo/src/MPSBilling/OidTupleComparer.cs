using System;
using System.Collections.Generic;
using EapNetworkLib;

namespace MPSBilling
{
    /// <summary>
    /// This class is used as the key comparer for our dictionary collection.
    /// </summary>
    class OidTupleComparer : IEqualityComparer<Tuple<SnmpGetOperationType, string>>
    {
        /// <summary>
        /// This function will compare two dictionary keys for equality.
        /// </summary>
        /// <param name="t1">First key.</param>
        /// <param name="t2">Second key.</param>
        /// <returns>True for equal, False for not equal.</returns>
        public bool Equals(Tuple<SnmpGetOperationType, string> t1, Tuple<SnmpGetOperationType, string> t2)
        {
            // Compares the read type and the identifier text separately. A null key or a null
            // identifier throws here instead of returning false.
            return t1.Item1.Equals(t2.Item1) && t1.Item2.Equals(t2.Item2);
        }

        /// <summary>
        /// This function gets called so that we can check a key's hash code.
        /// </summary>
        /// <param name="obj">The key to get a hash code for.</param>
        /// <returns>The integer hash value of the key.</returns>
        public int GetHashCode(Tuple<SnmpGetOperationType, string> obj)
        {
            // Uses the tuple's own hash, which combines both items. It stays consistent with
            // Equals because both compare the items by value.
            return obj.GetHashCode();
        }
    }
}
