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
            // DiagnosticTest resolves, while it registers, diagnostics built on ExtendedProxy's types.
            this.AddModule(new DiagnosticTestContainerModule());
            this.AddModule(new ExtendedProxyContainerModule());
            this.AddModule(new CompositeSnmpContainerModule());
            // This override does not call the base method, so only modules listed here are loaded.
            // The base proxy module has to stay in this list.
            this.AddModule(new BaseProxyContainerModule());
        }
    }
}
