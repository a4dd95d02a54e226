/*
 * Registers the web app's configuration once per container and the web app itself as transient.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions
{
    using Unity;
    using Unity.Extension;
    using Unity.Lifetime;
    using Web;

    public class WebContainerExtension : UnityContainerExtension
    {
        protected override void Initialize() 
        {
            // ContainerControlledLifetimeManager makes the container hand out a single
            // WebAppConfig for all resolves of IWebAppConfig.
            using (var containerControlledLifetimeManager = new ContainerControlledLifetimeManager())
            {
                Container.RegisterType<IWebAppConfig, WebAppConfig>(containerControlledLifetimeManager);
            }

            // No lifetime manager is given here, so each resolve creates a new JamcMonitorWebApp.
            Container.RegisterType<IJamcMonitorWebApp, JamcMonitorWebApp>();
        }
    }
}
