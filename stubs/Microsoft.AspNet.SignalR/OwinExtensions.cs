// Stand-in for SignalR's MapSignalR: the in-process hub host has no network transport, so nothing
// is added to the web app; clients connect through HubConnections.

namespace Owin
{
    public static class OwinExtensions
    {
        public static IAppBuilder MapSignalR(this IAppBuilder builder)
        {
            return builder;
        }
    }
}
