using System;

namespace EapNetworkLib
{
    /// <summary>
    /// The device has no such resource (HTTP 404).
    /// </summary>
    [Serializable]
    public class EapResourceNotFoundException : EapNetworkException
    {
        public EapResourceNotFoundException(string message)
            : base(message)
        {
        }

        public EapResourceNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
