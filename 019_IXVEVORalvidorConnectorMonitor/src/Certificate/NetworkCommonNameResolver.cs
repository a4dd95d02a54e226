using System;
using System.Net;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Builds the fully qualified host name for the CSR common name.
    /// </summary>
    internal class NetworkCommonNameResolver : ICommonNameResolver
    {
        public string Resolve()
        {
            return GetCommonName();
        }

        private static string GetCommonName()
        {
            string commonName;
            try
            {
                commonName = Dns.GetHostName();
                var domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;

                // Falls back to the NetBIOS machine name when DNS returns no host name.
                if (string.IsNullOrEmpty(commonName))
                {
                    commonName = Environment.MachineName;
                }

                if (!string.IsNullOrEmpty(domainName))
                {
                    domainName = @"." + domainName;
                    // Skips appending the domain when the host name already ends with it, so it is
                    // never doubled.
                    if (!commonName.EndsWith(domainName, StringComparison.OrdinalIgnoreCase))
                    {
                        commonName += domainName;
                    }
                }
            }
            catch
            {
                commonName = Environment.MachineName;
            }

            return commonName;
        }
    }
}
