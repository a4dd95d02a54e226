using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Results of device discovery POST request
    /// </summary>
    public class DeviceDiscoveryIdentification
    {
        /// <summary>
        /// unique id of the discovery request
        /// </summary>
        public Guid DiscoveryId { get; set; }
    }

    /// <summary>
    /// Device Discovery Information
    /// </summary>
    public class DeviceDiscoveryInfo
    {
        /// <summary>
        /// Discovery ID
        /// </summary>
        public Guid DiscoveryId { get; set; }

        /// <summary>
        /// start date time of device discovery
        /// </summary>
        public DateTime Initiated { get; set; }

        /// <summary>
        /// Discovery Type
        /// </summary>
        public DiscoveryType DiscoveryType { get; set; }

        /// <summary>
        /// Current Status of Discovery
        /// </summary>
        public DiscoveryResponseStatus Status { get; set; }
    }

    /// <summary>
    /// Device discovery result
    /// </summary>
    public class DeviceDiscoveryResult
    {
        public DiscoveryType DiscoveryType { get; set; }


        public DateTime StartTime { get; set; }

        public DiscoveryResponseStatus DiscoveryStatus { get; set; }

        public Guid DiscoveryId { get; set; }
    }


    /// <summary>
    /// REST API controller for device discovery actions
    /// This Controller is executed locally when Network Proxy is off 
    /// otherwise the NetworkProxyController is executed.
    /// </summary>
    /// <example>
    /// URL:
    /// http://localhost:5225/api/devicediscovery
    /// </example>
    [RoutePrefix("api/devicediscovery")]
    public class DiscoveryController : BaseInternalController
    {
        /// <summary>
        /// Static, so it is shared by every controller instance.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryController));

        readonly IDiscoveryManager discoveryManager;

        /// <summary>
        /// Constructor
        /// </summary>
        public DiscoveryController(IDiscoveryManager discoveryManager)
        {
            Guard.ArgumentNotNull(discoveryManager, "discoveryManager");
            this.discoveryManager = discoveryManager;
        }

        /// <summary>
        /// Start a device discovery
        /// </summary>
        [AllowAnonymousAccess]
        [Route("")]
        [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
        public DeviceDiscoveryIdentification Post(DeviceDiscoverySettings discoveryRequest)
        {
            // All validation runs before InitializeLocalDiscoveryRequest, so invalid settings
            // never create a discovery request.
            Guard.ArgumentNotNull(discoveryRequest, nameof(discoveryRequest));

            DiscoverySettingsValidator.ValidateDiscoveryType(discoveryRequest.DiscoveryType);
            DiscoverySettingsValidator.ValidateDiscoveryRecurrence(discoveryRequest.Recurrence, false);
            DiscoverySettingsValidator.ValidateDiscoveryCredentials(discoveryRequest);

            var request = discoveryManager.InitializeLocalDiscoveryRequest();
            AddCredentialsToRequest(discoveryRequest, request);
            // AddressRanges are used only for Specified discovery; for any other type they are
            // ignored.
            if (discoveryRequest.DiscoveryType == DiscoveryType.Specified)
            {
                request.Ranges = DiscoverySettingsValidator.ValidateIPRanges(discoveryRequest.AddressRanges);
            }

            var localId = discoveryManager.Start(request);

            // A null id from Start is reported as 400 Bad Request.
            if (localId == null)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            Tracer.InfoMsg("Started JAMC initiated discovery, localId={0}", null, localId.ToString());

            return new DeviceDiscoveryIdentification { DiscoveryId = localId.Value };
        }

        private static void AddCredentialsToRequest(DeviceDiscoverySettings discoverySettings, DiscoveryRequest request)
        {
            // An empty aggregate leaves request.Credentials as InitializeLocalDiscoveryRequest set
            // it, instead of replacing it with an empty set.
            var credentials = discoverySettings.AggregateCredentials();
            if (!credentials.Any())
            {
                return;
            }

            request.Credentials = credentials;
        }


        /// <summary>
        /// Get current device discoveries
        /// </summary>
        [Route("")]
        [AllowAnonymousAccess]
        [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
        public EnumerableResults<DeviceDiscoveryInfo> Get()
        {
            // Each job's key is its discovery id.
            var allDiscoveries = discoveryManager.GetLocalJobs();
            var results = new EnumerableResults<DeviceDiscoveryInfo>();

            var discoveryInfos = new List<DeviceDiscoveryInfo>();
            foreach (var job in allDiscoveries)
            {
                // Status is always Accepted, whatever state the job is actually in.
                var info = new DeviceDiscoveryInfo
                {
                    DiscoveryId = job.Key,
                    Initiated = job.Value.Initiated,
                    DiscoveryType = job.Value.DiscoveryType,
                    Status = DiscoveryResponseStatus.Accepted
                };

                discoveryInfos.Add(info);
            }

            results.Results = discoveryInfos;

            return results;
        }


        /// <summary>
        /// Cancel a device discovery
        /// </summary>
        [AllowAnonymousAccess]
        [Route("{discoveryId}")]
        [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
        public void Put(Guid discoveryId)
        {
            // Any exception from Cancel becomes 404 Not Found. The log line is written only after
            // Cancel returns without throwing.
            try
            {
                discoveryManager.Cancel(discoveryId);
                Tracer.InfoMsg("Canceling JAMC initiated discovery, localId={0}", null, discoveryId.ToString());
            }
            catch (Exception)
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
        }
    }
}
