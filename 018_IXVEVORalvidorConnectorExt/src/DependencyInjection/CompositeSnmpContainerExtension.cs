namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
    using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite;
    using Unity;
    using Unity.Extension;

    /// <summary>
    /// Composite SNMP container extension.
    /// </summary>
    public class CompositeSnmpContainerExtension : UnityContainerExtension
    {
        /// <summary>
        /// Initialize.
        /// </summary>
        protected override void Initialize()
        {
            this.Container.RegisterType<ICompositeSnmp, CompositeSnmp>();
        }
    }
}
