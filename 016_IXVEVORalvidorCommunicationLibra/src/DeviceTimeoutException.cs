using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Thrown when a device does not answer an SNMP request within the timeout.
    /// </summary>
    [Serializable]
    public class DeviceTimeoutException : Exception
    {
        public DeviceTimeoutException()
        {
        }

        public DeviceTimeoutException(string message) : base(message)
        {
        }

        public DeviceTimeoutException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
