namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using IXVEVO.Ralvidor.Common.DependencyInjection;

    /// <summary>
    /// Diagnostic Test plugin container module.
    /// </summary>
    public class DiagnosticTestContainerModule : IContainerModule
    {
        /// <summary>
        /// Gets diagnostic test container extension.
        /// </summary>
        public Unity.Extension.UnityContainerExtension Extension { get; } = new DiagnosticTestContainerExtension();
    }
}
