namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Collections.ObjectModel;
    using System.Net;

    /// <summary>
    /// Defines the interface to extract hostname and IP address information.
    /// </summary>
    public interface ILocalNetworkInfo
    {       
        /// <summary>
        /// Gets the host name to send back to ralvidor is the order FQDN, hostname, userlocalhost
        /// </summary>
        string HostName { get; }

        /// <summary>
        /// Gets the local IPv4 Address if present; else, an IPv6 address is returned
        /// </summary>
        IPAddress LocalIPv4Address { get; }

        /// <summary>
        /// Gets the local IP addresses
        /// </summary>
        Collection<IPAddress> LocalIPAddresses { get; }

        /// <summary>
        /// Gets an IWebProxy from the operating system's app settings.
        /// </summary>
        IWebProxy SystemWebProxy { get; }
    }
}
