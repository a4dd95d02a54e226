// Stand-in for NetToolWorks.Snmp.Management: a socket error of a TrapListener.
using System;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// A socket error of a TrapListener.
    /// </summary>
    public class TrapListenerNetworkErrorArgs : EventArgs
    {
        internal TrapListenerNetworkErrorArgs(Exception exception)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; }
    }
}
