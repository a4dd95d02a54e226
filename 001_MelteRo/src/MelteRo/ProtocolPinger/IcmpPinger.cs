/*
 * Reports whether an address replies to ICMP echo, using a ping wrapper that is either passed to
 * the constructor or created as SystemNetPing by default.
 */
using EapNetworkLib;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace MelteRo.ProtocolPinger
{
    internal class IcmpPinger : IProtocolPinger
    {
        private readonly ISystemNetPing ping;
        internal IcmpPinger(ISystemNetPing internalPing = null)
        {
            ping = internalPing ?? new SystemNetPing();
        }

        public bool Ping(string address)
        {
            try
            {
                if (string.IsNullOrEmpty(address))
                {
                    return false;
                }

                ISystemNetPingReply reply = ping.Send(address);
                // A non-success reply gets exactly one retry; a null reply gets no retry and
                // returns false.
                if (reply != null && reply.Status != IPStatus.Success)
                {
                    reply = ping.Send(address); // try again, maybe we timed out the first time
                }

                return reply != null && reply.Status == IPStatus.Success;
            }
            catch (PingException e)
            {
                // A socket failure under the ping is rethrown bare for the caller to handle; any
                // other PingException is logged and read as unreachable.
                if (e.InnerException is SocketException)
                {
                    throw e.InnerException;
                }
                EapLog.MelteRoraryLog.Warn("address=" + address + ", message=ICMP may be blocked by a firewall, exception=PingException, exception message=" + e.Message);

                return false;
            }
        }
    }
}
