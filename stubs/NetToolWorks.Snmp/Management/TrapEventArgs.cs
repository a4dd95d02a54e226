// Stand-in for NetToolWorks.Snmp.Management: an SNMPv1 trap received by a TrapListener.
using System;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// An SNMPv1 trap received by a TrapListener.
    /// </summary>
    public class TrapEventArgs : EventArgs
    {
        internal TrapEventArgs(string remoteAddress, int remotePort, TrapPdu trap)
        {
            this.RemoteAddress = remoteAddress;
            this.RemotePort = remotePort;
            this.Trap = trap;
        }

        public string RemoteAddress { get; }

        public int RemotePort { get; }

        public TrapPdu Trap { get; }
    }
}
