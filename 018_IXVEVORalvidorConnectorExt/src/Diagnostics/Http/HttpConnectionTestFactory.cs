/*
 * Builds HttpConnectionTest instances for the test registry. CanCreate accepts only the exact name
 * HttpConnection, and each Create call returns a new test that shares the two injected factories.
 */
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    public class HttpConnectionTestFactory : IDiagnosticTestFactory
    {
        private readonly ISslStreamValidatorFactory sslStreamValidatorFactory;
        private readonly IHttpWebClientFactory webClientFactory;

        public HttpConnectionTestFactory(ISslStreamValidatorFactory sslStreamValidatorFactory, IHttpWebClientFactory webClientFactory)
        {
            this.sslStreamValidatorFactory = sslStreamValidatorFactory;
            this.webClientFactory = webClientFactory;
        }

        public bool CanCreate(string name)
        {
            // An ordinal, case-sensitive comparison, so a differently cased name or null returns
            // false.
            return string.Equals(name, HttpConnectionTest.Name);
        }

        public DeviceDiagnosticTest Create()
        {
            return HttpConnectionTest.Create(sslStreamValidatorFactory, webClientFactory);
        }
    }
}
