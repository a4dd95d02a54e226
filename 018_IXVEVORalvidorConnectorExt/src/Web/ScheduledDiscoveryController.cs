using System.Net;
using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    [RoutePrefix("api/scheduleddiscovery")]
    public class ScheduledDiscoveryController : BaseInternalController
    {
        private readonly IDiscoveryScheduleManager discoveryScheduleManager;

        public ScheduledDiscoveryController(IDiscoveryScheduleManager discoveryScheduleManager)
        {
            Guard.ArgumentNotNull(discoveryScheduleManager, nameof(discoveryScheduleManager));
            this.discoveryScheduleManager = discoveryScheduleManager;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("")]
        [AllowAnonymousAccess]
        public ScheduledDiscoveryIdentification Post(DeviceDiscoverySettings discoveryRequest)
        {
            // Type and recurrence are always checked, and recurrence must repeat. Address ranges
            // are checked only for Specified. The returned range list is not used here; only its
            // exceptions matter.
            Guard.ArgumentNotNull(discoveryRequest, nameof(discoveryRequest));

            DiscoverySettingsValidator.ValidateDiscoveryType(discoveryRequest.DiscoveryType);
            DiscoverySettingsValidator.ValidateDiscoveryRecurrence(discoveryRequest.Recurrence, true);
            if (discoveryRequest.DiscoveryType == DiscoveryType.Specified)
                DiscoverySettingsValidator.ValidateIPRanges(discoveryRequest.AddressRanges);
            // All SNMP credential lists are cleared before the request reaches CreateSchedule, so
            // schedules are created without them.
            discoveryRequest.SnmpV1V2ReadCredentials = null;
            discoveryRequest.SnmpV1V2ReadWriteCredentials = null;
            discoveryRequest.SnmpV3Credentials = null;

            var scheduleResults = discoveryScheduleManager.CreateSchedule(discoveryRequest);

            // A null result from the schedule manager is reported as 400 Bad Request.
            if (scheduleResults != null)
            {
                return new ScheduledDiscoveryIdentification { ScheduleId = scheduleResults.ScheduleId };
            }
            throw new HttpResponseException(HttpStatusCode.BadRequest);
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("")]
        [HttpGet]
        [AllowAnonymousAccess]
        public EnumerableResults<ScheduledDiscovery> Get()
        {
            var result = new EnumerableResults<ScheduledDiscovery>
            {
                Results = discoveryScheduleManager.GetSchedules()
            };
            return result;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("{scheduledDiscoveryId}")]
        [AllowAnonymousAccess]
        public void Delete(int scheduledDiscoveryId)
        {
            // Returns 404 when the manager reports that no schedule was deleted for this id.
            if (!discoveryScheduleManager.DeleteSchedule(scheduledDiscoveryId))
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
        }
    }
}
