using System;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Exceptions
{
    /// <summary>
    /// Raised when no shared secret is stored for an entity.
    /// </summary>
    [Serializable]
    public class SharedKeyNotFoundException : PostcardException
    {
        public SharedKeyNotFoundException()
        {
        }

        public SharedKeyNotFoundException(string message) : base(message)
        {
        }

        public SharedKeyNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
