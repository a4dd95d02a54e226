/*
 * Registers ServiceControllerWrapper as the transient implementation of IServiceControllerWrapper
 * when this extension is added to a Unity container.
 */
using Unity;
using Unity.Extension;
using IXVEVO.Ralvidor.Connector.Monitor.Web;

namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions
{
    public class ConnectorRestartContainerExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<IServiceControllerWrapper, ServiceControllerWrapper>();
        }
    }

}
