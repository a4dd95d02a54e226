namespace IXVEVO.Ralvidor.Connector.Base.Web.External
{
    using System;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Web.Http.Dependencies;
    using Microsoft.AspNet.SignalR;
    using Microsoft.AspNet.SignalR.Hubs;
    using Microsoft.Owin.Hosting;
    using Common.Diagnostic;
    using Common.Utility;
    using Owin;
    using SDA;

    public class WebApi : IConnectorModule, IDisposable
    {
        private readonly IWebApiConfig apiConfig;
        private readonly IWebApiShutdown shutdown;
        private IDisposable app;
        private TaskCompletionSource<bool> taskCompletionSource;

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(WebApi));

        public WebApi(IWebApiConfig apiConfig, IWebApiShutdown shutdown)
        {
            this.apiConfig = apiConfig;
            this.shutdown = shutdown;
            taskCompletionSource = new TaskCompletionSource<bool>("WebApi");
        }

        public ConnectorModuleStatus Status { get; private set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Task StartAsync()
        {
            Status = ConnectorModuleStatus.Starting;
            try
            {
                app = WebApp.Start(CreateStartOptions(), OnStartup);
                Status = ConnectorModuleStatus.Running;
            }
            catch (Exception e)
            {
                Status = ConnectorModuleStatus.Stopped;
                Tracer.CriticalMsg("Exception thrown while starting External Web Api.", e);
                // A startup failure faults the returned task instead of being thrown from
                // StartAsync.
                taskCompletionSource.SetException(e);
            }
            // The returned task completes only when Stop sets the result or startup failed. The
            // continuation then marks the module Stopped, and GetResult rethrows the startup
            // exception to the caller.
            return taskCompletionSource.Task.ContinueWith(t =>
            {
                Status = ConnectorModuleStatus.Stopped;
                Tracer.InfoMsg("External WebApi Stopped.");
                t.GetAwaiter().GetResult();
            });
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping External Web Api.");
            try
            {
                Status = ConnectorModuleStatus.Stopping;
                shutdown?.Stop();

                if (app != null)
                {
                    app.Dispose();
                    app = null;
                }

                if (taskCompletionSource == null)
                {
                    return;
                }
                var task = taskCompletionSource.Task;
                if (task != null && !task.IsCompleted)
                {
                    // Completes the task only once. Clearing the field makes a later Stop return
                    // early at the null check.
                    taskCompletionSource.SetResult(true);
                    taskCompletionSource = null;
                }
            }
            catch (Exception ex)
            {
                // Stop never throws. Failures are only logged.
                Tracer.WarningMsg("External WebApI experienced an error. We may not stop correctly.", ex);
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            // Stop is skipped when the module already reports Stopped, such as after the
            // StartAsync continuation has run.
            if (!disposing || Status == ConnectorModuleStatus.Stopped)
            {
                return;
            }
            Stop();
        }

        protected void OnStartup(IAppBuilder appBuilder)
        {
            Guard.ArgumentNotNull(appBuilder, nameof(appBuilder));

            HttpConfiguration config = ResolverHelpers.CreateTypedConfiguration<BaseExternalController>();
            {
                config.DependencyResolver = new DependencyResolver(apiConfig.Container);
                config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Never;

                // GlobalHost is process-wide, so this activator applies to every SignalR hub in
                // the process.
                GlobalHost.DependencyResolver.Register(typeof(IHubActivator), () => new MainHubActivator(apiConfig.Container));

                appBuilder.MapSignalR();

                // Null removes the size limit on incoming WebSocket messages.
                GlobalHost.Configuration.MaxIncomingWebSocketMessageSize = null;
                // DisconnectTimeout is set before KeepAlive because setting it in SignalR resets
                // KeepAlive to a third of its value. KeepAlive must stay at or below that third: 5
                // seconds against 20.
                GlobalHost.Configuration.DisconnectTimeout = new TimeSpan(0, 1, 0);
                GlobalHost.Configuration.TransportConnectTimeout = new TimeSpan(0, 1, 0);
                GlobalHost.Configuration.KeepAlive = new TimeSpan(0, 0, 5);

                appBuilder.UseWebApi(config);
            }
        }

        private string AddUrl()
        {
            string localDirectory = DirectoryFinder.GetDynamicConfigDirectory("Local.txt");
            // A Local.txt file in the dynamic config directory switches the listener to plain
            // HTTP; otherwise it uses HTTPS. The "*" host binds every host name on the port.
            if (System.IO.File.Exists(localDirectory))
            {
                return "http://*:" + apiConfig.WebApiPort;
            }
            return "https://*:" + apiConfig.WebApiPort;
        }

        private StartOptions CreateStartOptions()
        {
            StartOptions options = new StartOptions { ServerFactory = "Microsoft.Owin.Host.HttpListener" };
            options.Urls.Add(AddUrl());
            return options;
        }
    }

    public class WebApiShutdown : IWebApiShutdown, IDisposable
    {
        private System.Threading.CancellationTokenSource cancellationTokenSource = new System.Threading.CancellationTokenSource();

        public WebApiShutdown()
        {
            this.Token = this.cancellationTokenSource.Token;
        }

        public System.Threading.CancellationToken Token { get; private set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Stop()
        {
            this.cancellationTokenSource?.Cancel();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || this.cancellationTokenSource == null)
            {
                return;
            }
            this.cancellationTokenSource.Dispose();
            this.cancellationTokenSource = null;
        }
    }
}
