/*
 * Returns a new MonitorContainer on every call, so each caller gets its own instance.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection
{
    using Common.DependencyInjection;

    public class MonitorContainerFactory : IMonitorContainerFactory
    {
        public IContainer CreateMonitorContainer()
        {
            return new MonitorContainer();
        }
    }
}
