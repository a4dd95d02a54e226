using System;

namespace EapNetworkLib
{
    /// <summary>
    /// The device refused the credentials (HTTP 401/403).
    /// </summary>
    [Serializable]
    public class EapUnauthorizedAccessException : EapNetworkException
    {
        public EapUnauthorizedAccessException(string message)
            : base(message)
        {
        }

        public EapUnauthorizedAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
