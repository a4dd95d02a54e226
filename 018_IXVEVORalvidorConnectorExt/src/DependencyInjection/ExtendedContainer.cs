namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using IXVEVO.Ralvidor.Common.DependencyInjection;
    using IXVEVO.Ralvidor.Connector.Base.DependencyInjection;

    /// <summary>
    /// Extended container.
    /// </summary>
    public class ExtendedContainer : BaseContainer
    {
        /// <summary>
        /// Adds default modules.
        /// </summary>
        public override void AddDefaultModules()
        {
            this.AddModule(new ExtendedProxyContainerModule());
            this.AddModule(new CompositeSnmpContainerModule());
            this.AddModule(new DiagnosticTestContainerModule());
            this.AddModule(new BaseProxyContainerModule());
        }
    }
}
