namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using System.Net;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
    using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
    using IXVEVO.Imaging.Wjp.Communication.Protocol.Dns;

    /// <summary>
    /// Resolves hostname and ip address. 
    /// </summary>
    public class DnsResolver
    {
        private IDns Dns { get; set;}
        
        private ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DnsResolver));

        public DnsResolver(IDns iDns)
        {
            Guard.ArgumentNotNull(iDns, "iDns");

            Dns = iDns;
        }

        /// <summary>
        /// Resolve a node using one of the following
        /// 1. If IP is specified then hostname will be resolved from the IP and vice versa.
        /// 2. If IP is not specified then IP will be resolved from hostname.
        /// 
        /// This method uses IDns, an abstraction around the System.Net.Dns class but add cacheing of DNS lookups.
        /// </summary>
        /// <param name="node"></param>
        public void ResolveNode(NetworkNode node)
        {
            Tracer.Debug("ResolveNode() - ENTRY");

            // An existing IPv4 address wins. The host name is looked up only if it is null, and
            // the address is never changed on this path.
            if (node.AddressIpv4 == null)
            {
                // Resolve IP using hostname
                if (node.Hostname == null)
                {
                    Tracer.Debug("ResolveNode() - both Address and Hostname are null");
                    return;
                }

                node.AddressIpv4 = this.ResolveHostNameIp(node.Hostname);

                if (node.AddressIpv4 == null)
                {
                    Tracer.Debug("ResolveNode() - Could not resolve IP address for Hostname " + node.Hostname);
                }
            }
            else // Resolve Hostname using IP
            {
                if (node.Hostname == null)
                {
                    // The result stays null unless the forward and reverse lookups agree.
                    node.Hostname = GetSymmetricHostNameForIPv4Address(node.AddressIpv4);
                }
                if (string.IsNullOrEmpty(node.Hostname)) 
                {
                    if (node.AddressIpv4 != null)
                    {
                        Tracer.Debug("ResolveNode() - Could not resolve Hostname for IP: " + node.AddressIpv4.ToString());
                    }
                    else
                    {
                        Tracer.Debug("ResolveNode() - Could not resolve Hostname");
                    }
                }
            }
            Tracer.Debug("ResolveNode() - EXIT");
        }

        /// <summary>
        /// Gets the FQDN of the device based on IPV4 address.
        /// This method will only resolve to the correct FQDN if DNS is configured correctly AND DHCP-based DNS names are configured AND
        /// standard, unchanging FQDN naming conventions such as for IXVEVO devices.  
        /// There are methods of DNS lookup from an IP address, however, none are symmetrical in behavior. 
        /// This means that all of the methods will resolved an IXVEVO device's IP to a IXVEVO FQDN.  Therefore, we choose the FQDN that resolves to the correct
        /// ip perfectly symmetrically, which means the lookup and reverse lookup match.
        /// </summary>
        /// <param name="ipV4Address"></param>
        /// <returns></returns>
        private string GetSymmetricHostNameForIPv4Address(IPAddress ipV4Address)
        {
            string hostName = ResolveIpHostName(ipV4Address);
            if (hostName != null)
            {
                IPAddress resolvedAddress = ResolveHostNameIp(hostName);
                if (resolvedAddress != null && resolvedAddress.ToString().Equals(ipV4Address.ToString()))
                {
                    return hostName;
                }
            }
            return null;
        }

        /// <summary>
        /// Check to see if the supplied hostname includes a trailing domain name:
        /// </summary>
        /// <param name="hostname"></param>
        /// <returns></returns>
        public bool IsFullyQualifiedHostname(string hostname)
        {
            if (hostname == null)
            {
                return false;
            }

            // Example: "host.domain" gives true. A leading dot such as ".domain" has index 0, so
            // it gives false, as does "host".
            if (hostname.IndexOf(".") > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the host name in domain/workgroup if it is fully qualified
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        public string GetUnqualifiedHostname(string hostname)
        {
            if (hostname == null)
            {
                return null;
            }

            string unqualifiedHostname = null;

            int position = hostname.IndexOf(".");

            // Example: "prn1.corp.local" gives "prn1". Text with a leading dot is returned
            // unchanged.
            if (position > 0)
            {
                unqualifiedHostname = hostname.Substring(0, position);
            }
            else
            {
                // Hostname was already unqualified
                unqualifiedHostname = hostname;
            }

            return unqualifiedHostname;
        }

        public string GetQualifiedHostname(string unqualifiedHostname)
        {
            if (unqualifiedHostname == null)
            {
                return null;
            }

            // Falls back to the input when lookup fails or gives an empty name, so a non-null
            // input never returns null.
            string qualifiedHostname = TryGetFullyQualifiedHostName(unqualifiedHostname);

            if (!string.IsNullOrEmpty(qualifiedHostname))
            {
                return qualifiedHostname;
            }

            return unqualifiedHostname;
        }

        /// <summary>
        /// Helper method to convert an IPHostEntry object into the IPEndpoint IPV4 address
        /// </summary>
        /// <param name="receiverHost"></param>
        /// <returns></returns>
        private IPAddress GetHostIPV4Address(IPHostEntry receiverHost)
        {
            try
            {
                IPEndPoint serverIPEndPoint = new IPEndPoint(IPAddress.Any, 0);
                for (int i = 0; i < receiverHost.AddressList.Length; i++)
                {
                    serverIPEndPoint = new IPEndPoint(receiverHost.AddressList[i], 0);
                    if (serverIPEndPoint.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        serverIPEndPoint.Address = receiverHost.AddressList[i];
                        break;
                    }
                    else
                    {
                        serverIPEndPoint.Address = null;
                    }
                }
                return serverIPEndPoint.Address;
            }
            catch (System.Exception e)
            {
                Tracer.Debug("Exception caught from GetHostIPV4Address() ", e);
                throw new System.FormatException("Error occurred in GetHostIPV4Address", e);
            }
        }

        /// <summary>
        /// This method makes a DNS forward lookup query on a hostname or truncated host name.
        /// It returns:
        ///     a fully qualified hostname if a the DNS query succeeds and a fully qualified host name is returned
        ///     the suppliedHostName, if the DNS query succeeds but no fully qualified host name is returned
        ///     otherwise returns null
        /// 
        /// If the host name is boguse a full domain name will be returned.  this is becuase no only local dns names are resolved.
        /// </summary>
        /// <param name="supplliedHostName"></param>
        /// <returns></returns>
        private string TryGetFullyQualifiedHostName(string hostName)
        {
            // Only DnsException becomes a null result. Other exceptions reach the caller.
            try
            {
                IPHostEntry receiverHost = Dns.GetHostEntry(hostName);
                if (receiverHost != null)
                {
                    return receiverHost.HostName;
                }

            }
            catch (DnsException e)
            {
                this.Tracer.Debug("TryGetFullyQualifiedHostName() - DnsException caught from IDns.GetHostEntry() ", e);
            }

            return null;
        }

        /// <summary>
        /// Resolve the IP address given a hostname.
        /// </summary>
        /// <param name="hostname"></param>
        /// <returns>IPAddress</returns>
        private IPAddress ResolveHostNameIp(string hostname)
        {
            if (string.IsNullOrEmpty(hostname))
            {
                return null;
            }

            IPAddress ipAddress = null;

            try
            {
                IPHostEntry receiverHost = Dns.GetHostEntry(hostname);

                // An entry with no addresses gives null without calling GetHostIPV4Address.
                if (receiverHost != null && receiverHost.AddressList != null && receiverHost.AddressList.Length > 0)
                {
                    ipAddress = this.GetHostIPV4Address(receiverHost);
                }
            }
            catch (DnsException e)
            {
                this.Tracer.Debug("ResolveHostNameIp() - DnsException caught from IDns.GetHostEntry() ", e);
                ipAddress = null;
            }

            return ipAddress;
        }

        /// <summary>
        /// Resolve the host name given an ip address.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns>string</returns>
        private string ResolveIpHostName(IPAddress ipAddress)
        {
            IPHostEntry receiverHost = null;
            string hostName = null;

            try
            {
                receiverHost = Dns.GetHostEntry(ipAddress);
            }
            catch (DnsException e)
            {
                this.Tracer.Debug("ResolveIpHostName() - DnsException caught from IDns.GetHostEntry() for " + ipAddress.ToString(), e);
            }
            finally
            {
                // Ignores a reverse lookup that just echoes the address text back as the host
                // name.
                if ((receiverHost != null) && (receiverHost.HostName != null) && (!receiverHost.HostName.Equals(ipAddress.ToString())))
                {
                    string[] splitValue = receiverHost.HostName.Split(new char[] { '.' });
                    // Drops names whose first label is a prefix of the local machine's host name.
                    // Example: a local name "PC01" rejects "PC01.corp", and "PC0.corp" is rejected
                    // too.
                    if (!Dns.GetHostName().StartsWith(splitValue[0]))
                    {
                        hostName = receiverHost.HostName;
                    }
                }
            }

            return hostName;
        }
    }
}
