// Stand-in for the Zebra link-OS SDK's Zebra.Sdk.Comm.ConnectionException, which no registry serves.
using System;

namespace Zebra.Sdk.Comm
{
    /// <summary>Raised when the printer cannot be reached, written to or read from.</summary>
    public class ConnectionException : Exception
    {
        public ConnectionException(string message)
            : base(message)
        {
        }

        public ConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
