using System;

namespace EapNetworkLib
{
    /// <summary>
    /// The device refused the OAuth token.
    /// </summary>
    [Serializable]
    public class EapOAuthAccessException : EapNetworkException
    {
        public EapOAuthAccessException(string message)
            : base(message)
        {
        }

        public EapOAuthAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
