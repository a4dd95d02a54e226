using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Posts work results to the cloud. A result is posted as soon as it is given; one that cannot
    /// be posted (not registered yet, or the cloud did not take it) waits in an in-memory queue of
    /// at most MaxQueueDepth results, the oldest dropped first. Every Delay the queue is sent in
    /// batches of at most WorkResultLimit, each batch tried up to Retries times, RetryDelay apart.
    /// </summary>
    public class WorkResultResponder : IWorkResultResponder, IDisposable
    {
        /// <summary>
        /// The cloud route that takes a list of work results.
        /// </summary>
        public const string WorkResultsAddress = "/ProxyAPI/WorkResults";

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(WorkResultResponder));

        private readonly IWorkResultResponderConfig config;
        private readonly IRalvidorJsonClient ralvidorJsonClient;
        private readonly ICloudProxyData cloudProxyData;
        private readonly ConcurrentQueue<WorkResult> queue = new ConcurrentQueue<WorkResult>();
        private CancellationTokenSource cancellationTokenSource;

        public WorkResultResponder(IWorkResultResponderConfig config, IRalvidorJsonClient ralvidorJsonClient, ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(config, nameof(config));
            Guard.ArgumentNotNull(ralvidorJsonClient, nameof(ralvidorJsonClient));
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            this.config = config;
            this.ralvidorJsonClient = ralvidorJsonClient;
            this.cloudProxyData = cloudProxyData;
        }

        public ConnectorModuleStatus Status { get; private set; }

        /// <summary>
        /// Gets the number of results waiting to be posted.
        /// </summary>
        public int QueuedCount
        {
            get { return this.queue.Count; }
        }

        public async Task PostResult(WorkResult workResult)
        {
            Guard.ArgumentNotNull(workResult, nameof(workResult));

            if (this.cloudProxyData.IsRegistered && await TrySendAsync(new List<WorkResult> { workResult }))
            {
                return;
            }

            Enqueue(workResult);
        }

        public Task StartAsync()
        {
            this.cancellationTokenSource = new CancellationTokenSource();
            Status = ConnectorModuleStatus.Running;
            return SendQueuedAsync(this.cancellationTokenSource.Token).ContinueWith(t =>
            {
                Status = ConnectorModuleStatus.Stopped;
                Tracer.InfoMsg("WorkResultResponder Stopped.");
            });
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping WorkResultResponder");
            try
            {
                Status = ConnectorModuleStatus.Stopping;
                this.cancellationTokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("WorkResultResponder encountered an error during shutdown.", ex);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.cancellationTokenSource != null)
            {
                Stop();
                this.cancellationTokenSource.Dispose();
                this.cancellationTokenSource = null;
            }
        }

        private void Enqueue(WorkResult workResult)
        {
            this.queue.Enqueue(workResult);
            WorkResult dropped;
            while (this.queue.Count > this.config.MaxQueueDepth && this.queue.TryDequeue(out dropped))
            {
                Tracer.WarningMsg("WorkResultResponder queue is full; dropped a result of work type " + dropped.WorkType);
            }
        }

        private async Task SendQueuedAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(this.config.Delay, token);
                if (!this.cloudProxyData.IsRegistered)
                {
                    continue;
                }

                while (!this.queue.IsEmpty && !token.IsCancellationRequested)
                {
                    var batch = new List<WorkResult>();
                    WorkResult result;
                    while (batch.Count < this.config.WorkResultLimit && this.queue.TryDequeue(out result))
                    {
                        batch.Add(result);
                    }

                    bool sent = false;
                    for (int attempt = 0; attempt < this.config.Retries && !sent; attempt++)
                    {
                        if (attempt > 0)
                        {
                            await Task.Delay(this.config.RetryDelay, token);
                        }

                        sent = await TrySendAsync(batch);
                    }

                    if (!sent)
                    {
                        Tracer.ErrorMsg("WorkResultResponder gave up on {0} work result(s) after {1} tries.", null, batch.Count, this.config.Retries);
                    }
                }
            }
        }

        private async Task<bool> TrySendAsync(List<WorkResult> results)
        {
            try
            {
                await this.ralvidorJsonClient.PostAsync<IEnumerable<WorkResult>>(WorkResultsAddress, results);
                return true;
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("Posting " + results.Count + " work result(s) to the cloud failed.", ex);
                return false;
            }
        }
    }
}
