using System;

namespace EapNetworkLib
{
    /// <summary>
    /// The device answered with an internal server error (HTTP 500).
    /// </summary>
    [Serializable]
    public class EapInternalServerErrorException : EapNetworkException
    {
        public EapInternalServerErrorException(string message)
            : base(message)
        {
        }

        public EapInternalServerErrorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
