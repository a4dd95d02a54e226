using IXVEVO.Ralvidor.Common.PostcardClient.Entities;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    /// <summary>
    /// Keeps the postcard entities (their shared secrets and sequence numbers) and names the certificates they sign with.
    /// </summary>
    public interface IPostcardEntityRepository
    {
        /// <summary>Common name of the certificate (or path of the PEM file) that holds this client's key pair.</summary>
        string PostcardJamCertificateCN { get; }

        /// <summary>Common name of the certificate (or path of the PEM file) that holds the server's public key.</summary>
        string PostcardServerCertificateCN { get; }

        PostcardEntity GetPostcard(string entityId);

        void CreatePostcard(PostcardEntity entity);

        void UpdatePostcard(PostcardEntity entity);
    }
}
