using System;
using System.Net;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Interface of CloudProxyInfo
    /// </summary>
    public interface ICloudProxyInfo
    {
        /// <summary>
        /// Raised when the proxy settings change. Listeners must read WebProxy again after it
        /// fires.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// CloudProxyInfo's WebProxy
        /// </summary>
        IWebProxy WebProxy { get; }
    }
}
