using System;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using log4net;
using System.Net;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    public class ResolverHelper
    {
        public static string ExtractModelString(string sourceString)
        {
            string returnValue = "";
            int startIndex = 0, endIndex = -1;
            if (ValidStringValue(sourceString))
            {
                // Matching is ordinal and case-sensitive, so "model:" in lower case is not found.
                int iStartIndex = sourceString.IndexOf("MODEL:", StringComparison.Ordinal);
                int iStartIndex2 = sourceString.IndexOf("MDL:", StringComparison.Ordinal);
                if (iStartIndex != -1 || iStartIndex2 != -1)
                {
                    // If both "MODEL:" and "MDL:" appear, "MODEL:" wins regardless of position.
                    if (iStartIndex != -1)
                    {
                        endIndex = sourceString.IndexOf(';', iStartIndex);
                        if (endIndex == -1) // to end of the string //
                            endIndex = sourceString.Length;
                        // Example: "MFG:X;MODEL: LJ 4;" finds "MODEL:" at 6, starts at 12 and ends
                        // at the ';' at 17, giving "LJ 4".
                        startIndex = (iStartIndex += 6); // extract the actual substring. "Model" is 5 chars plus the ':' //
                        returnValue = sourceString.Substring(startIndex, endIndex - startIndex).Trim();	// make sure the returned string has no whitespace at either end
                    }
                    else
                    {
                        endIndex = sourceString.IndexOf(';', iStartIndex2);
                        if (endIndex == -1) // to end of the string //
                            endIndex = sourceString.Length;
                        startIndex = (iStartIndex2 += 4); // extract the actual substring. "MDL" is 3 chars plus the ':' //
                        returnValue = sourceString.Substring(startIndex, endIndex - startIndex).Trim();	// make sure the returned string has no whitespace at either end
                    }
                }
            }
            return returnValue;
        }

        // string parsers
        public static string ExtractMfgString(string sourceString)
        {
            int startIndex = 0, endIndex = -1, index;
            string returnValue = "";
            if (!ValidStringValue(sourceString))
                return returnValue;
            // This search uses the current culture, unlike the ordinal model search; the long key
            // is tried before "MFG:".
            index = sourceString.IndexOf("MANUFACTURER:");
            if (index != -1)
            {
                endIndex = sourceString.IndexOf(';', index);
                if (endIndex == -1) // to end of the string //
                    endIndex = sourceString.Length;
                startIndex = index + 13;  // extract the actual substring. "Manufacturer" is 12 chars plus the ':' //
                returnValue = sourceString.Substring(startIndex, endIndex - startIndex).Trim();	// make sure the returned string has no whitespace at either end
            }
            else
            {
                index = sourceString.IndexOf("MFG:");
                if (index != -1)
                {
                    endIndex = sourceString.IndexOf(';', index);
                    if (endIndex == -1) // to end of the string //
                        endIndex = sourceString.Length;
                    startIndex = index + 4;  // extract the actual substring. "MFG" is 3 chars plus the ':' //
                    returnValue = sourceString.Substring(startIndex, endIndex - startIndex).Trim();	// make sure the returned string has no whitespace at either end
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The literal text "NULL" is treated the same as a missing value.
        /// </summary>
        public static bool ValidStringValue(string str)
        {
            bool retval = false;
            if (str != "NULL" && str != null && str != string.Empty)
            {
                retval = true;
            }
            return retval;
        }

        /// <summary>
        /// Preference order: IPv4, then IPv6 global, unique local, site local, link local, and
        /// finally any other IPv6 address, which may itself be null.
        /// </summary>
        public static IPAddress GetNodeAddress(NetworkNode node)
        {
            if (node == null)
                return null;
            IPAddress retVal;
            if (node.AddressIpv4 != null)
                retVal = node.AddressIpv4;
            else if (node.AddressIpv6GlobalUnicast != null)
                retVal = node.AddressIpv6GlobalUnicast;
            else if (node.AddressIpv6UniqueLocal != null)
                retVal = node.AddressIpv6UniqueLocal;
            else if (node.AddressIpv6SiteLocal != null)
                retVal = node.AddressIpv6SiteLocal;
            else if (node.AddressIpv6LinkLocal != null)
                retVal = node.AddressIpv6LinkLocal;
            else
                retVal = node.AddressIpv6Other;
            return retVal;
        }
    }
}
