/*
 * Supplies HttpExternalTest instances: CanCreate matches only the exact name HttpExternal, and
 * each Create returns a new test that uses the one injected web client factory.
 */
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    public class HttpExternalTestFactory : IDiagnosticTestFactory
    {
        private readonly IHttpWebClientFactory webClientFactory;

        public HttpExternalTestFactory(IHttpWebClientFactory webClientFactory)
        {
            this.webClientFactory = webClientFactory;
        }

        public bool CanCreate(string name)
        {
            // Ordinal and case-sensitive match.
            return string.Equals(name, HttpExternalTest.Name);
        }

        public DeviceDiagnosticTest Create()
        {
            return HttpExternalTest.Create(webClientFactory);
        }
    }
}
