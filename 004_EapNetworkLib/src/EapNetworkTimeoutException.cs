using System;

namespace EapNetworkLib
{
    /// <summary>
    /// The device did not answer in time; stops the processing of all settings of the request.
    /// </summary>
    [Serializable]
    public class EapNetworkTimeoutException : EapNetworkException
    {
        public EapNetworkTimeoutException(string message)
            : base(message)
        {
        }

        public EapNetworkTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
