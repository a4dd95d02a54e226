using System.Web.Http;
using IXVEVO.Ralvidor.Common.Code;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    public class State
    {
        public string Status { get; set; }

        public string Version { get; set; }
    }

    [RoutePrefix("api/state")]
    public class StateController : BaseInternalController
    {
        private readonly IConnector cloudProxy;

        public StateController(IConnector cloudProxy)
        {
            Guard.ArgumentNotNull(cloudProxy, "cloudProxy");
            this.cloudProxy = cloudProxy;
        }

        [Route("")]
        [AllowAnonymousAccess]
        public State Get()
        {
            // Status is the member name of ExternalConnectorStatus, so renaming a member changes
            // what clients see.
            return new State() { Status = cloudProxy.ExternalConnectorStatus.ToString(), Version = cloudProxy.ProxyVersion };
        }
    }
}
