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
        public Microsoft.Practices.Unity.UnityContainerExtension Extension { get; } = new CompositeSnmpContainerExtension();
    }
}
