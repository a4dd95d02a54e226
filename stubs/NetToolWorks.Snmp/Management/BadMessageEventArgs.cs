// Stand-in for NetToolWorks.Snmp.Management: data a TrapListener received and could not decode.
using System;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// Data a TrapListener received and could not decode.
    /// </summary>
    public class BadMessageEventArgs : EventArgs
    {
        internal BadMessageEventArgs(string remoteAddress, Exception exception)
        {
            this.RemoteAddress = remoteAddress;
            this.Exception = exception;
        }

        public string RemoteAddress { get; }

        public Exception Exception { get; }
    }
}
