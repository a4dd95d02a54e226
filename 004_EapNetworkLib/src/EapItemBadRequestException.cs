using System;

namespace EapNetworkLib
{
    /// <summary>
    /// The device rejected the request as bad (HTTP 400).
    /// </summary>
    [Serializable]
    public class EapItemBadRequestException : EapNetworkException
    {
        public EapItemBadRequestException(string message)
            : base(message)
        {
        }

        public EapItemBadRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
