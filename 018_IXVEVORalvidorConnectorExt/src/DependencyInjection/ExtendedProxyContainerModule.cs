namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using IXVEVO.Ralvidor.Common.DependencyInjection;

    /// <summary>
    /// Extended proxy container module.
    /// </summary>
    public class ExtendedProxyContainerModule : IContainerModule
    {
        /// <summary>
        /// Gets extended container extension.
        /// </summary>
        public Unity.Extension.UnityContainerExtension Extension { get; } = new ExtendedProxyContainerExtension();
    }
}
