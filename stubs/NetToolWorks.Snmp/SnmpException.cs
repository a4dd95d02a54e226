// Stand-in for NetToolWorks.Snmp: error raised by the codec and the security layer.
using System;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP encoding, decoding or security error.
    /// </summary>
    public class SnmpException : Exception
    {
        public SnmpException(string message) : base(message)
        {
        }

        public SnmpException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
