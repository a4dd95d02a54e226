/*
 * Pairs the module with a FileContainerExtension, which maps file, directory, path and environment
 * interfaces to wrappers.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.ContainerModules
{
    using Unity.Extension;
    using UnityContainerExtensions;
    using Common.DependencyInjection;

    public class FileContainerModule:IContainerModule
    {
        public UnityContainerExtension Extension { get;} = new FileContainerExtension();
    }
}
