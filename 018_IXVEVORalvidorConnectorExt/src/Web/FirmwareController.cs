using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base.Web;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    [RoutePrefix("api/firmware")]
    public class FirmwareController : BaseInternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(FirmwareController));
        /// <summary>
        /// The directory is resolved once for each controller instance.
        /// </summary>
        private readonly string directoryPath = DirectoryFinder.GetDynamicFirmwareCacheDirectory();

        [AllowAnonymousAccess]
        [HttpGet]
        [Route("")]
        public async Task<HttpResponseMessage> GetAsync([FromUri] string fileName)
        {
            var result = new HttpResponseMessage(HttpStatusCode.NotFound);

            try
            {
                // This drops any directory part of the name, so only files directly in the cache
                // directory are served. For example, "../x.bin" becomes "x.bin".
                fileName = Path.GetFileName(fileName);
                string fileToReturn = Path.Combine(directoryPath, fileName);
                if (File.Exists(fileToReturn))
                {
                    var stream = new FileStream(fileToReturn, FileMode.Open, FileAccess.Read);
                    result.Content = new StreamContent(stream);
                    result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    result.StatusCode = HttpStatusCode.OK;
                }
            }
            catch (Exception e)
            {
                Tracer.DebugMsg("Exception returning file contents.", e);
            }
            return await System.Threading.Tasks.Task.FromResult(result);
        }
    }
}
