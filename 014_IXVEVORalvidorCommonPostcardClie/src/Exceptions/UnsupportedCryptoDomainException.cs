using System;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Exceptions
{
    /// <summary>
    /// Raised when the peer's crypto domain is not one this client supports.
    /// </summary>
    [Serializable]
    public class UnsupportedCryptoDomainException : PostcardException
    {
        public UnsupportedCryptoDomainException()
        {
        }

        public UnsupportedCryptoDomainException(string message) : base(message)
        {
        }

        public UnsupportedCryptoDomainException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
