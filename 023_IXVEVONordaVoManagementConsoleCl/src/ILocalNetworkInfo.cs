using System.Collections.ObjectModel;
using System.Net;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// An interface of LocalNetWorkInfo
    /// </summary>
    public interface ILocalNetworkInfo
    {      
        /// <summary>
        /// LocalNetworkInfo's HostName
        /// </summary>
        string HostName { get; }

        /// <summary>
        /// LocalNetworkInfo's CachedIPv4Address
        /// </summary>
        IPAddress LocalIPv4Address { get; }

        /// <summary>
        /// LocalNetworkInfo's CachedIPAddressInfos
        /// </summary>
        Collection<IPAddress> LocalIPAddresses { get; }

        /// <summary>
        /// LocalNetworkInfo's SystemWebProxy
        /// </summary>
        IWebProxy SystemWebProxy { get; }
    }
}
