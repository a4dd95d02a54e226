using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Thrown when an SNMP request fails for a reason other than a timeout, credentials or a missing host.
    /// </summary>
    [Serializable]
    public class SnmpException : Exception
    {
        public SnmpException()
        {
        }

        public SnmpException(string message) : base(message)
        {
        }

        public SnmpException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
