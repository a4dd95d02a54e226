/*
 * Provides a disposable web app shutdown signal: a cancellation token and a Stop method.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    using System;
    using System.Threading;

    public interface IWebAppShutdown : IDisposable
    {
        CancellationToken Token { get; }

        void Stop();
    }
}
