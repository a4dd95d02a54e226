/*
 * Declares typed GET, PUT, POST and DELETE calls in which the caller passes credentials of type T
 * on every call. Each call returns a deserialized result that also carries the underlying HTTP
 * result.
 */
namespace IXVEVO.Ralvidor.Common.HttpClient.Clients
{
    using Credentials;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// T is fixed by the implementing class; JsonHttpClient implements this with T as ICredentials.
    /// </summary>
    public interface ICredHttpClient<T> where T : ICredentials
    {
        Task<DeserializedHttpResult<TResult>> GetAsync<TResult>(
            Destination destination,
            T credentials,
            CancellationToken cancellationToken);

        Task<DeserializedHttpResult<TResult>> PutAsync<TResult>(
            Destination destination,
            T credentials,
            object content,
            CancellationToken cancellationToken);

        Task<DeserializedHttpResult<TResult>> PostAsync<TResult>(
            Destination destination,
            T credentials,
            object content,
            CancellationToken cancellationToken);

        Task<DeserializedHttpResult<TResult>> DeleteAsync<TResult>(
                Destination destination,
                T credentials,
                CancellationToken cancellationToken);
    }
}
