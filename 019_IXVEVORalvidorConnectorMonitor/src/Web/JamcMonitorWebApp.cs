using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Serialization;
using Owin;
using System.Web.Http;
using IXVEVO.Ralvidor.Connector.Monitor.Settings;
using System.Net.Http.Formatting;
using System.Web.Http.Filters;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    /// <summary>
    /// Web app object used by the service to manage the WebApp process.
    /// </summary>
    class JamcMonitorWebApp : IJamcMonitorWebApp
    {
        public const int DefaultMonitorPort = 12361;

        IDisposable app;
        readonly IWebAppConfig itsAppConfig;
        readonly ISettings itsSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="JamcMonitorWebApp"/> class.
        /// </summary>
        /// <param name="appConfig">The application configuration.</param>
        public JamcMonitorWebApp(IWebAppConfig appConfig, ISettings settings)
        {
            itsAppConfig = appConfig;
            itsSettings = settings;
        }

		/// <summary>
		/// This method starts the monitor web-app process.
		/// </summary>
		public void Start()
        {
            // Listens on every URL from CreateStartOptions; the handle is kept for Stop.
            app = WebApp.Start(CreateStartOptions(), Configuration);
        }

		/// <summary>
		/// This method stops the monitor web-app process.
		/// </summary>
		public void Stop()
        {
            if (app == null) return;

            app.Dispose();
            app = null;
        }

		/// <summary>
		/// This method handles the configuration of the self-hosted monitor web app.
		/// </summary>
		/// <param name="appBuilder">The object that is used to build a pipeline (Application Builder) that will handle the request and responses from the JAMCPlugin.</param>
		void Configuration(IAppBuilder appBuilder)
        {
            var config = new System.Web.Http.HttpConfiguration();
            {
                config.MapHttpAttributeRoutes();
                config.DependencyResolver = new DependencyResolver(itsAppConfig.Container);
                // Only JSON is served, with camelCase property names.
                config.Formatters.Remove(config.Formatters.XmlFormatter);
                config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                config.Filters.Add(new StatusCodeExceptionFilter());
                // Exception details are never returned to clients.
                config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Never;
                appBuilder.UseWebApi(config);
            }
        }

        StartOptions CreateStartOptions()
        {
            var options = new StartOptions { ServerFactory = "Microsoft.Owin.Host.HttpListener" };
            var port = GetMonitorPort();            
            var urlsForHttp = GetUrls(port);
            urlsForHttp.ForEach(u =>
		    {
		        options.Urls.Add(u.ToString());
		    });
            return options;
        }

		/// <summary>
		/// Gets the monitor port.
		/// </summary>
		int GetMonitorPort()
        {
            var portAsString = itsSettings.Read("MonitorPort");
            // An empty or missing MonitorPort setting uses 12361; a non-numeric value throws at
            // start.
            return (string.IsNullOrEmpty(portAsString)) ? DefaultMonitorPort : int.Parse(portAsString, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets a list of Urls that will point to localhost when it resolves to 127.0.0.1, localhost, or a configured value.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns>List of URLs.</returns>
        List<Uri> GetUrls(int port)
        {
            // 127.0.0.1 and localhost are the minimum expected hosts for the monitor service.
		    var urlsForHttp = new List<Uri>
		    {
		        new Uri($"http://127.0.0.1:{port}"),
		        new Uri($"http://localhost:{port}"),
		    };

		    var extraHost = itsSettings.Read("MonitorHost");
            try
		    {
                if (!string.IsNullOrEmpty(extraHost))
		        {
		            // A host that forms an invalid URI is dropped silently; the loopback URLs
		            // remain.
		            urlsForHttp.Add(new Uri($"http://{extraHost}:{port}"));
		        }
		    }
		    catch (Exception)
		    {
                // An invalid hostname in the configuration will not cause the monitor to crash.
		    }
		    return urlsForHttp;
		}
	}
}
