using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Threading.Tasks;
using System.Web.Http;
using System;

#pragma warning disable IDE1006

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    [RoutePrefix("api/upgradeVersions")]
    public class UpgradeVersionsController : BaseInternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(UpgradeVersionsController));
        private readonly IJamServicesClient jamServicesClient;

        public UpgradeVersionsController(IJamServicesClient jamServicesClient) : base()
        {
            this.jamServicesClient = jamServicesClient;
        }

        /// <summary>
        /// Needs an API key, unlike the anonymous strings endpoint.
        /// </summary>
        [HttpGet]
        [RequireApiKey]
        [Route("")]
        public async Task<EnumerableResults<UpgradeVersion>> Get()
        {
            try
            {
               // The cloud result is relayed unchanged to the caller.
               return await jamServicesClient.GetAsync<EnumerableResults<UpgradeVersion>>( "/ProxyAPI/ConnectorUpgradeVersions" );
            }
            catch (HttpResponseException e)
            {
                // Only HttpResponseException is logged here. The bare throw rethrows it with its
                // stack trace intact.
                Tracer.InfoMsg("Exception while getting connector upgrade versions", e);
                throw;
            }
        }

        
    }

    public class UpgradeVersion
    {
        public string Version { get; set; }
    }
}
