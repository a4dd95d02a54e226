namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;

    /// <summary>
    /// The host name, addresses and system web proxy of the machine the connector runs on.
    /// </summary>
    public class LocalNetworkInfo : ILocalNetworkInfo
    {
        public string HostName
        {
            get { return Dns.GetHostName(); }
        }

        /// <summary>
        /// Gets the first IPv4 address of an interface that is up and not loopback, or the
        /// loopback address when there is none.
        /// </summary>
        public IPAddress LocalIPv4Address
        {
            get
            {
                return this.LocalIPAddresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? IPAddress.Loopback;
            }
        }

        /// <summary>
        /// Gets the unicast addresses of the interfaces that are up, loopback excluded.
        /// </summary>
        public Collection<IPAddress> LocalIPAddresses
        {
            get
            {
                var addresses = new Collection<IPAddress>();
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }

                    foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (!IPAddress.IsLoopback(unicast.Address))
                        {
                            addresses.Add(unicast.Address);
                        }
                    }
                }

                return addresses;
            }
        }

        public IWebProxy SystemWebProxy
        {
            get { return WebRequest.GetSystemWebProxy(); }
        }
    }
}
