namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions
{
    using Microsoft.Practices.Unity;
    using HttpConfiguration;
    using Settings;

    public class MonitorContainerExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // Qualified as Settings.Settings because the class has the same name as its namespace.
            // Both registrations are transient.
            Container.RegisterType<ISettings, Settings.Settings>()
                .RegisterType<ITlsPortAssociator, TlsPortAssociator>();
        }
    }
}
