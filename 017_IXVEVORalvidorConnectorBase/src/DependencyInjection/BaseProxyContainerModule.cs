/*
 * Hands out a single BaseProxyContainerExtension, created with the module, through the Extension
 * property; every read returns that same instance.
 */
namespace IXVEVO.Ralvidor.Connector.Base.DependencyInjection
{
    using Common.DependencyInjection;
    using Unity.Extension;

    public class BaseProxyContainerModule : IContainerModule
    {
        private UnityContainerExtension extension = new BaseProxyContainerExtension();

        public UnityContainerExtension Extension
        {
            get { return this.extension; }
        }
    }
}
