using System.Net;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// An ApiController that returns the health of the connector service
    /// </summary>
    public class HealthCheckController : BaseInternalController
    {
        /// <summary>
        /// Both ping and health return this fixed name.
        /// </summary>
        private const string ServiceName = "Connector";

        private readonly IConnector cloudProxy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cloudProxy">Used to check the proxy connection status.</param>
        public HealthCheckController(IConnector cloudProxy)
        {
            Guard.ArgumentNotNull(cloudProxy, "cloudProxy");
            this.cloudProxy = cloudProxy;
        }

        /// <summary>
        /// Returns the name of the service to show that it answers requests.
        /// </summary>
        /// <returns>OK with the service name.</returns>
        [Route("ping")]
        [HttpGet]
        [AllowAnonymousAccess]
        public IHttpActionResult Ping()
        {
            // Ping does not look at connector status, so it only shows that the web host answers
            // requests.
            return Ok(new PingResult
            {
                Name = ServiceName
            });
        }

        /// <summary>
        /// Returns whether or not the Connection service is available for service requests based on the connector status.
        /// </summary>
        /// <returns>OK if the connector status is running, registered, or paused.</returns>
        [Route("health")]
        [HttpGet]
        [AllowAnonymousAccess]
        public IHttpActionResult Health()
        {
            // The status is read once, so all three comparisons use the same value.
            var connectorStatus = cloudProxy.ExternalConnectorStatus;

            var running = connectorStatus == ConnectorStatus.Running;
            var registered = connectorStatus == ConnectorStatus.Registered;
            var paused = connectorStatus == ConnectorStatus.Paused;

            // Any status other than Running, Registered or Paused, including one added to the enum
            // later, is reported as 500.
            if (!running && !registered && !paused)
                return StatusCode(HttpStatusCode.InternalServerError);

            return Ok(new HealthResult
            {
                Name = ServiceName,
                Status = "Healthy"
            });
        }
    }
}
