// Stand-in for SignalR's MapSignalR: the hubs are served at /signalr on the web app (negotiate and the long
// polling transport, see HubDispatcher); other paths pass on to the next middleware.
using System;
using Microsoft.AspNet.SignalR.Hubs;

namespace Owin
{
    public static class OwinExtensions
    {
        public static IAppBuilder MapSignalR(this IAppBuilder builder)
        {
            return builder.Use((context, next) => context.Request.Path.StartsWith("/signalr/", StringComparison.OrdinalIgnoreCase) ? HubDispatcher.ProcessRequest(context) : next());
        }
    }
}
