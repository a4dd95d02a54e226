using System;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Ping
{
    /// <summary>
    /// Adapts System.Net.NetworkInformation.Ping to IPing so the test can be run with a substitute
    /// pinger.
    /// </summary>
    public class Icmp : IPing
    {
        public async Task<IPingReply> SendPingAsync(string address, int timeout, int timeToLive)
        {
            // A new Ping per call is disposed once the reply arrives, so no instance is shared
            // across concurrent tests.
            using (var ping = new System.Net.NetworkInformation.Ping())
            {
                PingReply pingReply = await ping.SendPingAsync(
                    address, timeout, System.Text.Encoding.UTF8.GetBytes("hello"), new PingOptions() { Ttl = timeToLive });
                return new PingReplyWrapper(pingReply);
            }
        }
    }

    public class PingReplyWrapper : IPingReply
    {
        private readonly static ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(PingReplyWrapper));

        /// <summary>
        /// A null reply is mapped to Unknown status so callers never have to null-check the reply.
        /// </summary>
        public PingReplyWrapper(PingReply pingReply)
        {
            if(pingReply == null)
            {
                Tracer.WarningMsg($"Ping returned a null ping reply.  No additional information is available.");
                this.Status = IPStatus.Unknown;
                this.Address = null;
                this.RoundtripTime = 0;
                return;
            }
            this.Status = pingReply.Status;
            this.Address = pingReply.Address;
            this.RoundtripTime = pingReply.RoundtripTime;
        }
        public IPStatus Status { get; }
        public System.Net.IPAddress Address { get; }
        public long RoundtripTime { get; }
    }
}
