using System;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Exceptions
{
    /// <summary>
    /// Raised when a postcard can't be built, read, encrypted, decrypted or validated.
    /// </summary>
    [Serializable]
    public class PostcardException : Exception
    {
        public PostcardException()
        {
        }

        public PostcardException(string message) : base(message)
        {
        }

        public PostcardException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
