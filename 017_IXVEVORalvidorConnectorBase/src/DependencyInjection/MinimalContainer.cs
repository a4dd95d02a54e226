namespace IXVEVO.Ralvidor.Connector.Base.DependencyInjection
{
    using Common.DependencyInjection;

    /// <summary>
    /// Minimal container.
    /// 
    /// This container may be useful for proof of concept or basic
    /// applications but probably isn't robust enough for a real
    /// integration.
    /// </summary>
    public class MinimalContainer : BaseContainer
    {
        /// <summary>
        /// Adds only the base connector registrations, with no other modules.
        /// </summary>
        public override void AddDefaultModules()
        {            
            this.AddModule(new BaseProxyContainerModule());
        }
    }
}
