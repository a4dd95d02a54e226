namespace IXVEVO.Ralvidor.Common.HttpClient.Credentials
{
#region Using Directives

    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

#endregion

    /// <summary>
    /// A generic base for other implementations of ISession.
    /// </summary>
    /// <typeparam name="TUserCred">The user credentials type.</typeparam>
    /// <typeparam name="TSessionCred">The session credentials type.</typeparam>
    public abstract class BaseSession<TUserCred, TSessionCred> : ISession<TSessionCred>, System.IDisposable
        where TSessionCred : class, ICredentials
    {
        #region Fields
        private readonly TUserCred signInCredentials;

        private readonly IPortal<TUserCred, TSessionCred> signInPortal;

        private TSessionCred session;

        private readonly SemaphoreSlim semaphore;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseSession&lt;TUserCred, TSessionCred&gt;" /> class.
        /// </summary>
        /// <param name="signInCredentials">The user credentials.</param>
        /// <param name="signInPortal">The protected resource that provides new session credentials.</param>
        protected BaseSession(TUserCred signInCredentials, IPortal<TUserCred, TSessionCred> signInPortal)
        {
            this.signInCredentials = signInCredentials;
            this.signInPortal = signInPortal;
            // An initial count of 1 makes the semaphore a single-entry async lock.
            this.semaphore = new SemaphoreSlim(1);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the session credentials.  This may invoke the sign in operation asynchronously.
        /// This call may be repeated for every request.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>A task with the resultant session credentials.</returns>
        /// <exception cref="HttpResultException">If invoking the sign in operation does not return valid session credentials.</exception>
        /// <exception cref="System.OperationCanceledException">If the sign in operation is cancelled.</exception>
        public async Task<TSessionCred> GetSessionCredentials(CancellationToken cancellationToken)
        {
            // This wait sits outside the try, so a cancelled wait throws without calling Release
            // on a slot it never took.
            await this.semaphore.WaitAsync(cancellationToken);
            try
            {
                // The semaphore lets only one sign-in run at a time. Concurrent callers wait here
                // and then reuse the cached session. If SignIn throws, the session stays null, so
                // the next call tries again.
                return this.session ?? (this.session = await this.SignIn(cancellationToken));
            }
            finally
            {
                this.semaphore.Release();
            }
        }

        protected abstract bool HasExpiredIssue(HttpResult result);
        #endregion

        #region ISession

        /// <summary>
        /// True if this instance is signed in.
        /// </summary>
        public bool SignedIn
        {
            get
            {
                lock (this.sessionSync)
                {
                    return this.session != null;
                }
            }
        }
        #endregion

        public async Task AddAuthentication(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Credentials are fetched for every request, so the first request after an expiry
            // triggers a new sign-in.
            var sessionCredentials = await this.GetSessionCredentials(cancellationToken);
            await sessionCredentials.AddAuthentication(request, cancellationToken);
        }

        private async Task<TSessionCred> SignIn(CancellationToken cancellationToken)
        {
            var signInResult = await this.signInPortal.SignIn(this.signInCredentials, cancellationToken);
            // A null result counts as a failed sign-in. It is raised with the service's HttpResult
            // so callers can inspect the response.
            if (signInResult.Result != null)
            {
                return signInResult.Result;
            }

            throw new HttpResultException(
                signInResult.HttpResult,
                new System.InvalidOperationException("Session credentials can't be null."));
        }
        
        #region ISession
        
        private readonly object sessionSync = new object();

        /// <summary>
        /// Synchronously handles any issue associated with the service
        /// </summary>
        /// <param name="result">The result of the service method.</param>
        /// <returns>True if the session caused the issue.</returns>
        public bool IsSessionExpired(HttpResult result)
        {
            lock (this.sessionSync)
            {
                if (this.HasExpiredIssue(result))
                {
                    // Clearing the session makes the next GetSessionCredentials call sign in again
                    // rather than reuse credentials the service rejected.
                    this.session = default(TSessionCred);
                    return true;
                }

                return false;
            }
        }
        #endregion
        
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the semaphore holds a disposable resource. After disposal,
                // GetSessionCredentials can no longer be used.
                this.semaphore.Dispose();
            }
        }
    }
}
