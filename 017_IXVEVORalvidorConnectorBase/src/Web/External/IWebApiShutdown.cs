/*
 * Provides a disposable shutdown signal: a cancellation token and a Stop method.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Web.External
{
    using System;
    using System.Threading;

    public interface IWebApiShutdown : IDisposable
    {
        CancellationToken Token { get; }

        void Stop();
    }
}
