/*
 * Defines the monitor's container by listing its default modules, each of which supplies one Unity
 * extension of registrations.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection
{
    using Common.DependencyInjection;
    using DependencyInjection.ContainerModules;

    public class MonitorContainer : BaseContainer
    {
        /// <summary>
        /// If a module is left out of this list, its extension's registrations are missing from the
        /// default set.
        /// </summary>
        public override void AddDefaultModules()
        {
            AddModule(new FileContainerModule());
            AddModule(new WebContainerModule());
            AddModule(new MonitorContainerModule());
            AddModule(new X509ContainerModule());
            AddModule(new CertificateContainerModule());
            AddModule(new UpgradeContainerModule());
            AddModule(new ConnectorRestartModule());
        }
    }
}
