namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using IXVEVO.IndependentDiscovery;
    using Unity;
    using Unity.Extension;

    /// <summary>
    /// Discovery container extension.
    /// </summary>
    public class DiscoveryContainerExtension : UnityContainerExtension
    {
        /// <summary>
        /// Initialize.
        /// </summary>
        protected override void Initialize()
        {
            // This is the default, unnamed mapping with Unity's default transient lifetime, so
            // each resolve builds a new DiscoveryFacade.
            this.Container.RegisterType<IDiscoveryFacade, DiscoveryFacade>();
        }
    }
}
