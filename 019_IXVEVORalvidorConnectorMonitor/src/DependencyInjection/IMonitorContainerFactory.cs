/*
 * Creates the dependency-injection container for the monitor.
 */
using IXVEVO.Ralvidor.Common.DependencyInjection;

namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection
{
    public interface IMonitorContainerFactory
    {
        IContainer CreateMonitorContainer();
    }
}
