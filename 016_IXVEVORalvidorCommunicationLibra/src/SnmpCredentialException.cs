using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Thrown when a device rejects the SNMP credentials (or answers ping but never SNMP).
    /// </summary>
    [Serializable]
    public class SnmpCredentialException : Exception
    {
        public SnmpCredentialException()
        {
        }

        public SnmpCredentialException(string message) : base(message)
        {
        }

        public SnmpCredentialException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
