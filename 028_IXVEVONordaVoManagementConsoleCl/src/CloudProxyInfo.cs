using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System;
using System.Net;

namespace IXVEVO.NordaVo.ManagementConsole.Client.DuplexClient
{
    /// <summary>
    /// The proxy the duplex connection goes through, read from the registry "Proxy" setting when
    /// created: the system's default proxy when the setting says USEDEFAULT=Y or is absent,
    /// otherwise ADDRESS:PORT with the stored credentials when USECRED=Y.
    /// </summary>
    public class CloudProxyInfo : ICloudProxyInfo
    {
        public CloudProxyInfo()
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::CloudProxyInfo:CloudProxyInfo()");
            ProxyInfo proxy = Utility.UtilityInstance.ProxySetting();
            if (proxy == null || proxy.UseDefault || string.IsNullOrEmpty(proxy.ProxyAddress))
            {
                WebProxy = WebRequest.DefaultWebProxy;
            }
            else
            {
                string address = string.IsNullOrEmpty(proxy.ProxyPort) ? proxy.ProxyAddress : proxy.ProxyAddress + ":" + proxy.ProxyPort;
                var webProxy = new WebProxy(address);
                if (proxy.UseProxyCred)
                {
                    webProxy.Credentials = new NetworkCredential(proxy.UserName, proxy.Password);
                }

                WebProxy = webProxy;
            }

            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::CloudProxyInfo:CloudProxyInfo()");
        }

        /// <summary>
        /// The setting is read once, so this never fires; a new instance reads it again.
        /// </summary>
        public event EventHandler Changed;

        public IWebProxy WebProxy { get; private set; }
    }
}
