using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Base.Web;
using System.Web.Http;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Provides status of device list uri.
    /// </summary>
    /// <example>
    /// URL:
    /// http://localhost:5225/api/devicelisturi
    /// </example>
    [RoutePrefix("api/devicelisturi")]
    public class DeviceListUriController : BaseInternalController
    {
        readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceListUriController(ICloudProxyData cloudProxyData)
        {
            // Get dereferences this field on every request, so null is rejected here.
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        /// Retrieve device list uri status
        /// </summary>
        /// <returns> Device List Uri Info </returns>
        [HttpGet]
        [AllowAnonymousAccess]
        [Route("")]
        [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
        public DeviceListUriInfo Get()
        {
            // Reports the current mode only. Nothing is cached, so each GET reflects whatever
            // IsDeviceListUriMode returns at that moment.
            return new DeviceListUriInfo
            {
                IsDeviceListUriEnabled = cloudProxyData.IsDeviceListUriMode
            };
        }
    }
}
