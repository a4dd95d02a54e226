namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using IXVEVO.Ralvidor.Common.DependencyInjection;

    /// <summary>
    /// Discovery container module.
    /// </summary>
    public class DiscoveryContainerModule : IContainerModule
    {
        /// <summary>
        /// Gets discovery container extension.
        /// </summary>
        public Microsoft.Practices.Unity.UnityContainerExtension Extension { get; } = new DiscoveryContainerExtension();
    }
}
