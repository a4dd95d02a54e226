using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    /// Provides a default event router 
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DefaultEventRouterProvider : EventRouterProvider, System.IDisposable
    {
        /// <summary>
        /// The the thread count used to deliver events.
        /// </summary>
        private const int ThreadCount = 5;

        /// <summary>
        /// The local event router used as the default provider. This does not support multiple delivery
        /// semantics (only synchronous), nor does it support scope of either request or resource.
        /// </summary>
        private readonly LocalEventRouter eventRouter;

        #region constructor
        /// <summary>
        /// Constructs a new instance of the DefaultEventRouterProvider class.
        /// </summary>
        public DefaultEventRouterProvider()
        {
            // Five workers let up to five different listeners be served at once. Each listener
            // still receives its events one at a time and in publish order, because the router
            // schedules a listener on only one worker at a time.
            eventRouter = new LocalEventRouter(ThreadCount);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Returns the default ILocalEventRouter.
        /// </summary>
        public override ILocalEventRouter EventRouter
        {
            get
            {
                return eventRouter;
            }
        }

        /// <summary>
        /// Standard dispose pattern
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Dispose the event router if needed
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This runs only on the explicit Dispose path. The router has its own finalizer,
                // so it is not touched when disposing is false.
                eventRouter.Dispose();
            }
        }

        #endregion

    }
}
