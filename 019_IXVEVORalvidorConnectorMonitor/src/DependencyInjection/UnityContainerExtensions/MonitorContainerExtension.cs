namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions
{
    using Unity;
    using Unity.Extension;
    using HttpConfiguration;
    using Settings;

    public class MonitorContainerExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // Fully qualified because the class has the same name as its namespace.
            // Both registrations are transient.
            Container.RegisterType<ISettings, global::IXVEVO.Ralvidor.Connector.Monitor.Settings.Settings>()
                .RegisterType<ITlsPortAssociator, TlsPortAssociator>();
        }
    }
}
