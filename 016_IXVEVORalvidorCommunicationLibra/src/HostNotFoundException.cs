using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Thrown when the device's host name cannot be resolved.
    /// </summary>
    [Serializable]
    public class HostNotFoundException : Exception
    {
        public HostNotFoundException()
        {
        }

        public HostNotFoundException(string message) : base(message)
        {
        }

        public HostNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
