namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
    using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite;
    using Unity;
    using Unity.Extension;
    using Unity.Injection;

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
            // The public constructor: Unity 5 would also take the internal one, whose argument is this same mapping.
            this.Container.RegisterType<ICompositeSnmp, CompositeSnmp>(new InjectionConstructor());
        }
    }
}
