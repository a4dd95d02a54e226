using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Http;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base.Web.External;
using IXVEVO.Ralvidor.Connector.WebUI;
using Microsoft.Owin.Host.HttpListener;
using Microsoft.Owin.Hosting;
using Microsoft.Owin.StaticFiles;
using Microsoft.Owin.StaticFiles.Infrastructure;
using Newtonsoft.Json.Serialization;
using Owin;
using Swashbuckle.Application;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Connector module that hosts the local API and web UI. Status moves through Starting,
    /// Running, Stopping and Stopped.
    /// </summary>
    public class WebApp : IConnectorModule, IDisposable
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(WebApp));

        private readonly IWebAppConfig appConfig;
        private readonly ICloudProxyData cloudProxyData;
        private IDisposable app;
        private readonly IWebAppShutdown shutdown;

        /// <summary>
        /// Awaitable task that can be stopped properly.
        /// </summary>
		private System.Threading.Tasks.TaskCompletionSource<bool> taskCompletionSource;

        /// <summary>
        /// Maximum number of concurrent requests enforced by WebApp
        /// </summary>
        public const int MaxRequests = 50;

        /// <summary>
        /// Maximum number of outstanding asynchronous accepts enforced by WebApp
        /// </summary>
        public const int MaxAccepts = 5;

        /// <summary>
        /// Maximum number of requests kept in the queue waiting for processing, if more than this number of requests are
        /// recieved the requests are rejected with 503 Server Too Busy Error
        /// </summary>
        public const int MaxRequestQueueLength = 50;

        /// <summary>
        /// Constructor for Web App.
        /// </summary>
        /// <param name="appConfig">Config for the current WebApp.</param>
        /// <param name="shutdown">For forcing SignalR to shutdown</param>
        /// <param name="cloudProxyData">Cloud proxy data used for host validation and extended API access</param>
        public WebApp(IWebAppConfig appConfig, IWebAppShutdown shutdown, ICloudProxyData cloudProxyData)
        {
            this.appConfig = appConfig;
            this.shutdown = shutdown;
            this.cloudProxyData = cloudProxyData;
            this.taskCompletionSource = new System.Threading.Tasks.TaskCompletionSource<bool>("WebApp");
        }
        /// <summary>
        /// Starts the web ui and API surface.
        /// </summary>
        /// <returns></returns>
        public System.Threading.Tasks.Task StartAsync()
        {
            Status = ConnectorModuleStatus.Starting;
            int retry = 0;
            Exception ex = null;
            // At most five start attempts, made back to back; the loop ends as soon as one attempt
            // reaches Running.
            while (Status != ConnectorModuleStatus.Running && retry < 5)
            {
                try
                {
                    this.app = Microsoft.Owin.Hosting.WebApp.Start(this.CreateStartOptions(), this.OnStartup);
                    // The static hooks are assigned only after the server has started; from then
                    // on the attributes call back into this instance on each request.
                    RequireApiKeyAttribute.ValidateApiKey = ValidateApiKey;
                    ExtendedFMXAttribute.CustomerSettingAccess = ExtendedFMXCustomerSettingAccess;
                    Status = ConnectorModuleStatus.Running;
                }
                catch (Exception e)
                {
                    Status = ConnectorModuleStatus.Starting;
                    if (this.shutdown != null && retry >= 4)
                    {
                        // Cancels the shared shutdown token; its source is never recreated, so this
                        // is done only after the last attempt has failed.
                        this.shutdown.Stop();
                    }
                    // Releases whatever this attempt left bound, so the next attempt can listen on
                    // the same URLs.
                    if (this.app != null)
                    {
                        this.app.Dispose();
                        this.app = null;
                    }
                    Tracer.CriticalMsg("Exception thrown while starting Web UI.", e);
                    ex = e;
                    retry++;
                }
            }
            // After five failures the task is faulted with the last exception, and Status ends as
            // Stopped.
            if (retry >= 5)
            {
                Tracer.FatalMsg("Exception was thrown while starting the Web UI. The rest of JAMC might continue to operate normally but the UI will not work. Restarting JAMC could fix this problem.");
                Status = ConnectorModuleStatus.Stopped;
                taskCompletionSource.SetException(ex);
            }
            // The continuation runs whether Stop sets the result or startup faulted the source.
            // The returned task is the continuation, so it completes normally and does not carry
            // the start exception; a failed start shows only in Status and the log.
            return this.taskCompletionSource.Task.ContinueWith((t) =>
            {
                Status = ConnectorModuleStatus.Stopped;
                Tracer.InfoMsg("WebApp Stopped.");
            });
        }

        #region Overridable Members
        /// <summary>
        /// Handles starting the local web server.
        /// </summary>
        /// <param name="appBuilder"></param>
        protected void OnStartup(IAppBuilder appBuilder)
        {
            Guard.ArgumentNotNull(appBuilder, nameof(appBuilder));
            FileServerOptions fileServerOptions;
            OwinHttpListener server;
            /////////////////////////////////////////////////////////////////////////////////////////////
            // API /////////////////////////////////////////////////////////////////////////////////////
            HttpConfiguration config = ResolverHelpers.CreateTypedConfiguration<BaseInternalController>();
            {
                //We only want the host check when windows is on 
                if(! OSPlatform.IsDocker()) {
                    // The host check is added only outside Docker, where the listener keeps its
                    // configured host names instead of wildcards.
                    config.Filters.Add(new ValidateRequestHostFilter(cloudProxyData.WebUIUrls));
                }


                //////////////////////////////////////////////////////////////////////////
                //SetDependencyResolver
                config.DependencyResolver = new DependencyResolver(appConfig.Container);
                //////////////////////////////////////////////////////////////////////////
                //Set responseBody accept type to Json or Text media formatter
                config.Formatters.Remove(config.Formatters.XmlFormatter);
                // JSON property names are written in camelCase.
                config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                config.Formatters.Add(new TextMediaTypeFormatter());
                config.Formatters.Add(new OctetStreamMediaTypeFormatter());
                //////////////////////////////////////////////////////////////////////////
                //Add Exception to GlobalException filter
                config.Filters.Add(new StatusCodeExceptionFilter());
                config.Filters.Add(new TraceFailureFilter());
                config.Filters.Add(new EnumerableFilter());
                config.Filters.Add(new RequireAllowAccessAttributeFilter());
                config.Filters.Add(new CacheControlActionFilter());
                // Exception details are never sent to clients.
                config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Never;

                //////////////////////////////////////////////////////////////////////////
                EnableSwagger(config);

                //////////////////////////////////////////////////////////////////////////
                // Use web API on our OWIN pipeline
                appBuilder.UseWebApi(config);
            }

            //////////////////////////////////////////////////////////////////////////
            // Web Content ///////////////////////////////////////////////////////////
            fileServerOptions = new FileServerOptions
            {
                FileSystem = new IXVEVO.Ralvidor.Connector.WebUI.FileSystem(),
            };

            // Setup Web Content file types to serve
            fileServerOptions.StaticFileOptions.ContentTypeProvider = CreateContentTypeProvider();

            // Registered after UseWebApi, so it runs only for requests Web API passes on, mainly
            // the bundled UI files.
            appBuilder.Use(SetHeaders);
            appBuilder.UseFileServer(fileServerOptions);

            // Configure max connections.
            server = (OwinHttpListener)appBuilder.Properties[typeof(OwinHttpListener).FullName];

            // VJAMC keeps the listener's default limits and only logs them.
            if (Common.Utility.OSPlatform.IsVJamc())
            {
                int defaultMaxAccepts;
                int defaultMaxRequests;
                server.GetRequestProcessingLimits(out defaultMaxAccepts, out defaultMaxRequests);
                Tracer.InfoMsg($"VJAMC Using OwinHttpListener default settings: " +
                               $"maxAccepts={defaultMaxAccepts}, maxRequests={defaultMaxRequests}");
            }
            else
            {
                Tracer.InfoMsg("SetRequestProcessingLimits MaxAccepts: {0} MaxRequests: {1}", null,
                    new object[] { MaxAccepts, MaxRequests });
                // Allows 5 pending accepts and 50 concurrent requests. Up to 50 more wait in the
                // queue; beyond that, requests are rejected with 503.
                server.SetRequestProcessingLimits(maxAccepts: MaxAccepts, maxRequests: MaxRequests);
                Tracer.InfoMsg("SetRequestQueueLimit MaxRequestQueueLength: {0} ", null, new object[] { MaxRequestQueueLength });
                server.SetRequestQueueLimit(limit:MaxRequestQueueLength);
            }
        }

        /// <summary>
        /// this adds cach-control headers to every request
        /// </summary>
        /// <param name="context"></param>
        /// <param name="nextFunc"></param>
        /// <returns></returns>
        protected virtual System.Threading.Tasks.Task SetHeaders(Microsoft.Owin.IOwinContext context,
            Func<System.Threading.Tasks.Task> nextFunc)
        {
            Guard.ArgumentNotNull(context, nameof(context));
            Guard.ArgumentNotNull(nextFunc, nameof(nextFunc));

            // Headers are set before calling the next component, while the response has not
            // started.
            context.Response.Headers.Add("Cache-Control", new[] {"no-cache"});
            context.Response.Headers.Add("X-Frame-Options", new[] {"DENY"});

            return nextFunc.Invoke();
        }

        /// <summary>
        /// Stops the local web server.
        /// </summary>
        public void Stop()
        {
            Tracer.InfoMsg("Stopping WebApp.");
            try
            {
                Status = ConnectorModuleStatus.Stopping;
                if (shutdown != null) shutdown.Stop();
                if (app != null)
                {
                    app.Dispose();
                    app = null;
                }
                if (taskCompletionSource != null)
                {
                    var task = taskCompletionSource.Task;
                    if(task != null)
                        if (!task.IsCompleted)
                        {
                            taskCompletionSource.SetResult(true);
                            taskCompletionSource = null;
                        }
                }
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("WebApp experienced an error. We may not stop correctly.", e);
            }
        }
        #endregion

        public ConnectorModuleStatus Status { get; private set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Skips Stop once Status is Stopped, for example after startup gave up.
            if (disposing && Status != ConnectorModuleStatus.Stopped)
            {
                Stop();
            }
        }

        #region Static Members

        private StartOptions CreateStartOptions()
        {
            var result = new StartOptions
            {
                ServerFactory = "Microsoft.Owin.Host.HttpListener"
            };

            if(OSPlatform.IsDocker())   
            {
                Tracer.DebugMsg($"OSPlatform.IsDocker() == true"); 
                foreach (var baseUrl in this.appConfig.BaseUrls)
                {
                    var url = baseUrl;
                    url = url.Replace("127.0.0.1", "*");
                    url = url.Replace("localhost", "*");
                    Tracer.DebugMsg("Listening on URL: {0}", null, new object[] { url });
                    result.Urls.Add(url);
                }
            }
            else {
                Tracer.DebugMsg($"OSPlatform.IsDocker() == false");   
                foreach (var baseUrl in this.appConfig.BaseUrls)
                {
                    Tracer.DebugMsg("Listening on URL: {0}", null, new object[] { baseUrl });
                    result.Urls.Add(baseUrl);
                }
            }
            return result;
        }

        private static Microsoft.Owin.StaticFiles.ContentTypes.FileExtensionContentTypeProvider CreateContentTypeProvider()
        {
            var result = new Microsoft.Owin.StaticFiles.ContentTypes.FileExtensionContentTypeProvider();
            // Without this mapping the file server would not serve .json files, because it serves
            // no unknown file types.
            result.Mappings.Add(".json", "application/json");
            return result;
        }

        /// <summary>
        /// Attempt to enable swagger. This creates our /help page and exposes documentation about all our API surface.
        /// </summary>
        /// <param name="config"></param>
        private static void EnableSwagger(HttpConfiguration config)
        {
            // A Swagger failure is only logged; the API and UI still start without the help page.
            try
            {
                Tracer.DebugMsg("Attempting to enable Swagger");
                config.EnableSwagger(c =>
                {
                    c.MapType<System.Threading.Tasks.Task<IXVEVO.Ralvidor.Common.Api.Proxy.EnumerableResults<IXVEVO.Ralvidor.Common.Api.Proxy.DeviceResponse>>>(() => new Swashbuckle.Swagger.Schema() { type = "string", format = "null" });
                    c.SingleApiVersion("v1", "IXVEVO JetAdvantage Management Connector");
                    // The XML documentation files are read from the application base directory
                    // (under mono-service it has no trailing separator).
                    c.IncludeXmlComments(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IXVEVO.Ralvidor.Connector.Base.XML"));
                    c.IncludeXmlComments(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IXVEVO.Ralvidor.Connector.Ext.XML"));

                }).EnableSwaggerUi();
                Tracer.DebugMsg("Enabled Swagger");
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("Failed to enable Swagger.", e);
            }
        }

        /// <summary>
        /// A malformed key or connector GUID returns false instead of throwing. Only well-formed
        /// keys that do not match are logged.
        /// </summary>
        private bool ValidateApiKey(string apiKey)
        {
            try
            {
                var key = new ProxyApiKey(apiKey);
                var guid = Guid.Parse(appConfig.ConnectorGuid);
                var result = key.MatchesHashedKey(appConfig.HashedApiKey, guid);
                if (!result)
                {
                    Tracer.InfoMsg("Received HTTP request with invalid API key.");
                }
                return result;

            }
            catch (FormatException) { }
            catch (ArgumentException) { }

            return false;
        }

        private bool ExtendedFMXCustomerSettingAccess()
        {
            bool result = this.cloudProxyData.IsExtendedFmx;
            if (!result)
            {
                Tracer.InfoMsg($"Received HTTP request without extended API enabled.");
            }
            return result;
        }

#endregion Static Members

    }
}
