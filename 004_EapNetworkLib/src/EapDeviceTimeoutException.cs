using System;

namespace EapNetworkLib
{
    /// <summary>
    /// A device request ran out of time after its retries (not a network exception: it ends the request).
    /// </summary>
    [Serializable]
    public class EapDeviceTimeoutException : EapException
    {
        public EapDeviceTimeoutException(string message)
            : base(message)
        {
        }

        public EapDeviceTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
