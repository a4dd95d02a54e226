/*
 * Serializable EapNetworkException subtype whose only constructor takes a message and an inner
 * exception.
 */
using System;

namespace EapNetworkLib
{
    [Serializable]
    public class SnmpSocketException : EapNetworkException
    {
        public SnmpSocketException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
