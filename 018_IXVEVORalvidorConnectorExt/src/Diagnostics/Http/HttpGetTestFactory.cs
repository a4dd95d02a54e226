/*
 * Creates HttpGetTest instances when asked for the exact name HttpGet, passing each new test the
 * same web client factory, credentials helper and device store that were given to the constructor.
 */
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{ 
    public class HttpGetTestFactory : IDiagnosticTestFactory
    {
        private IHttpWebClientFactory webClientFactory;
        private ICredentialsHelper credentialsHelper;
        private IDeviceDS deviceDS;

        public HttpGetTestFactory(IHttpWebClientFactory webClientFactory, ICredentialsHelper credentialsHelper, IDeviceDS deviceDS)
        {
            this.webClientFactory = webClientFactory;
            this.credentialsHelper = credentialsHelper;
            this.deviceDS = deviceDS;
        }

        public bool CanCreate(string name)
        {
            // Ordinal and case-sensitive, so neither 'httpget' nor null matches.
            return string.Equals(name, HttpGetTest.Name);
        }

        public DeviceDiagnosticTest Create()
        {
            return HttpGetTest.Create(webClientFactory, credentialsHelper, deviceDS);
        }

    }
}
