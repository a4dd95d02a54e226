/*
 * Defines a sign-in step that exchanges user credentials of one type for session credentials that
 * can authenticate requests, returned inside a deserialized result.
 */
namespace IXVEVO.Ralvidor.Common.HttpClient.Credentials
{
    using Exceptions;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IPortal<TUserCred, TSessionCred>
        where TSessionCred : ICredentials
    {
        /// <summary>
        /// Signs into an account.
        /// </summary>
        Task<DeserializedHttpResult<TSessionCred>> SignIn(
            TUserCred credentials,
            CancellationToken cancellationToken);
    }
}
