using System;

namespace EapNetworkLib
{
    /// <summary>
    /// An SNMP request to the device timed out.
    /// </summary>
    [Serializable]
    public class EapSnmpTimeoutException : EapNetworkTimeoutException
    {
        public EapSnmpTimeoutException(string message)
            : base(message)
        {
        }

        public EapSnmpTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The SNMP version of the request that timed out.
        /// </summary>
        public SnmpVersionType Version { get; set; }
    }
}
