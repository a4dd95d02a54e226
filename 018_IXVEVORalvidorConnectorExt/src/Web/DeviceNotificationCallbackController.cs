using System;
using System.Web;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Base.Web;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    ///  POST of device notification callback
    /// </summary>
    /// <example>
    /// URL:
    /// http://localhost:5225/api/deviceNotificationCallback
    /// </example>
    [RoutePrefix("api/deviceNotificationCallback")]
    public class DeviceNotificationCallbackController : BaseInternalController
    {
        readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceNotificationCallbackController(ICloudProxyData cloudProxyData)
        {
            this.cloudProxyData = cloudProxyData;
        }


        /// <summary>
        /// POST device notification callback
        /// </summary>
        [RequireApiKey]
        [Route("")]
        public void Post(DeviceNotificationCallback deviceNotificationCallback)
        {
            Guard.ArgumentNotNull(deviceNotificationCallback, "DeviceNotificationCallback");
            // Host is fixed to localhost, and UriBuilder's default scheme is http. UriBuilder
            // throws ArgumentOutOfRangeException for a Port below -1 or above 65535; -1 means the
            // scheme's default port.
            var builder = new UriBuilder
            {
                Host = "localhost",
                Port = deviceNotificationCallback.Port,
                Path = deviceNotificationCallback.Path
            };
            // Overwrites any earlier callback, so the last POST wins.
            cloudProxyData.DeviceChangeCallbackUri = builder.Uri;
        }
    }
}
