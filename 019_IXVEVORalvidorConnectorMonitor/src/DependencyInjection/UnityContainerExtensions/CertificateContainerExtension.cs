/*
 * Maps each certificate-handling interface to its concrete class in the Unity container, covering
 * storage, keys, signing requests, installation, requesting, name resolution and validation.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions
{
    using Unity;
    using Unity.Extension;
    using Certificate;

    public class CertificateContainerExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // No lifetime manager is given, so each mapping is transient and every resolve
            // constructs a new instance. Keys come from BouncyKeyProvider, and names come from the
            // network resolvers.
            Container.RegisterType<ICertificateStore, CertificateStore>()
                .RegisterType<IKeyRepository, KeyRepository>()
                .RegisterType<IKeyProvider, BouncyKeyProvider>()
                .RegisterType<ICertificateSigningRequestBuilder, CertificateSigningRequestBuilder>()
                .RegisterType<ICertificateInstaller, CertificateInstaller>()
                .RegisterType<ICertificateRequestor, CertificateRequestor>()
                .RegisterType<ICommonNameResolver, NetworkCommonNameResolver>()
                .RegisterType<ISubjectAlternativeNamesResolver, NetworkSubjectAlternativeNamesResolver>()
                .RegisterType<ICertificateValidator, CertificateValidator>();
        }
    }
}
