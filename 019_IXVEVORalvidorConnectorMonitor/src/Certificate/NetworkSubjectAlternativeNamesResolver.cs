using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Lists the machine's non-loopback IP addresses to use as alternative names in the
    /// certificate.
    /// </summary>
    internal class NetworkSubjectAlternativeNamesResolver : ISubjectAlternativeNamesResolver
    {
        /// <summary>
        /// Caps the list at 10 addresses; any beyond the first 10 are dropped.
        /// </summary>
        public const int MaxSubjectAlternativeNames = 10;

        public IList<string> Resolve()
        {
            return GetSubjectAlternativeNames();
        }

        private static IList<string> GetSubjectAlternativeNames()
        {
            var allAddresses = NetworkInterface.GetAllNetworkInterfaces()
                                               .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                                               .SelectMany(nic => nic.GetIPProperties().UnicastAddresses, (nic, unicastAddress) => new { nic, unicastAddress })
                                               .Where(c => !IPAddress.IsLoopback(c.unicastAddress.Address) && !HasRandomSuffix(c.unicastAddress))
                                               .Select(c => GetAddress(c.unicastAddress.Address.ToString()));

            var subjectAlternativeNames = allAddresses?.ToList();

            if (subjectAlternativeNames?.Count > MaxSubjectAlternativeNames)
            {
                subjectAlternativeNames = subjectAlternativeNames.GetRange(0, MaxSubjectAlternativeNames);
            }

            return subjectAlternativeNames;
        }

        /// <summary>
        /// Mono does not implement SuffixOrigin (NotImplementedException); there no address counts
        /// as random.
        /// </summary>
        private static bool HasRandomSuffix(UnicastIPAddressInformation address)
        {
            try
            {
                return address.SuffixOrigin == SuffixOrigin.Random;
            }
            catch (System.NotImplementedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Strips the IPv6 zone index, for example "fe80::1%12" gives "fe80::1", since the zone
        /// cannot be encoded as an IP address name.
        /// </summary>
        private static string GetAddress(string address)
        {
            var result = address;
            var indexOfPercentageSignZoneIndex = address.IndexOf('%');
            if (indexOfPercentageSignZoneIndex >= 0)
            {
                result = address.Substring(0, indexOfPercentageSignZoneIndex);
            }

            return result;
        }
    }
}
