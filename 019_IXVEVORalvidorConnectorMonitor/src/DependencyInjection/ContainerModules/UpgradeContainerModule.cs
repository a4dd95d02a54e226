using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions;
using Unity.Extension;

namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.ContainerModules
{
    /// <summary>
    /// Supplies the Unity extension that registers the upgrade services when this module is loaded
    /// into the container.
    /// </summary>
    public class UpgradeContainerModule: IContainerModule
    {
        public UnityContainerExtension Extension { get; } = new UpgradeContainerExtension();
    }
}
