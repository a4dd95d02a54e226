using System;

namespace EapNetworkLib
{
    /// <summary>
    /// An HTTP request to the device timed out.
    /// </summary>
    [Serializable]
    public class EapHttpTimeoutException : EapNetworkTimeoutException
    {
        public EapHttpTimeoutException(string message)
            : base(message)
        {
        }

        public EapHttpTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
