using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Asks the cloud for work every Interval while the connector is registered, and hands each
    /// work item to the IWorkHandler registered for its WorkType. At most WorkLimit items are in
    /// hand at once. Work of a type no handler takes is answered with a server log result.
    /// </summary>
    public class WorkRequestor : IConnectorModule, IDisposable
    {
        /// <summary>
        /// The cloud route that hands out the work queued for this connector.
        /// </summary>
        public const string WorkAddress = "/ProxyAPI/Work";

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(WorkRequestor));

        private readonly IWorkRequestorConfig config;
        private readonly IRalvidorJsonClient ralvidorJsonClient;
        private readonly IWorkResultResponder responder;
        private readonly Dictionary<WorkType, IWorkHandler> handlers = new Dictionary<WorkType, IWorkHandler>();
        private CancellationTokenSource cancellationTokenSource;
        private int workInHand;

        public WorkRequestor(IWorkRequestorConfig config, IRalvidorJsonClient ralvidorJsonClient, IEnumerable<IWorkHandler> workHandlers, IWorkResultResponder responder)
        {
            Guard.ArgumentNotNull(config, nameof(config));
            Guard.ArgumentNotNull(ralvidorJsonClient, nameof(ralvidorJsonClient));
            Guard.ArgumentNotNull(workHandlers, nameof(workHandlers));
            Guard.ArgumentNotNull(responder, nameof(responder));
            this.config = config;
            this.ralvidorJsonClient = ralvidorJsonClient;
            this.responder = responder;

            // The first handler registered for a work type takes it.
            foreach (var handler in workHandlers)
            {
                if (!this.handlers.ContainsKey(handler.WorkType))
                {
                    this.handlers.Add(handler.WorkType, handler);
                }
            }
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            this.cancellationTokenSource = new CancellationTokenSource();
            Status = ConnectorModuleStatus.Starting;
            Tracer.InfoMsg("WorkRequestor starting with handlers for: " + string.Join(", ", this.handlers.Keys));
            return RequestWorkAsync(this.cancellationTokenSource.Token).ContinueWith(t =>
            {
                Status = ConnectorModuleStatus.Stopped;
                Tracer.InfoMsg("WorkRequestor Stopped.");
            });
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping WorkRequestor");
            try
            {
                Status = ConnectorModuleStatus.Stopping;
                this.cancellationTokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("WorkRequestor encountered an error during shutdown.", ex);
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

        private async Task RequestWorkAsync(CancellationToken token)
        {
            await Task.Delay(this.config.StartupDelay, token);
            Status = ConnectorModuleStatus.Running;

            while (!token.IsCancellationRequested)
            {
                TimeSpan wait = this.config.Interval;
                if (this.config.IsRegistered)
                {
                    try
                    {
                        await AskForWorkAsync(token);
                    }
                    catch (RalvidorJsonClientException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The cloud no longer knows this connector's id.
                        Tracer.WarningMsg("The cloud did not recognize the connector while asking for work; unregistering.", ex);
                        this.config.Unregister();
                    }
                    catch (Exception ex) when (!token.IsCancellationRequested)
                    {
                        Tracer.WarningMsg("Asking the cloud for work failed.", ex);
                        wait = this.config.RequestBackOffValue;
                    }
                }

                await Task.Delay(wait, token);
            }
        }

        /// <summary>
        /// Asks for as much work as the limit leaves room for, and starts each item.
        /// </summary>
        internal async Task AskForWorkAsync(CancellationToken token)
        {
            int room = this.config.WorkLimit - Volatile.Read(ref this.workInHand);
            if (room <= 0)
            {
                Tracer.DebugMsg("WorkRequestor: the work limit is reached; not asking for work.");
                return;
            }

            var workList = await this.ralvidorJsonClient.GetAsync<List<Work>>(WorkAddress + "?limit=" + room);
            if (workList == null)
            {
                return;
            }

            Tracer.InfoMsg("WorkRequestor received {0} work item(s).", null, workList.Count);
            foreach (var work in workList.Where(w => w != null))
            {
                Status = ConnectorModuleStatus.Working;
                Interlocked.Increment(ref this.workInHand);
                var task = HandleWorkAsync(work, token);
            }
        }

        private async Task HandleWorkAsync(Work work, CancellationToken token)
        {
            try
            {
                IWorkHandler handler;
                if (!this.handlers.TryGetValue(work.WorkType, out handler))
                {
                    Tracer.WarningMsg("No work handler takes work type " + work.WorkType);
                    var message = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse(
                        "UnknownWorkType", "No work handler takes work type " + work.WorkType + ".");
                    await this.responder.PostResult(new WorkResult("wr.server_log_msg.default", work.CorrelationData, message));
                    return;
                }

                await Task.Run(() => handler.HandleAsync(work, token), token);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Work of type " + work.WorkType + " failed.", ex);
            }
            finally
            {
                if (Interlocked.Decrement(ref this.workInHand) == 0 && Status == ConnectorModuleStatus.Working)
                {
                    Status = ConnectorModuleStatus.Running;
                }
            }
        }
    }
}
