using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using Org.BouncyCastle.Crypto.Parameters;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    /// <summary>
    /// Negotiates the key of a postcard entity with its peer.
    /// </summary>
    public interface IKeyNegotiator
    {
        RsaKeyParameters LoadPrivateKey();

        RsaKeyParameters LoadPublicKey();

        PostcardContent GenerateKeysAndSignatures(byte[] salt);

        byte[] ValidateKeysAndGenerateSalt(PostcardContent postcardContent);
    }
}
