using System;

namespace EapNetworkLib
{
    /// <summary>
    /// SNMP could not be carried over WPP to the device.
    /// </summary>
    [Serializable]
    public class EapSnmpOverWppNotSupportedException : EapNetworkException
    {
        public EapSnmpOverWppNotSupportedException(string message)
            : base(message)
        {
        }

        public EapSnmpOverWppNotSupportedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
