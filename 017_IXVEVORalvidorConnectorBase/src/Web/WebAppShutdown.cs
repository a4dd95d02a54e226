using System;
using System.Threading;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    public class WebAppShutdown : IWebAppShutdown, IDisposable
    {
        /// <summary>
        /// A single source, cancelled at most once; Token keeps the token captured in the
        /// constructor.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public WebAppShutdown()
        {
            this.Token = this.cancellationTokenSource.Token;
        }

        public CancellationToken Token { get; private set; }

        #region Overridable Members

        public void Stop()
        {
            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Cancel();
            }
        }

        #endregion

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Once disposed, the source is null, so Stop does nothing.
            if (disposing && this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Dispose();
                this.cancellationTokenSource = null;
            }
        }
    }
}
