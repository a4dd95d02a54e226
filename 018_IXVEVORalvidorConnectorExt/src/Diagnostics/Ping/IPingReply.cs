using System.Net;
using IPStatus = System.Net.NetworkInformation.IPStatus;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Ping
{
    /// <summary>
    /// Mirrors PingReply. When Status is not Success, RoundtripTime holds no measured time.
    /// </summary>
    public interface IPingReply
    {
        /// <summary>
        /// Status of trying to send a ping
        /// </summary>
        IPStatus Status { get; }

        /// <summary>
        /// Return the IP Address of the device which replied to the ping
        /// </summary>
        IPAddress Address { get; }

        /// <summary>
        /// Address is the source. This path took x ms to reach the destination.
        /// </summary>
        long RoundtripTime { get; }
    }
}
