/*
 * Maps the X509 certificate and chain factory interfaces to their concrete factories, transient by
 * default, so each resolve yields a new factory.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions
{
    using Unity;
    using Unity.Extension;
    using Certificate.X509;

    public class X509ContainerExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<IX509CertificateFactory, X509CertificateFactory>()
                .RegisterType<IX509ChainFactory, X509ChainFactory>();
        }
    }
}
