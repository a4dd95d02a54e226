using System;

namespace EapNetworkLib
{
    /// <summary>
    /// An SNMP request carried over HTTP timed out.
    /// </summary>
    [Serializable]
    public class EapSnmpOverHttpTimeoutException : EapNetworkTimeoutException
    {
        public EapSnmpOverHttpTimeoutException(string message)
            : base(message)
        {
        }

        public EapSnmpOverHttpTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
