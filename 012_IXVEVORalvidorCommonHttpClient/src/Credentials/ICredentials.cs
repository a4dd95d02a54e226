namespace IXVEVO.Ralvidor.Common.HttpClient.Credentials
{
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// An interface indicating credentials that can be used to authenticate HTTP requests.
    /// </summary>
    public interface ICredentials
    {
        /// <summary>
        /// Adds the authentication info to the credential
        /// </summary>
        Task AddAuthentication(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
