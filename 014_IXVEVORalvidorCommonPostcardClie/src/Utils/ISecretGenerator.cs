using IXVEVO.Ralvidor.Common.PostcardClient.Entities;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    /// <summary>
    /// Makes, finds and keeps the shared secret of a postcard entity.
    /// </summary>
    public interface ISecretGenerator
    {
        PostcardEntity RetrieveSecret(PostcardContent postcardContent);

        PostcardEntity GetSecret(string entityId);

        string GenerateEntityKey(string cloudId, string entityId, string applicationId);
    }
}
