using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Thrown when a device answers a v2c get with a noSuchName error.
    /// </summary>
    [Serializable]
    public class SnmpNoSuchNameException : Exception
    {
        public SnmpNoSuchNameException()
        {
        }

        public SnmpNoSuchNameException(string message) : base(message)
        {
        }

        public SnmpNoSuchNameException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
