/*
 * Pings a device through a WPP client, using the cloud id taken from its address. Every instance
 * shares one static client and one set of auth settings, which the first constructor call builds
 * under a lock.
 */
using System.Net;
using System.Threading;
using EapNetworkLib;
using EapNetworkLib.Wpp;
using IXVEVO.JamServices.Libraries.Wpp;

namespace MelteRo.ProtocolPinger
{
    class WppPinger : IProtocolPinger
    {
        private static readonly object wppClientLock = new object();

        private static WppClient wppClient;
        private static WppAuthSettings wppAuthSettings;

        public WppPinger()
        {
            // Create the shared client only once
            lock (wppClientLock)
            {
                if (wppClient == null)
                {
                    IWebProxy proxy = null;
                    WppSettings settings = new WppSettings(proxy);
                    wppAuthSettings = new WppAuthSettings();
                    WppTracer tracer = new WppTracer();
                    wppClient = new WppClient(settings, tracer);
                }
            }
        }

        public bool Ping(string address)
        {
            string cloudId = DeviceAddress.GetCloudId(address);
            // Blocks on the async ping. Failures surface wrapped in an AggregateException, and any
            // non-success HTTP status returns false.
            return wppClient.PingAsync(cloudId, wppAuthSettings, null, CancellationToken.None).Result.IsSuccessStatusCode;
        }
    }
}
