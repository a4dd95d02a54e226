using System;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Exceptions
{
    /// <summary>
    /// Raised when no shared key is known for an entity and a key negotiation has to start.
    /// </summary>
    [Serializable]
    public class InitiateKeyNegotiationException : PostcardException
    {
        public InitiateKeyNegotiationException()
        {
        }

        public InitiateKeyNegotiationException(string message) : base(message)
        {
        }

        public InitiateKeyNegotiationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
