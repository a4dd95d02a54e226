using System;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Tests whether an object identifier lies under a given table prefix.
    /// </summary>
    public class TableObjectIdentifier
    {
        public TableObjectIdentifier(string objectIdentifier)
        {
            objectId = objectIdentifier;
        }

        /// <summary>
        /// True only when the identifier starts with the prefix, ignoring case; it is a plain
        /// string prefix, so a prefix ending in 1 also matches identifiers continuing with 10.
        /// </summary>
        public bool IsInTable(string objectIdentifier)
        {
            Guard.ArgumentNotNullOrWhiteSpace(objectIdentifier, "objectIdentifier");

            int startIndex = objectIdentifier.IndexOf(objectId, 0,
                StringComparison.OrdinalIgnoreCase);

            if (startIndex == -1)
            {
                return false;
            }

            return (startIndex == 0);
        }

        private readonly string objectId;
    }
}
