using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using System.IO;
using System.IO.Compression;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base.SDA;
using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Internal
{
    /// <summary>
    /// Http pass through
    /// </summary>
    public class HttpController : BaseInternalController
    {
        /// <summary>
        /// The dynamic storage
        /// </summary>
        private readonly IDeviceDS deviceStore;

        /// <summary>
        /// The hub where messages are sent from
        /// </summary>
        private readonly IMainHub mainHub;
        
        /// <summary>
        /// The queue manager
        /// </summary>
        private readonly IWorkStreamManager workStreamManager;

        /// <summary>
        /// The sda data store
        /// </summary>
        private readonly ISdaHolderDs sdaHolderDataStore;
        
        /// <summary>
        /// The collection of tracked invalid sda ids
        /// </summary>
        private static readonly List<String> InvalidSteams = new List<String>();
        
        /// <summary>
        /// The tracer
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(HttpController));

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpController" /> class.
        /// </summary>
        /// <param name="mainHub">The hub.</param>
        /// <param name="workStreamManager">The work stream manager.</param>
        /// <param name="deviceStore">The device store.</param>
        /// <param name="sdaHolderDataStore">The sda data store.</param>
        public HttpController(IMainHub mainHub,
                              IWorkStreamManager workStreamManager,
                              IDeviceDS deviceStore,
                              ISdaHolderDs sdaHolderDataStore)
        {
            this.mainHub = mainHub;
            this.workStreamManager = workStreamManager;
            this.deviceStore = deviceStore;
            this.sdaHolderDataStore = sdaHolderDataStore;
        }

        /// <summary>
        /// Delete http Operation.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device id.</param>
        /// <returns>
        /// A Http Operation
        /// </returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpDelete]
        [Route("usb/{sdaDeviceId}/http")]
        [AllowAnonymousAccess]
        public async Task<HttpResponseMessage> Delete(String sdaDeviceId)
        {
            HttpResponseMessage response = await this.PerformDeleteGetWork(sdaDeviceId, true);
            return response;
        }
        
        /// <summary>
        /// Get http Operation.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device id.</param>
        /// <returns>
        /// A Http Operation
        /// </returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("usb/{sdaDeviceId}/http")]
        [AllowAnonymousAccess]
        public async Task<HttpResponseMessage> Get(String sdaDeviceId)
        {
            HttpResponseMessage response = await this.PerformDeleteGetWork(sdaDeviceId, false);
            return response;
        }

        /// <summary>
        /// Post http Operation.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device id.</param>
        /// <param name="bodyValue">An unused string to cause the dynamic binding of the body content stream</param>
        /// <returns>
        /// A Http Operation
        /// </returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [Route("usb/{sdaDeviceId}/http")]
        [AllowAnonymousAccess]
        public async Task<HttpResponseMessage> Post(string sdaDeviceId, [FromBody] String bodyValue)
        {
            // An empty or whitespace body is rejected here before any device lookup, so an unknown
            // device with no body still gets 400 rather than a connect failure.
            if (String.IsNullOrWhiteSpace(bodyValue))
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=InvalidContent");
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            HttpResponseMessage response = await this.PerformPostPutWork(sdaDeviceId, true, bodyValue);
            return response;
        }

        /// <summary>
        /// Put http Operation.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device id.</param>
        /// <param name="bodyValue">An unused string to cause the dynamic binding of the body content stream</param>
        /// <returns>
        /// A Http Operation
        /// </returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPut]
        [Route("usb/{sdaDeviceId}/http")]
        [AllowAnonymousAccess]
        public async Task<HttpResponseMessage> Put(string sdaDeviceId, [FromBody] String bodyValue)
        {
            if (String.IsNullOrWhiteSpace(bodyValue))
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=InvalidContent");
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            HttpResponseMessage response = await this.PerformPostPutWork(sdaDeviceId, false, bodyValue);
            return response;
        }

        /// <summary>
        /// Decompresses the given content based on pdfproxy.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns>The string representation of the decompressed bytes.</returns>
        private static String DecompressContent(String content)
        {
            if (String.IsNullOrEmpty(content))
            {
                return String.Empty;
            }

            Byte[] compressedBytes = Convert.FromBase64String(content);

            // The payload starts with a 4-byte little-endian length of the uncompressed data,
            // followed by the raw deflate stream; anything shorter cannot hold that prefix.
            if (compressedBytes.Length < 4)
            {
                throw new InvalidDataException("Content is too short.");
            }

            // The prefix caps how much is read back, so trailing bytes in the deflate stream
            // beyond the stated length are ignored; a prefix of 0 yields an empty string.
            Int32 origLength = BitConverter.ToInt32(compressedBytes, 0);
            if (origLength < 0)
            {
                throw new InvalidDataException("Invalid content length.");
            }

            using (MemoryStream memoryStream = new MemoryStream())
            using (MemoryStream decompressedStream = new MemoryStream())
            {
                // The length prefix is skipped so DeflateStream sees only the compressed bytes,
                // and the position is rewound so reading starts at the first of them.
                memoryStream.Write(compressedBytes, 4, compressedBytes.Length - 4);
                memoryStream.Position = 0;

                using (DeflateStream decompressionStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
                {
                    Byte[] buffer = new Byte[81920];
                    Int32 remaining = origLength;
                    Int32 read;
                    // Stops at whichever comes first: the stated length is reached or the stream
                    // ends; a stream shorter than the prefix gives a shorter string without error.
                    while (remaining > 0
                           && (read = decompressionStream.Read(buffer, 0, Math.Min(buffer.Length, remaining))) > 0)
                    {
                        decompressedStream.Write(buffer, 0, read);
                        remaining -= read;
                    }
                }

                // Agent - we transmit everything as utf8.
                return Encoding.UTF8.GetString(decompressedStream.GetBuffer(), 0, (Int32)decompressedStream.Length);
            }
        }

        /// <summary>
        /// Gets the content headers.
        /// </summary>
        /// <param name="headers">The headers.</param>
        /// <returns>A collection of name/value pairs of the content headers</returns>
        private static Dictionary<String, String> GetContentHeaders(HttpContentHeaders headers)
        {
            // Without a media type no content header is forwarded; a charset alone is never sent.
            if (headers == null || headers.ContentType?.MediaType == null)
            {
                return new Dictionary<String, String>();
            }

            String charSet = String.Empty;

            if (headers.ContentType?.CharSet != null)
            {
                charSet = "; charset=" + headers.ContentType.CharSet;
            }

            // Rebuilt as one "type; charset=x" value, e.g. "text/xml; charset=utf-8", under the
            // key "ContentType".
            return new Dictionary<String, String> { { "ContentType", headers.ContentType.MediaType + charSet } };
        }

        /// <summary>
        /// Gets the request headers.
        /// </summary>
        /// <param name="headers">The headers.</param>
        /// <returns>A collection of name/value pairs of the requests headers</returns>
        private static Dictionary<String, String> GetRequestHeaders(HttpRequestHeaders headers)
        {
            // Note: Some devices need authentication the Authorization headers have to be passed in
            if (headers != null
                && headers.Authorization?.Scheme != null
                && headers.Authorization?.Parameter != null)
            {
                // Only the Authorization header is relayed, as "Scheme Parameter", e.g. "Basic
                // abc123"; all other request headers are dropped.
                return new Dictionary<String, String> { { "Authorization", headers.Authorization.Scheme + " " + headers.Authorization.Parameter } };
            }

            return new Dictionary<String, String>();
        }

        /// <summary>
        /// Gets the stream information.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device identifier.</param>
        /// <returns>The queue and connection information</returns>
        private WorkStream GetStreamInfo(String sdaDeviceId)
        {
            WorkStream workStream = workStreamManager.GetWorkStream(sdaDeviceId);

            if (workStream != null)
            {
                Tracer.DebugMsg("Retrieved workstream, sdaId=" + sdaDeviceId + ", connectionId=" + workStream.ClientId);

                return workStream;
            }

            return null;
        }

        /// <summary>
        /// Performs the delete get work returning the work response.
        /// </summary>
        /// <param name="sdaDeviceId">The SDA device identifier.</param>
        /// <param name="delete">if set to <c>true</c> perform a delete, otherwise a get.</param>
        /// <returns>The work response</returns>
        private async Task<HttpResponseMessage> PerformDeleteGetWork(string sdaDeviceId, bool delete)
        {
            String type = delete ? "DELETE" : "GET";
            HttpResponseMessage error;
            String queryValue;
            
            // Validation runs before the stream lookup so malformed ids or paths get 400 instead
            // of a connect failure.
            if ((error = this.VerifySdaInformation(sdaDeviceId, out queryValue)) != null)
            {
                return error;
            }
            
            WorkStream stream = this.GetStreamInfo(sdaDeviceId);
            if (stream == null)
            {
                // The static list limits the InvalidStream warning to once per device until a
                // stream reappears; it is shared across requests under a lock.
                lock (InvalidSteams)
                {
                    if (!InvalidSteams.Contains(sdaDeviceId))
                    {
                        InvalidSteams.Add(sdaDeviceId);
                        Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=InvalidStream");
                    }
                }

                throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
            }

            // Clearing the entry once a stream exists lets a later loss of the stream be logged
            // again.
            lock (InvalidSteams)
            {
                if (InvalidSteams.Contains(sdaDeviceId))
                {
                    InvalidSteams.Remove(sdaDeviceId);
                }
            }

            Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Action=CreateGetRequest");
            Dictionary<String, String> requestHeaders = HttpController.GetRequestHeaders(this.Request.Headers);
            HttpWorkRequest workRequest = new HttpWorkRequest
                                          {
                                              Method = type,
                                              Path = queryValue,
                                              RequestHeaders = requestHeaders,
                                              WorkItemId = Guid.NewGuid().ToString().Replace("-", String.Empty)
                                          };
            // The pending task must exist before the message goes out, or a fast reply would have
            // nothing to complete.
            TaskCompletionSource<WorkResponse> taskWork = this.workStreamManager.CreateTaskWork(workRequest.WorkItemId);

            if (taskWork == null)
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=TaskNull");
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Action=Send" + type + "Request");
            // The hub client is dynamic, so "http" is resolved by name at run time and must match
            // the method the agent listens for.
            dynamic client = this.mainHub.GetClients().Client(stream.ClientId);
            client.http(workRequest);

            HttpWorkResponse workResponse;
            // The agent gets 7.5 seconds to answer; the pending task is removed on both outcomes
            // so a late reply finds nothing to complete.
            Task waitTask = await Task.WhenAny(taskWork.Task, Task.Delay(7500));
            if (waitTask == taskWork.Task)
            {
                // The task has already finished here, so GetResult does not block and rethrows any
                // fault directly; a reply of another WorkResponse type becomes null.
                workResponse = taskWork.Task.GetAwaiter().GetResult() as HttpWorkResponse;
                this.workStreamManager.RemoveTaskWork(workRequest.WorkItemId);
            }
            else
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=ClientGetTimeout");
                this.workStreamManager.RemoveTaskWork(workRequest.WorkItemId);
                throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
            }

            if (workResponse == null)
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=WorkResponseNull");
                throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
            }

            HttpResponseMessage responseMessage = new HttpResponseMessage(workResponse.StatusCode)
                                                  {
                                                      Content = new StringContent(HttpController.DecompressContent(workResponse.Content), Encoding.UTF8, "text/xml")
                                                  };
            Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Action=Handle" + type + "Response");
            return responseMessage;
        }

        /// <summary>
        /// Performs the post put work returning the work response.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device id.</param>
        /// <param name="post">if set to <c>true</c> a post, otherwise a put.</param>
        /// <param name="bodyContent">Content of the body.</param>
        /// <returns>The Work Response based on the request</returns>
        private async Task<HttpResponseMessage> PerformPostPutWork(string sdaDeviceId, bool post, String bodyContent)
        {
            // The body is forwarded as UTF-8 bytes, so non-ASCII characters are kept intact.
            Byte[] body = Encoding.UTF8.GetBytes(bodyContent);
            // A one-byte body is treated as invalid content, on top of the whitespace check in
            // Post and Put.
            if (body.Length <= 1)
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=InvalidContent");
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            String typeMessage = post ? "Post" : "Put";
            // Read before validation; it is null unless a resourceHost query value is present and
            // matches localhost.
            String resourceHost = this.GetResourceHost();
            HttpResponseMessage error;
            String queryValue;

            if ((error = this.VerifySdaInformation(sdaDeviceId, out queryValue)) != null)
            {
                return error;
            }

            WorkStream stream = this.GetStreamInfo(sdaDeviceId);
            if (stream == null)
            {
                lock (InvalidSteams)
                {
                    if (!InvalidSteams.Contains(sdaDeviceId))
                    {
                        InvalidSteams.Add(sdaDeviceId);
                        Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=InvalidStream");
                    }
                }

                throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
            }

            lock (InvalidSteams)
            {
                if (InvalidSteams.Contains(sdaDeviceId))
                {
                    InvalidSteams.Remove(sdaDeviceId);
                }
            }

            Dictionary<String, String> requestHeaders = HttpController.GetRequestHeaders(this.Request.Headers);
            // Content headers come from the incoming request so the device receives the caller's
            // media type and charset.
            Dictionary<String, String> contentHeaders = HttpController.GetContentHeaders(this.Request.Content.Headers);
            // The body travels to the agent as Base64 text, so the hub message stays a plain
            // string.
            String content = Convert.ToBase64String(body);

            Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Action=Create" + typeMessage + "Request");
            HttpPostWorkRequest workRequest = new HttpPostWorkRequest
                                              {
                                                  Content = content,
                                                  ContentHeaders = contentHeaders,
                                                  Host = resourceHost,
                                                  Path = queryValue,
                                                  RequestHeaders = requestHeaders,
                                                  WorkItemId = Guid.NewGuid().ToString().Replace("-", String.Empty)
                                              };

            // Unlike the GET/DELETE path, a missing pending task here surfaces as a connect
            // failure instead of 404.
            TaskCompletionSource<WorkResponse> taskWork = this.workStreamManager.CreateTaskWork(workRequest.WorkItemId);
            if (taskWork == null)
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=UnableToCreateTaskWork");
                throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
            }

            Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Action=Send" + typeMessage + "Request");
            dynamic client = this.mainHub.GetClients().Client(stream.ClientId);
            if (post)
            {
                // The hub method name differs by verb, "httppost" or "httpput", and must match
                // what the agent registers.
                client.httppost(workRequest);
            }
            else
            {
                client.httpput(workRequest);
            }

            HttpWorkResponse workResponse;
            // Same 7.5-second window as GET/DELETE; the pending task is dropped on both branches.
            Task waitTask = await Task.WhenAny(taskWork.Task, Task.Delay(7500));
            if (waitTask == taskWork.Task)
            {
                workResponse = taskWork.Task.GetAwaiter().GetResult() as HttpWorkResponse;
                this.workStreamManager.RemoveTaskWork(workRequest.WorkItemId);
            }
            else
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=Client" + typeMessage + "Timeout");
                this.workStreamManager.RemoveTaskWork(workRequest.WorkItemId);
                throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
            }

            if (workResponse == null)
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=WorkResponseNull");
                throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
            }

            HttpResponseMessage responseMessage = new HttpResponseMessage(workResponse.StatusCode);
            // The decompressed text is re-encoded as UTF-8 bytes and returned without a content
            // type.
            Byte[] responseContent = Encoding.UTF8.GetBytes(HttpController.DecompressContent(workResponse.Content));
            responseMessage.Content = new ByteArrayContent(responseContent);
            Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Action=Handle" + typeMessage + "Response");
            return responseMessage;
        }

        /// <summary>
        /// Gets the resource host.
        /// </summary>
        /// <returns>The resource host if given.  Otherwise null</returns>
        private String GetResourceHost()
        {
            if (this.Request != null)
            {
                var queryValue = this.Request.GetQueryNameValuePairs().FirstOrDefault(pair => pair.Key == "resourceHost");
                if (!queryValue.Equals(default(KeyValuePair<String, String>)) 
                    && !String.IsNullOrEmpty(queryValue.Value) 
                    && Regex.IsMatch(queryValue.Value, "^localhost$|^localhost:\\d{2,5}$"))
                {
                    return queryValue.Value;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Verifies the SDA information.
        /// </summary>
        /// <param name="sdaDeviceId">The SDA device identifier.</param>
        /// <param name="queryValue">The query value.</param>
        /// <returns>Null if ok, otherwise an http response message</returns>
        /// <exception cref="WebException">If the device was not found</exception>
        private HttpResponseMessage VerifySdaInformation(String sdaDeviceId, out String queryValue)
        {
            queryValue = String.Empty;
            // Device ids must be exactly 16 characters; anything else is rejected before touching
            // the stores.
            if (String.IsNullOrWhiteSpace(sdaDeviceId) || sdaDeviceId.Length != 16)
            {
                Tracer.WarningMsg("et=SDA, Result=InvalidSdaDeviceId");
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            var queryRequestValue = this.Request.GetQueryNameValuePairs().FirstOrDefault(pair => pair.Key == "resourcePath");
            if (queryRequestValue.Key == null || !queryRequestValue.Key.Contains("resourcePath"))
            {
                Tracer.WarningMsg("et=SDA, Result=InvalidResourcePath");
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            if (String.IsNullOrWhiteSpace(queryRequestValue.Value))
            {
                Tracer.WarningMsg("et=SDA, Result=InvalidQueryString");
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            // The path is made absolute, so "ipp/status" becomes "/ipp/status"; a path already
            // starting with "/" is kept as is.
            if (!queryRequestValue.Value.StartsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                queryValue = "/" + queryRequestValue.Value;
            }
            else
            {
                queryValue = queryRequestValue.Value;
            }

            // The cached device is checked first; stored announcements are only consulted when the
            // cache has no match.
            DSDevice device = this.deviceStore.GetCachedDevices(false).FirstOrDefault(dev => dev.SdaDeviceId == sdaDeviceId);
            if (device == null)
            {
                DSSdaHolder sdaHolder = this.sdaHolderDataStore.RetrieveSdaDevice(sdaDeviceId);
                // An id found in neither the cache nor the stored announcements throws a connect
                // failure instead of returning a response.
                if (sdaHolder?.AnnouncementData == null)
                {
                    Tracer.WarningMsg("et=SDA, Result=InvalidId, SdaDeviceID=" + sdaDeviceId);
                    throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
                }

                // Devices announcing PML are answered with 404 here and are not relayed.
                if (sdaHolder.AnnouncementData.SupportedProtocols.Contains("PML"))
                {
                    String protoMessage = sdaHolder.AnnouncementData.SupportedProtocols.Count == 0
                                              ? "none"
                                              : sdaHolder.AnnouncementData.SupportedProtocols.ToString();
                    Tracer.InfoMsg("et=SDA, Result=ResourceNotSupported, SdaDeviceID=" + sdaDeviceId
                                   + ", Protocols=" + protoMessage);
                    return new HttpResponseMessage(HttpStatusCode.NotFound);
                }

                // Null tells the caller validation passed and queryValue holds the normalized
                // path.
                return null;
            }

            // SdaProtocols is a string here, so this is a substring match on "PML".
            if (device.SdaProtocols != null && device.SdaProtocols.Contains("PML"))
            {
                String protoMessage = String.IsNullOrWhiteSpace(device.SdaProtocols) ? "none" : device.SdaProtocols;
                Tracer.InfoMsg("et=SDA, Result=ResourceNotSupported, SdaDeviceID=" + sdaDeviceId + ", Protocols="
                               + protoMessage);
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            return null;
        }
    }
}
