// Stand-in for NetToolWorks.Snmp.Management: an SNMPv2c/v3 notification (SNMPv2-Trap) received by a TrapListener.
using System;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// An SNMPv2c/v3 notification (SNMPv2-Trap) received by a TrapListener.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        internal NotificationEventArgs(string remoteAddress, int remotePort, CommonPduBase notification)
        {
            this.RemoteAddress = remoteAddress;
            this.RemotePort = remotePort;
            this.Notification = notification;
        }

        public string RemoteAddress { get; }

        public int RemotePort { get; }

        public CommonPduBase Notification { get; }
    }
}
