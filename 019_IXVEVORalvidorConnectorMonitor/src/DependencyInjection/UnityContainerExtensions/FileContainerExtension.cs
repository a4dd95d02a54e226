/*
 * Binds the directory, environment, file and path interfaces to wrapper classes. No lifetime
 * manager is passed, so each resolve creates a new wrapper.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions
{
    using Unity;
    using Unity.Extension;
    using Common.Utility;
    using File;

    public class FileContainerExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<IDirectory, DirectoryWrapper>()
                      .RegisterType<IEnvironment, EnvironmentWrapper>()
                      .RegisterType<IFile, FileWrapper>()
                      .RegisterType<IPath, PathWrapper>();
        }
    }
}
