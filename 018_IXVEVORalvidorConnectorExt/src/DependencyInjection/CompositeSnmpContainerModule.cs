namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using IXVEVO.Ralvidor.Common.DependencyInjection;

    /// <summary>
    /// Composite SNMP container module.
    /// </summary>
    public class CompositeSnmpContainerModule : IContainerModule
    {
        /// <summary>
        /// Gets composite SNMP container extension.
        /// </summary>
        public Unity.Extension.UnityContainerExtension Extension { get; } = new CompositeSnmpContainerExtension();
    }
}
