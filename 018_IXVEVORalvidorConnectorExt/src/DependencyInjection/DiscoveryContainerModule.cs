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
        public Unity.Extension.UnityContainerExtension Extension { get; } = new DiscoveryContainerExtension();
    }
}
