/*
 * Wraps a System.Net.NetworkInformation.Ping behind IPing, turning each synchronous Send result
 * into a PingReplyWrapper; disposal releases the underlying Ping.
 */
using System;
using System.Net.NetworkInformation;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Icmp
{
    internal class PingWrapper : IPing, IDisposable
    {
        private Ping ping;

        public PingWrapper()
        {
            this.ping = new Ping();
        }

        public IPingReply Send(string hostNameOrAddress, int timeout)
        {
            // The timeout is in milliseconds, as the Ping.Send overload expects.
            return new PingReplyWrapper(this.ping.Send(hostNameOrAddress, timeout));
        }

        #region IDisposable members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.ping != null)
            {
                this.ping.Dispose();
                // Clearing the field makes later Dispose calls do nothing.
                this.ping = null;
            }
        }

        #endregion
    }
}
