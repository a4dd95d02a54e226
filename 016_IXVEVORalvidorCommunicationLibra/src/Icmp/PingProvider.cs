/*
 * Default provider used by IcmpClient's public constructor; each call returns a new PingWrapper.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Icmp
{
    internal class PingProvider : IPingProvider
    {
        public IPing CreatePing()
        {
            return new PingWrapper();
        }
    }
}
