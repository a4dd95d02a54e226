/*
 * Shared base for the certificate controllers: it holds the certificate validator and TLS port
 * associator, and reads the connector TLS port from settings once, at construction.
 */
using System.Globalization;
using IXVEVO.Ralvidor.Connector.Monitor.Certificate;
using IXVEVO.Ralvidor.Connector.Monitor.Settings;
using IXVEVO.Ralvidor.Connector.Monitor.HttpConfiguration;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public abstract class CertificateControllerBase: MonitorControllerBase
    {
        /// <summary>
        /// Used when the JamcPort setting is missing or empty.
        /// </summary>
        const int DefaultJamcPort = 12351;

        protected CertificateControllerBase(ICertificateValidator certificateValidator, ISettings settings, ITlsPortAssociator tlsPortAssociator)
        {
            CertificateValidator = certificateValidator;
            JamcPort = GetJamcPort(settings);
            TlsPortAssociator = tlsPortAssociator;
        }

        protected ICertificateValidator CertificateValidator { get; private set; }
        protected int JamcPort { get; private set; }
        protected ITlsPortAssociator TlsPortAssociator { get; private set; }

        static int GetJamcPort(ISettings settings)
        {
            var portAsString = settings.Read("JamcPort");
            // Parsed with the invariant culture so digits read the same on any locale. A
            // non-numeric value makes int.Parse throw, so the controller cannot be constructed.
            return (string.IsNullOrEmpty(portAsString)) ? DefaultJamcPort : int.Parse(portAsString, CultureInfo.InvariantCulture);
        }
    }
}
