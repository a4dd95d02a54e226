// Stand-in for NetToolWorks.Snmp.Management: asks the application for the USM user of an SNMPv3 notification.
using System;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// Raised by a TrapListener for an SNMPv3 notification: the handler sets User (and may set Context.Name)
    /// so the message can be authenticated and decrypted.
    /// </summary>
    public class NotificationUserEventArgs : EventArgs
    {
        internal NotificationUserEventArgs()
        {
            this.Context = new SnmpContextInformation();
        }

        public SnmpUser User { get; set; }

        public SnmpContextInformation Context { get; set; }
    }
}
