using System;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Exceptions
{
    /// <summary>
    /// Raised when a postcard's hash or signature does not validate.
    /// </summary>
    [Serializable]
    public class InvalidSignatureException : PostcardException
    {
        public InvalidSignatureException()
        {
        }

        public InvalidSignatureException(string message) : base(message)
        {
        }

        public InvalidSignatureException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
