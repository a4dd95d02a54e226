/*
 * Sends a ping to an address with a timeout and time-to-live, returning the reply.
 */
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Ping
{
    public interface IPing
    {
        Task<IPingReply> SendPingAsync(string address, int timeout, int timeToLive);
    }
}
