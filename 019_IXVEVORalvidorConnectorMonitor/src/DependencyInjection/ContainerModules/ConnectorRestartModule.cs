/*
 * Exposes a ConnectorRestartContainerExtension as the module's extension, which carries the
 * service-controller wrapper registration into any container that adds the module.
 */
using Unity.Extension;
using IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions;
using IXVEVO.Ralvidor.Common.DependencyInjection;

namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.ContainerModules
{
    public class ConnectorRestartModule : IContainerModule
    {
        public UnityContainerExtension Extension { get; } = new ConnectorRestartContainerExtension();
    }
}
