using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.Unregister;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// This controller is served under internalApi rather than api.
    /// </summary>
    [RoutePrefix("internalApi/unregister")]
    public class UnregisterController : BaseInternalController
    {
        private readonly IUnregisterConnector unregisterConnector;

        public UnregisterController(IUnregisterConnector unregisterConnector)
        {
            Guard.ArgumentNotNull(unregisterConnector, nameof(unregisterConnector));
            this.unregisterConnector = unregisterConnector;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("")]
        [AllowAnonymousAccess]
        public void Delete()
        {
            // Forces unregistration. A successful call returns an empty response, and any failure
            // comes only from the thrown exception.
            this.unregisterConnector.ForceConnectorUnregistration();
        }
    }
}
