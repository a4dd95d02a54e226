// Stand-in for Katana's WebApp: builds the app with the given startup and serves it with an
// HttpListener on the start options' URLs until the returned object is disposed.
using System;
using Microsoft.Owin.Builder;
using Microsoft.Owin.Host.HttpListener;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        public static IDisposable Start(StartOptions options, Action<IAppBuilder> startup)
        {
            var server = new OwinHttpListener();
            var builder = new AppBuilder();
            builder.Properties[typeof(OwinHttpListener).FullName] = server;
            startup(builder);
            server.Start(options.Urls, builder.Build());
            return server;
        }
    }
}
