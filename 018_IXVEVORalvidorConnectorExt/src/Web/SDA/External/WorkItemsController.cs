using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Base.Web.External;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.External
{
    /// <summary>
    /// A controller handling external access to Sda work items. For requests work connector may respond with 200 OK and
    /// appropriate content. It also may have nothing to do and will respond with 204 No Content. Other responses are also
    /// possible in case work items cannot be obtain as usual.
    /// </summary>
    public class WorkItemsController : BaseExternalController
    {
        /// <summary>
        /// Get work items for the device on the sda
        /// </summary>
        /// <param name="sdaDeviceId">A device identifier</param>
        /// <returns>An HTTP response containing detail base on work connectors resopnse content</returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("usb/{sdaDeviceId}/workItems")]
        [AllowAnonymousAccess]
        public HttpResponseMessage Get(string sdaDeviceId)
        {
            // The device identifier must be exactly 16 characters; null, blank or any other length
            // gets 400 Bad Request.
            if (string.IsNullOrWhiteSpace(sdaDeviceId) || (sdaDeviceId.Length != 16))
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // Any well-formed identifier gets an empty 200 OK; no work item content is built here.
            return new HttpResponseMessage(HttpStatusCode.OK);
        }
    }
}
