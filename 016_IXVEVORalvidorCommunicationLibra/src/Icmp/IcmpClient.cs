/*
 * Answers whether a host replies to ping. Each call asks the provider for a new IPing, sends one
 * request and disposes the IPing. It returns true only for a non-null reply whose status is
 * Success.
 */
using System.Net.NetworkInformation;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Icmp
{
    public class IcmpClient : IIcmp
    {
        readonly IPingProvider pingProvider;
        public IcmpClient()
        {
            pingProvider = new PingProvider();
        }
        internal IcmpClient(IPingProvider provider)
        {
            Guard.ArgumentNotNull(provider, "provider");
            pingProvider = provider;
        }
        public bool Ping(string host, int timeout)
        {
            try
            {
                using(var ping = pingProvider.CreatePing())
                {
                    var reply = ping.Send(host, timeout);
                    return reply != null && reply.Status == IPStatus.Success;
                }
            }
            catch(PingException)
            {
                // PingException becomes false; any other exception propagates to the caller.
                return false;
            }
        }
    }
}
