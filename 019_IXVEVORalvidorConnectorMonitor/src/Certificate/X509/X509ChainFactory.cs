/*
 * Hands out chain validators that all share one fixed list of extra certificates. The constructor
 * decodes four embedded DER resources through the certificate factory, and it does this only once.
 * Every Create call then passes that same list, together with the certificate to check, into a new
 * X509ChainWrapper.
 */
using System.Collections.Generic;
using IXVEVO.Ralvidor.Connector.Monitor.Properties;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509
{
    internal class X509ChainFactory : IX509ChainFactory
    {
        /// <summary>
        /// X509ChainWrapper accepts only these certificates above the leaf, so adding or removing
        /// one here changes which chains pass.
        /// </summary>
        private readonly List<IX509Certificate> itsExtraCertificates;

        public X509ChainFactory(IX509CertificateFactory certificateFactory)
        {
            itsExtraCertificates = new List<IX509Certificate>
            {
                certificateFactory.CreateFromBytes(Resources.HPDeviceActivationCA1),
                certificateFactory.CreateFromBytes(Resources.HPJAManagementRootCA),
                certificateFactory.CreateFromBytes(Resources.Dev_Int),
                certificateFactory.CreateFromBytes(Resources.Dev_Root)
            };
        }

        public IX509Chain Create(IX509Certificate certificate)
        {
            return new X509ChainWrapper(certificate, itsExtraCertificates);
        }
    }
}
