// Stand-in for SignalR's GlobalHost: the process-wide resolver (where the hub activator is
// registered), the connection settings and the connection manager.
namespace Microsoft.AspNet.SignalR
{
    public static class GlobalHost
    {
        public static DefaultDependencyResolver DependencyResolver { get; } = new DefaultDependencyResolver();

        public static ConfigurationManager Configuration { get; } = new ConfigurationManager();

        public static Infrastructure.IConnectionManager ConnectionManager { get; } = new Infrastructure.ConnectionManager();
    }
}
