// Stand-in for NetToolWorks.Snmp.Management: raised by a manager for an error answer, a report or a timeout
// (a timeout carries no message).
using System;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// A request failed: SnmpMessage holds the agent's answer (error response or report), or is null on timeout.
    /// </summary>
    public class SnmpManagementException : Exception
    {
        public SnmpManagementException(string message, SnmpProtocolBase snmpMessage) : base(message)
        {
            this.SnmpMessage = snmpMessage;
        }

        public SnmpProtocolBase SnmpMessage { get; }
    }
}
