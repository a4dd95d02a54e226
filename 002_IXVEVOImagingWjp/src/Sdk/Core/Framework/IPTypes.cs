/*
 * Sorts an IPv6 address into a coarse class by looking only at the first hexadecimal group of its
 * lower-cased text form, testing prefixes in a fixed order so the first match wins.
 */
using System;
using System.Net;


namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
     public static class IPTypes
        {
            public enum IPType {
               IPv6UniqueLocal,
               IPv6SiteLocal,
               IPv6LinkLocal,
               IPv6GlobalUnicast,
               Ipv6Other
            };
            
            /// <summary>
            /// Identifies different types of IPv6 addresses.
            /// </summary>
            public static IPType QueryIPv6Type(IPAddress ipv6Addr)
            {

                // Empty entries are dropped, so ::1 gives the single part 1 and :: gives none,
                // leaving an empty prefix that ends in Ipv6Other.
                string[] v6AddrParts = ipv6Addr.ToString().ToLower().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                string v6AddrPrefix = v6AddrParts.Length > 0 ? v6AddrParts[0] : String.Empty;

                // Check for deprecated Unique Local Addresses
                string popular = v6AddrPrefix.Length >= 2 ? v6AddrPrefix.Substring(0, 2) : v6AddrPrefix;
                // fc00::1 gives prefix fc00, whose first two letters are fc and whose length is
                // four, so it counts as unique local.
                if (popular == "fc" && v6AddrPrefix.Length >= 4)
                {
                    return IPType.IPv6UniqueLocal;
                }
                // Check for current Unique Local Addresses
                popular = v6AddrPrefix.Length >= 2 ? v6AddrPrefix.Substring(0, 2) : v6AddrPrefix;
                // The first group needs four digits: fd12:3456::1 has prefix fd12 and is unique
                // local, while fd::1 has prefix fd and falls through to Ipv6Other.
                if (popular == "fd" && v6AddrPrefix.Length >= 4)
                {
                    return IPType.IPv6UniqueLocal;
                }
                else if (v6AddrPrefix == "fe80")
                {
                    return IPType.IPv6LinkLocal;
                }
                else if ((v6AddrPrefix.StartsWith("2")) || (v6AddrPrefix.StartsWith("3")))
                {
                    // Reached for groups whose text begins with 2 or 3, such as 2001 from
                    // 2001:db8::1; fec0 below needs an exact match, so fec1 ends in Ipv6Other.
                    return IPType.IPv6GlobalUnicast;
                }
                else if (string.Equals(v6AddrPrefix, "fec0"))
                {
                    return IPType.IPv6SiteLocal;
                }
                else
                {
                    return IPType.Ipv6Other;
                }
            }
            
        }
}
