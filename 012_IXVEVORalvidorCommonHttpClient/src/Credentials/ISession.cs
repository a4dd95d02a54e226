namespace IXVEVO.Ralvidor.Common.HttpClient.Credentials
{
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// An interface representing a credential that is also a session.
    /// </summary>
    public interface ISession : ICredentials
    {
        /// <summary>
        /// Determines if the session has expired.
        /// </summary>
        bool IsSessionExpired(HttpResult result);
    }

    /// <summary>
    /// An interface representing a session which has a special method that includes logging in.
    /// </summary>
    /// <remarks>The subcredential type is *only* the subcredential.</remarks>
    /// <typeparam name="T">The subcredential type.</typeparam>
    public interface ISession<T> : ISession
        where T : ICredentials
    {
        /// <summary>
        /// Gets the session credentials, possibly signing in again (e.g. if not known).
        /// </summary>
        Task<T> GetSessionCredentials(CancellationToken cancellationToken);
    }
}
