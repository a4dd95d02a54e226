/*
 * Supplies a CertificateContainerExtension as this module's extension, so adding the module brings
 * in the certificate-related service registrations.
 */
using Unity.Extension;
using IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions;
using IXVEVO.Ralvidor.Common.DependencyInjection;

namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.ContainerModules
{
    public class CertificateContainerModule : IContainerModule
    {
        public UnityContainerExtension Extension { get; } = new CertificateContainerExtension();
    }
}
