/*
 * Declares the same four typed calls with no credentials argument, so the implementation decides
 * which authentication, if any, applies. GET and DELETE take no body, while PUT and POST take a
 * plain object for the implementation to serialize.
 */
namespace IXVEVO.Ralvidor.Common.HttpClient.Clients
{
    using Exceptions;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IHttpClient
    {
        Task<DeserializedHttpResult<TResult>> GetAsync<TResult>(
            Destination destination,
            CancellationToken cancellationToken);

        Task<DeserializedHttpResult<TResult>> PutAsync<TResult>(
            Destination destination,
            object content,
            CancellationToken cancellationToken);

        Task<DeserializedHttpResult<TResult>> PostAsync<TResult>(
            Destination destination,
            object content,
            CancellationToken cancellationToken);

        Task<DeserializedHttpResult<TResult>> DeleteAsync<TResult>(
                Destination destination,
                CancellationToken cancellationToken);
    }
}
