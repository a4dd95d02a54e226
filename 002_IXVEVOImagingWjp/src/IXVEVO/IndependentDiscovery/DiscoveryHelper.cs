using System.Collections.Generic;

namespace IXVEVO.IndependentDiscovery
{
    using SdkOidType = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.OidType;
    using System;

    /// <summary>
    /// Maps the wrapper's OID type enum onto the SDK's OidType so an OID collection can be handed
    /// to SDK discovery calls.
    /// </summary>
    internal static class DiscoveryHelper
    {
        /// <summary>
        /// Converts the oid collection which contains what vendor
        /// </summary>
        /// <param name="oidCollection">A dictionary of OIDs and their specified discovery type</param>
        /// <returns>A dictionary of OIDs taken from the SDK and their specified discovery type</returns>
        internal static Dictionary<string, SdkOidType> ConvertOidCollection(IDictionary<string, OidType> oidCollection)
        {
            // Null and empty input both return null, not an empty dictionary, so callers must
            // check the result for null.
            if (oidCollection == null || oidCollection.Count == 0)
            {
                return null;
            }

            Dictionary<string, SdkOidType> oidCollectionSdk = new Dictionary<string, SdkOidType>();

            // Keys are copied unchanged, and dictionary keys are already unique, so Add never
            // meets a duplicate here.
            foreach (var oid in oidCollection)
            {
                // Convert wrapper enum to SDK enum
                switch (oid.Value)
                {
                    case OidType.IXVEVO:
                        oidCollectionSdk.Add(oid.Key, SdkOidType.HP);
                        break;
                    case OidType.MultiVendor:
                        oidCollectionSdk.Add(oid.Key, SdkOidType.MultiVendor);
                        break;
                    case OidType.MultiVendorHex:
                        oidCollectionSdk.Add(oid.Key, SdkOidType.MuitiVendorHex);
                        break;
                    case OidType.Common:
                        oidCollectionSdk.Add(oid.Key, SdkOidType.Common);
                        break;
                    // A wrapper value with no matching case is mapped to IXVEVO rather than
                    // rejected.
                    default:
                        // If we are running v4.6.2 and get a new OID type, we will default it still to HP
                        oidCollectionSdk.Add(oid.Key, SdkOidType.HP);
                        break;
                }
            }
            return oidCollectionSdk;
        }
    }
}
