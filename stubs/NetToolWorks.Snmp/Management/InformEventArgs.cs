// Stand-in for NetToolWorks.Snmp.Management: an inform request received (and acknowledged) by a TrapListener.
using System;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// An inform request received (and acknowledged) by a TrapListener.
    /// </summary>
    public class InformEventArgs : EventArgs
    {
        internal InformEventArgs(string remoteAddress, int remotePort, CommonPduBase inform)
        {
            this.RemoteAddress = remoteAddress;
            this.RemotePort = remotePort;
            this.Inform = inform;
        }

        public string RemoteAddress { get; }

        public int RemotePort { get; }

        public CommonPduBase Inform { get; }
    }
}
