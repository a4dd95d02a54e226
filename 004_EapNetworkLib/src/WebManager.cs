/*
 * Reads and writes configuration values on networked devices through their embedded web pages,
 * using a fresh HTTP client for each request and an HTML parser to read form fields. Reads check
 * two per-host caches in turn: staged values in clientCache first, then fetched pages in
 * deviceCache, and only on a miss is the device queried. SetSettingValue never sends anything to
 * the device itself; it compares and checks the value, then stages it in clientCache.
 * WriteBackCache later empties both caches for the host, splits staged settings into plain
 * settings, chains and uploads, and posts each group in its own way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using EapNetworkLib.Html;
using EapNetworkLib.Html.HtmlAgilityPackAdaptor;
using log4net;

namespace EapNetworkLib
{
    /// <summary>
    /// Web Manager Class for network devices
    /// </summary>
    public class WebManager : Manager
    {
        //6/28/2013 Device Cache - Cache HTTP GET requests to device only, not subsequent client values
        private Cache2<string, string, WebHttpResponse> deviceCache;       // IP, HTTP URL, return document

        /// <summary>
        /// Values staged by SetSettingValue, keyed by host address and setting Id, waiting for
        /// WriteBackCache to post them. The deviceCache above is keyed by host address and
        /// GetDeviceCacheKey, so a page is fetched once per URL and credential pair until
        /// ClearCache or WriteBackCache empties it.
        /// </summary>
        private Cache2<string, string, WebSetting> clientCache;    // IP, setting to be set on commit
        /// <summary>
        /// Supplies a new IEapWebClient for every Get, Set and Post call; no client is kept between
        /// requests.
        /// </summary>
        private readonly IEapWebClientFactory httpClientFactory;
        /// <summary>
        /// Turns response bodies into IHtmlDocument objects for GetResponse and both Set overloads.
        /// </summary>
        private IHtmlDocumentBuilder itsHtmlDocumentBuilder;

        /// <summary>
        /// The constructor for a new instance of the WebLibrary class
        /// </summary>
        public WebManager() : this(new AgilityHtmlDocumentBuilder())
        {
        }

        /// <summary>
        /// Without a factory argument EapWebClientFactory is used. Each instance starts with its
        /// own empty caches.
        /// </summary>
        public WebManager(IHtmlDocumentBuilder htmlDocumentBuilder, IEapWebClientFactory eapWebClientFactory = null)
        {
            deviceCache = new Cache2<string, string, WebHttpResponse>();

            clientCache = new Cache2<string, string, WebSetting>();
            httpClientFactory = eapWebClientFactory ?? new EapWebClientFactory();
            itsHtmlDocumentBuilder = htmlDocumentBuilder;
        }

        /// <summary>
        /// Uses reflection on the .NET Framework System.Net configuration assembly to set the
        /// private useUnsafeHeaderParsing flag on the internal SettingsSectionInternal singleton,
        /// which relaxes HTTP header validation for the process. Returns true only when the
        /// assembly, the type, the Section property value and the field are all found and the flag
        /// is written; any missing piece gives false, which callers only log.
        /// </summary>
        static public bool SetAllowUnsafeHeaderParsing()
        {
            Assembly aNetAssembly = Assembly.GetAssembly(typeof(System.Net.Configuration.SettingsSection));
            if (aNetAssembly != null)
            {
                Type aSettingsSectionType = aNetAssembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                if (aSettingsSectionType != null)
                {
                    object anInstance = aSettingsSectionType.InvokeMember("Section",
                      BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { });
                    if (anInstance != null)
                    {
                        FieldInfo aUseUnsafeHeaderParsing = aSettingsSectionType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (aUseUnsafeHeaderParsing != null)
                        {
                            aUseUnsafeHeaderParsing.SetValue(anInstance, true);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Format the URL for HTTP GET request for client settings
        /// </summary>
        /// <param name="device">Device network address</param>
        /// <param name="setting">Web Client setting</param>
        /// <returns>string of full URL</returns>
        private string GetHttpGetUrl(DeviceAddress device, WebSetting setting)
        {
            string host = device.HostAddress;
            // IPv6 literals are wrapped in brackets so their colons are not read as the port
            // separator: host fe80::1 becomes [fe80::1].
            if (device.AddressFamily == AddressFamily.InterNetworkV6)
            {
                host = string.Format("[{0}]", host);
            }

            return string.Format("{0}://{1}:{2}{3}", setting.Scheme, host, setting.Port, setting.Url);
        }

        /// <summary>
        /// 7/12/2014 Format the URL for HTTP POST request for client settings
        /// For cases where the Action URL in a FORM differs from the GET Url
        /// </summary>
        /// <param name="url">Http/Https URL</param>
        /// <param name="action">Form action field content</param>
        /// <returns>Url for HTTP POST command</returns>
        private string GetHttpPostUrl(string url, string action)
        {
            // A null or empty action leaves the GET URL as the post target, so the form posts back
            // to its own page.
            string actionUrl = url;
            if (!String.IsNullOrEmpty(action))
            {
                if (action[0] == '/')
                {
                    var deviceUri = new Uri(url);
                    actionUrl = string.Format("{0}{1}", actionUrl.Remove(actionUrl.IndexOf(deviceUri.LocalPath, StringComparison.Ordinal)), action);
                }
                else
                {
                    actionUrl = string.Format("{0}/{1}", actionUrl.Remove(actionUrl.LastIndexOf('/')), action);
                }
            }
            return actionUrl;
        }

        /// <summary>
        /// Execute test get to ensure valid value exist in selection list for
        /// the associated web setting
        /// </summary>
        /// <param name="device">Target device</param>
        /// <param name="setting">WebSetting to verify</param>
        private void VerifySet(DeviceAddress device, WebSetting setting)
        {
            bool cached;
            // Uses the cached overload, so the page fetched here is reused by GetSettingValue and
            // PostSettings until a cache clear.
            var document = Get(device, setting, out cached)?.HtmlDocument;
            // Returning here skips all checks, so the value is staged without verification.
            if (document == null)
            {
                // Check if we return a file (e.g. EWS disaster recovery download operation)
                return;
            }


            // The field is looked up by element id only; an element carrying only a name attribute
            // is not found here.
            var element = document.GetElementById(setting.Field);

            if (element == null)
            {
                ThrowExceptionMessageWithLogging(
                    new WebSettingException(string.Format("Element with id {0} not found at {1}",
                                                                setting.Field,
                                                                GetHttpGetUrl(device, setting))));
            }

            // Only select lists restrict values; inputs and other elements accept whatever value
            // is staged.
            if (!(element.TagName.Equals("select", StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            var selectElement = element.AsSelectElement;
            // A select without an options collection is treated as having no valid choice.
            if (selectElement.Options == null)
            {
                ThrowExceptionMessageWithLogging(
                    new WebSettingIllegalOptionValueException(
                    string.Format("Option value ({0}) is not valid for field {1}", setting.ObfuscateLogValue(setting.Value), selectElement.Name)));
            }

            // Each option's value attribute, not its visible text, is compared with setting.Value
            // using string.Equals, which is ordinal and case-sensitive; the first match ends the
            // check.
            foreach (var option in selectElement.Options)
            {
                var optionValue = (string) option.GetAttribute("value");
                if (optionValue.Equals(setting.Value))
                {
                    Manager.Log.DebugFormat("Web.VerifySet: Found option {0} in select element option list for {1}", optionValue, selectElement.Name);
                    return;
                }
            }

            Manager.Log.Error($"Web.VerifySet: Option value ({setting.ObfuscateLogValue(setting.Value)}) is not valid for field {selectElement.Name}");

            ThrowExceptionWithLogging(
                new WebSettingIllegalOptionValueException(
                    $"Option value ({setting.ObfuscateLogValue(setting.Value)}) is not valid for field {selectElement.Name}"));
        }

        /// <summary>
        /// Provide unique key per setting for caching
        /// This must cache based on the data contents in the form and not simply the
        /// form field name, as DST entries have various credentials, etc.
        /// </summary>
        /// <param name="setting">Web setting</param>
        /// <returns> Key </returns>
        public string GetDeviceCacheKey(WebSetting setting)
        {
            // The key joins page URL, admin user name and admin password with dots, so the same
            // page fetched under two credential sets gets two cache entries. The host is the
            // cache's outer key, so URL /net.htm with user admin is stored as
            // /net.htm.admin.<password> under that host.
            return string.Format("{0}.{1}.{2}", setting.Url, setting.DeviceCredentials.AdminUserName, setting.DeviceCredentials.AdminPassword) ;
        }

        /// <summary>
        /// Returns data from WEB GET request.
        /// For example, used to get WEB device information
        /// </summary>
        /// <param name="device">Device network address</param>
        /// <param name="setting">HTTP setting</param>
        /// <returns>Device response for requesting WEB setting</returns>
        public WebHttpResponse Get(DeviceAddress device, WebSetting setting)
        {
            // This overload always goes to the device; caching is done by the out-cached overload.
            // The setting's values are passed positionally to the URL overload, which performs the
            // request.
            string url = GetHttpGetUrl(device, setting);
            var retValue = Get(device, url, setting.DeviceCredentials, setting.GetDelay, setting.KeepAlive, setting.AllowAutoRedirect, setting.HttpCookie);

            // A null response, from an error the exception handler absorbed, and a body without an
            // HTML document are both reported as a failed fetch.
            if (retValue?.HtmlDocument == null)
            {
                ThrowExceptionMessageWithLogging(
                    new WebSettingException(string.Format("Failed to get valid document from {0}", url)));
            }

            Manager.Log.DebugFormat("Web.Get: Retreived document from {0} (device)", url);
            return retValue;
        }

        /// <summary>
        /// Get Server Command; using deviceCache hash table
        /// </summary>
        /// <param name="device">Target device</param>
        /// <param name="setting">WebSetting to retrieve</param>
        /// <param name="cached">If a cached result is used</param>
        /// <returns>HtmlDocument value</returns>
        public WebHttpResponse Get(DeviceAddress device, WebSetting setting, out bool cached)
        {
            // cached starts true and is cleared only on a miss, so it tells whether this call was
            // served from deviceCache.
            cached = true;
            // Lookup is two-level: host address first, then the URL-and-credentials key.
            var retValue = deviceCache.Find(device.HostAddress, GetDeviceCacheKey(setting));
            if (retValue == null)
            {
                retValue = Get(device, setting);
                // The fresh response is stored, so later reads of any setting on the same page
                // with the same credentials reuse it.
                deviceCache.Add(device.HostAddress, GetDeviceCacheKey(setting), retValue);
                cached = false;
            }

            return retValue;
        }

        /// <summary>
        /// Process a setting chain on the device and return the final result
        /// </summary>
        /// <param name="device">Target device</param>
        /// <param name="setting">WebSettingChain to process</param>
        /// <returns>Document or response of the last step in the chain</returns>
        public object Get(DeviceAddress device, WebSettingChain setting)
        {
            // The URL is built only for the failure message; PostSetting fetches the start page
            // and posts every chain step, so this read sends form data to the device.
            string url = GetHttpGetUrl(device, setting);
            var retValue = PostSetting(device, setting);

            // PostSetting returns the last step's document or raw response; only null counts as
            // failure.
            if (retValue == null)
            {
                ThrowExceptionMessageWithLogging(
                    new WebSettingException(string.Format("Failed to get valid document from {0}", url)));
            }

            return retValue;
        }

        /// <summary>
        /// Retreive web settings from device
        /// </summary>
        /// <param name="device">device address</param>
        /// <param name="url">Http/Https URL</param>
        /// <param name="credentials">Credentials used for HTTP authentication</param>
        /// <param name="delay">Delay after HTTP GET is performed</param>
        /// <param name="validateTlsCertificate">TLS certificate validation required</param>
        /// <param name="keepAlive">False to indicate that HTTP connection should be closed. True to indicate it should be kept alive</param>
        /// <param name="cookie">Cookie to be posted</param>
        /// <returns>Result of HTTP GET operation</returns>
        public WebHttpResponse Get(DeviceAddress device, string url, NetLibDeviceCredentials credentials, int delay,
            bool keepAlive = false, bool validateTlsCertificate = false, System.Net.Cookie cookie = null)
        {
            string ip = device.HostAddress;
            // The log line carries host, URL and delay but no credentials or cookie.
            string logMessage = string.Format("Web.Get({0},{1},{2})", ip, url, delay);
            Manager.Log.Debug(logMessage);

            WebHttpResponse retValue = null;
            var startTime = DateTime.UtcNow;
            try
            {
                // A new client for each call, bound to the host and given an empty WebProxy that
                // carries no proxy address.
                IEapWebClient httpClient = httpClientFactory.Create(device.HostAddress, InternalHttpClientFactory.Instance,
                    new WebProxy());

                // The optional cookie goes into the client's cookie collection so it is sent with
                // the request.
                if (cookie != null)
                {
                    httpClient.Cookies.Add(cookie);
                }
                // Failing to enable relaxed header parsing is only logged; the request still goes
                // ahead.
                if (!SetAllowUnsafeHeaderParsing())
                {
                    Manager.Log.Error("Web.Get: Failed to enable unsafe header parsing");
                }

                // SleepHalftime is called with the same delay here and again in finally, splitting
                // the wait around the request; the second wait runs even when the request fails.
                Manager.SleepHalftime(delay); // sleep before

                Manager.Log.DebugFormat("Web.Get: Send HTTP GET request ({0})", url);
                // The timer restarts after the first wait so the start time handed to the
                // exception handler marks the request itself.
                startTime = DateTime.UtcNow;
                var requestMessage = CreateHttpRequest(HttpMethod.Get, url, credentials, keepAlive);
               
                // Every request built in this class asks for en-US content through
                // Accept-Language.
                requestMessage.Message.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue("en-US"));
                // retry true allows GetResponse one repeat after a Bad Request reply.
                retValue = GetResponse(httpClient, device, requestMessage, true);
            }
            catch (EapWebProtocolException e)
            {
                // Protocol errors go to the shared handler without a start time; if the handler
                // returns, retValue stays null.
                WebExceptionHandler.Handle(device, this, e.Message, e);
            }
            catch (EapWebException e)
            {
                // Other web errors are passed with startTime so the handler knows when the request
                // began.
                WebExceptionHandler.Handle(device, this, e.Message, startTime, e);
            }
            finally
            {
                Manager.SleepHalftime(delay); // sleep after
            }

            // null when either handler returned instead of throwing.
            return retValue;
        }

        /// <summary>
        /// Takes credentials and keep-alive from the setting.
        /// </summary>
        private static EapHttpRequestMessage CreateHttpRequest(HttpMethod method, String url, WebSetting setting)
        {
            return CreateHttpRequest(method, url, setting.DeviceCredentials, setting.KeepAlive);
        }

        /// <summary>
        /// The request gets a new NetLibDeviceCredentials built from the passed one. A Connection:
        /// keep-alive header is added only when keepAlive is true; otherwise no Connection header
        /// is set here.
        /// </summary>
        private static EapHttpRequestMessage CreateHttpRequest(HttpMethod method, String url, NetLibDeviceCredentials credentials, bool keepAlive = false)
        {
            var request = EapHttpRequestMessage.Create(method, url, new NetLibDeviceCredentials(credentials));
            if (keepAlive)
            {
                request.Headers.Add("Connection", "keep-alive");
            }
            return request;
        }

        /// <summary>
        /// Performs the download, decodes the body and collects cookies. A protocol error whose
        /// reason mentions Bad Request is repeated once without credentials or cookie, and retry
        /// false on that repeat stops further recursion.
        /// </summary>
        private WebHttpResponse GetResponse(IEapWebClient client, DeviceAddress device, EapHttpRequestMessage requestMessage, bool retry)
        {
            WebHttpResponse retValue = null;
            try
            {
                var webResponse = client.DownloadData(requestMessage);


                string contentFormat = null;
                IEnumerable<string> headerValues;
                // Multiple Content-Type values are joined with semicolons, so text/html and
                // charset=utf-8 become text/html;charset=utf-8; a missing header leaves
                // contentFormat null.
                if (webResponse.Headers.TryGetValue("Content-Type", out headerValues))
                {
                    contentFormat =  String.Join(";", headerValues);
                }

                Manager.Log.DebugFormat("Web.Get: Received HTTP GET response from ({0})", requestMessage.RequestUri);

                // The body is decoded as UTF-8 whatever charset Content-Type names, then handed to
                // WebHttpResponse together with the content type and the document builder.
                retValue = new WebHttpResponse(Encoding.UTF8.GetString(webResponse.Content), contentFormat, itsHtmlDocumentBuilder);

                // Persist cookies
                IEnumerable<string> setCookiesValues;
                // Set-Cookie values go into the returned response's own cookie container against
                // the request URI, not into the client, so they travel with the response.
                if (webResponse.Headers.TryGetValue("Set-Cookie", out setCookiesValues))
                {
                    var cookiesList = setCookiesValues.ToList();
                    if (cookiesList.Any())
                    {
                        retValue.Cookies.SetCookies(requestMessage.RequestUri, string.Join(";", cookiesList));
                    }
                }

                Manager.Log.DebugFormat("Web.Get: Returning document from {0} to caller", requestMessage.RequestUri);

            }
            catch (EapWebProtocolException e)
            {
                if (e.Reason.Contains("Bad Request") & retry)
                {
                    // The copy keeps method and URI, takes over the original headers object and
                    // drops Cookie from it before resending.
                    var requestMessageCopy = EapHttpRequestMessage.Create(requestMessage.Method,requestMessage.RequestUri.ToString(),null); // retry with default credentials
                    requestMessageCopy.Headers = requestMessage.Headers;
                    if(requestMessageCopy.Headers.Contains("Cookie"))
                        requestMessageCopy.Headers.Remove("Cookie");

                    // retry is false here, so a second Bad Request on the copy goes to the handler
                    // instead of repeating again.
                    retValue = GetResponse(client, device, requestMessageCopy, false);
                }
                else
                {
                    // Any other protocol error, or one after the single repeat, goes to the shared
                    // handler; if it returns, retValue stays null.
                    WebExceptionHandler.Handle(device, this, e.Message, e);
                }
            }
            catch (EapWebException e)
            {
                // This method keeps no timer, so the current time is passed as the start time.
                WebExceptionHandler.Handle(device, this, e.Message, DateTime.UtcNow, e);
            }

            return retValue;
        }

        /// <summary>
        /// Post form data
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="setting">Set operation</param>
        /// <param name="url">URL to be equipped to form</param>
        /// <param name="formData">Prepared form data to be posted</param>
        /// <param name="keepAlive">False to close, True to keep alive</param>
        /// <returns>Response or Document</returns>
        private object Set(DeviceAddress device, WebSetting setting, string url, string formData, bool keepAlive)
        {
            string logMessage = String.Format("Web.Set({0},{1})", url, setting.ObfuscateFormData(formData));
            Manager.Log.Debug(logMessage);
            object retValue = null;
            var startTime = DateTime.UtcNow;
            try
            {
                IEapWebClient httpClient = httpClientFactory.Create(device.HostAddress, InternalHttpClientFactory.Instance,
                    new WebProxy());
                if (setting.HttpCookie != null)
                {
                    httpClient.Cookies.Add(setting.HttpCookie);
                }
                if (!SetAllowUnsafeHeaderParsing())
                {
                    Manager.Log.Error("Web.Get: Failed to enable unsafe header parsing");
                }

                // Credentials and keep-alive come from the setting.
                var requestMessage = CreateHttpRequest(HttpMethod.Post, url, setting);
                requestMessage.Message.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue("en-US"));
                // The prepared key=value&... string is sent as UTF-8 bytes with the
                // form-urlencoded content type.
                requestMessage.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(formData));
                requestMessage.Content.Headers.ContentType =
                    new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                Manager.Log.DebugFormat("Web.Set: Sending HTTP POST request ({0})", url);
                startTime = DateTime.UtcNow;
                var responseMessage = httpClient.UploadData(requestMessage);

                IEnumerable<string> contentTypes;
                // Contains on the header value list matches whole entries, so only a Content-Type
                // value exactly equal to binary, or an empty body, makes the raw response message
                // the result instead of a parsed document. Without a Content-Type header the reply
                // is parsed even when empty.
                if(responseMessage != null && responseMessage.Headers.TryGetValue("Content-Type", out contentTypes))
                {
                    if(contentTypes.Contains("binary") || responseMessage.Content.Length == 0)
                        return responseMessage;
                }
                
                // With a null response the builder receives null content.
                retValue = itsHtmlDocumentBuilder.GetHtmlDocument(responseMessage?.Content);
                Manager.Log.DebugFormat("Web.Set: Returning response from {0} to caller", url);
            }
            catch (EapWebProtocolException e)
            {
                // The log message is passed as context; if the handler returns, the result stays
                // null, which PostSetting and the PostSettings overloads count as a failed step.
                WebExceptionHandler.Handle(device, this, logMessage, e);
            }
            catch (EapWebException e)
            {
                WebExceptionHandler.Handle(device, this, logMessage, startTime, e);
            }
            return retValue;
        }

        /// <summary>
        /// Post form data using multi-part FormData content
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="url">URL to be equipped to form</param>
        /// <param name="credentials">Device credentials</param>
        /// <param name="multiPartFormContent">Multi-part form data to be posted</param>
        /// <param name="keepAlive">False to close, True to keep alive</param>
        /// <param name="cookie">Cookie to be posted</param>
        /// <returns>Response or Document</returns>
        private object Set(DeviceAddress device, string url, NetLibDeviceCredentials credentials, MultipartFormDataContent multiPartFormContent, bool keepAlive, System.Net.Cookie cookie = null)
        {
            // Only the URL is logged; the multipart body is not.
            string logMessage = String.Format("Web.Set({0})", url);
            Manager.Log.Debug(logMessage);
            // Declared as IHtmlDocument, yet binary or empty replies return the raw response
            // message early, so the object result can be either.
            IHtmlDocument retValue = null;
            var startTime = DateTime.UtcNow;
            try
            {
                IEapWebClient httpClient = httpClientFactory.Create(device.HostAddress, InternalHttpClientFactory.Instance,
                    new WebProxy());
                if (cookie != null)
                    httpClient.Cookies.Add(cookie);

                if (!SetAllowUnsafeHeaderParsing())
                {
                    Manager.Log.Error("Web.Set: Failed to enable unsafe header parsing");
                }

                // Unlike the urlencoded overload, keep-alive comes from the caller and
                // Cache-Control: no-cache is added.
                var requestMessage = CreateHttpRequest(HttpMethod.Post, url, credentials, keepAlive);
                requestMessage.Headers.Add("Cache-Control", "no-cache");
                requestMessage.Message.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue("en-US"));
                // MultipartFormDataContent brings its own multipart/form-data content type with
                // the boundary, so no Content-Type is set here.
                requestMessage.Content = multiPartFormContent;

                Manager.Log.DebugFormat("Web.Set: Sending HTTP POST request ({0})", url);
                startTime = DateTime.UtcNow;
                var responseMessage = httpClient.UploadData(requestMessage);

                IEnumerable<string> contentTypes;
                // Same binary-or-empty rule as the urlencoded overload.
                if (responseMessage != null && responseMessage.Headers.TryGetValue("Content-Type", out contentTypes))
                {
                    if (contentTypes.Contains("binary") || responseMessage.Content.Length == 0)
                        return responseMessage;
                }

                retValue = itsHtmlDocumentBuilder.GetHtmlDocument(responseMessage?.Content);
                Manager.Log.DebugFormat("Web.Set: Returning response from {0} to caller", url);

            }
            catch (EapWebProtocolException e)
            {
                WebExceptionHandler.Handle(device, this, logMessage, e);
            }
            catch (EapWebException e)
            {
                WebExceptionHandler.Handle(device, this, logMessage, startTime, e);
            }

            return retValue;
        }

        /// <summary>
        /// Post XML data sent as string
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="credentials">Device credentials</param>
        /// <param name="url">URL to be equipped to form</param>
        /// <param name="formBody">Content of form data to be posted</param>
        /// <param name="setOperation">Set operation to be used for posting. Default to HttpPost</param>
        /// <returns> Xml response as string </returns>
        public string Post(DeviceAddress device, NetLibDeviceCredentials credentials, string url, string formBody, object setOperation)
        {
            var startTime = DateTime.UtcNow;

            // The client is created outside the try, so a failure in the factory propagates
            // instead of reaching WebExceptionHandler.
            IEapWebClient httpClient = httpClientFactory.Create(device.HostAddress, InternalHttpClientFactory.Instance,
                new WebProxy());

            EapHttpResponseMessage<string> response = null;

            try
            {
                // setOperation is compared through ToString, so an enum member or string named
                // HttpPut selects PUT; null or anything else selects POST.
                var setOper = setOperation?.ToString();
                var requestMessage = setOper != null && setOper.Equals("HttpPut")
                                         ? CreateHttpRequest(HttpMethod.Put, url, credentials)
                                         : CreateHttpRequest(HttpMethod.Post, url, credentials);
                // StringContent defaults to text/plain, so its content type is replaced with
                // form-urlencoded.
                requestMessage.Content = new StringContent(formBody);
                requestMessage.Content.Headers.ContentType =
                    new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                requestMessage.Message.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue("en-US"));
                // UploadString yields the body as a string; the method returns it, or null when a
                // handled error left response unset.
                response = httpClient.UploadString(requestMessage);
            }
            catch (EapWebProtocolException e)
            {
                // No log message is built here, so an empty context string is passed.
                WebExceptionHandler.Handle(device, this, "", e);
            }
            catch (EapWebException e)
            {
                WebExceptionHandler.Handle(device, this, "", startTime, e);
            }

            return response?.Content;
        }

        /// <summary>
        /// Post the WebSetting values to the appropriate FORM element.
        /// </summary>
        /// <param name="device">The device address</param>
        /// <param name="settings">List of web settings for client operation</param>
        /// <param name="form">An HTML FORM document</param>
        /// <returns>DOCUMENT for Html docuemnt, RESPONSE for Response object for binary data (i.e. file download)</returns>
        private object Post(DeviceAddress device, List<WebSetting> settings, IHtmlFormElement form)
        {
            // A null list and a null first element are rejected.
            Validate(settings, new EapNetworkException("Settings are null"));
            Validate(settings.First(), new EapNetworkException("Settings list is empty"));

            // One multipart setting is enough to send the whole form as multipart/form-data;
            // otherwise the form goes URL-encoded with the first setting's keep-alive.
            if (settings.Find(setting => setting.IsMultiPart) == null)
            {
                // No multi part settings so post as urlencoded string
                return PostUrlEncoded(device, settings, form, settings.First().KeepAlive);
            }


            return PostMultiPart(device, settings, form);
        }

        /// <summary>
        /// Serialises the form's elements the way a browser form submission would, using the values
        /// present in the document, including those written by UpdateDocument, and posts them to
        /// the form's action URL. Only the first setting supplies URL, credentials, submit name and
        /// cookie; the others just share the form.
        /// </summary>
        private object PostUrlEncoded(DeviceAddress device, List<WebSetting> settings, IHtmlFormElement form, bool keepAlive)
        {
            bool submitFound = false;

            Validate(settings, new EapNetworkException("Settings list is null"));

            WebSetting setting = settings.First();

            Validate(settings, new EapNetworkException("Settings list is empty"));

            string submitValue = setting.Submit;

            // The page URL is rebuilt from the device and the first setting so the form action can
            // be resolved against it.
            string addressPostUrl = GetHttpGetUrl(device, setting);
            Manager.Log.DebugFormat("Attempting to compose POST for URL {0}", addressPostUrl);
            string formData = null;

            foreach (IHtmlElement element in form.Elements)
            {
                // name wins over id; elements with neither, and any named help in any letter case,
                // are not sent.
                var name = (string)element.GetAttribute("name") ?? (string)element.GetAttribute("id"); // in CoLorado the id attribute was used
                if (name == null || name.ToLower() == "help")
                {
                    continue; // ignore
                }

                var typeString = (string)element.GetAttribute("type");
                // Elements without a type attribute are skipped, so only typed controls are
                // submitted.
                if (typeString == null)
                {
                    continue;
                }

                // A missing value attribute gives null, which UrlEncode passes through and
                // string.Format prints as nothing, so the pair becomes name=.
                var value = (string)element.GetAttribute("value");

                switch (typeString)
                {
                    case "reset":
                        continue; // not a "successful" element; they aren't submitted according to the spec
                    case "checkbox":
                        if (!element.AsHtmlInputElement.Checked)
                        {
                            continue;
                        }
                        break;
                    case "radio":
                        if (!element.AsHtmlInputElement.Checked)
                        {
                            continue;
                        }
                        break;
                    case "submit":
                        // At most one submit button is sent: with setting.Submit set, the first
                        // submit whose name matches it exactly; with it null, the first submit
                        // met. Buttons apply and cancel with Submit cancel send only cancel.
                        if (submitFound || (submitValue != null && String.CompareOrdinal(name, submitValue) != 0))
                        {
                            continue;
                        }
                        submitFound = true;
                        break;
                }

                // Pairs are URL-encoded and joined with &; HttpUtility turns spaces into + and &
                // into %26, so name ip addr with value a&b adds ip+addr=a%26b.
                formData = formData == null ? string.Format("{0}={1}", HttpUtility.UrlEncode(name), HttpUtility.UrlEncode(value)) : string.Format("{0}&{1}={2}", formData, HttpUtility.UrlEncode(name), HttpUtility.UrlEncode(value));
            }

            // The form's action is resolved against the page URL by GetHttpPostUrl.
            string formPostUrl = GetHttpPostUrl(addressPostUrl, form.Action);

            Manager.Log.DebugFormat("Web.Post: Posting form data for form {0} to URL {1}", form.Name, formPostUrl);
            Manager.Log.DebugFormat("    Form data: {0}", setting.ObfuscateFormData(formData));
            // Returns the parsed reply document, or the raw response for binary or empty replies.
            return Set(device, setting, formPostUrl, formData, keepAlive);
        }

        /// <summary>
        /// Builds a multipart/form-data body using the same element rules as PostUrlEncoded, except
        /// that fields named help are kept, and fills file inputs from a setting's stream content.
        /// </summary>
        private object PostMultiPart(DeviceAddress device, List<WebSetting> settings, IHtmlFormElement form)
        {
            bool submitFound = false;

            var setting = settings.First();
            string submitValue = setting.Submit;

            // The boundary is nine dashes plus a fresh GUID in N format, 32 hex digits, so it is
            // unlikely to appear in the field data.
            string boundary = $"---------{Guid.NewGuid():N}";

            var fileContent = new MultipartFormDataContent(boundary);

            foreach (IHtmlElement element in form.Elements)
            {
                var name = (string)element.GetAttribute("name") ?? (string)element.GetAttribute("id"); // in CoLorado the id attribute was used
                if (name == null)
                {
                    continue; // ignore
                }

                var typeString = (string)element.GetAttribute("type");
                if (typeString == null)
                {
                    continue;
                }

                var value = (string)element.GetAttribute("value");

                switch (typeString)
                {
                    case "reset":
                        continue; // not a "successful" element; they aren't submitted according to the spec
                    case "checkbox":
                        if (!element.AsHtmlInputElement.Checked)
                        {
                            continue;
                        }
                        break;
                    case "radio":
                        if (!element.AsHtmlInputElement.Checked)
                        {
                            continue;
                        }
                        break;
                    case "submit":
                        if (submitFound || (submitValue != null && String.CompareOrdinal(name, submitValue) != 0))
                        {
                            continue;
                        }
                        submitFound = true;
                        break;
                }

                // A file input takes its bytes and content type from the setting whose Field
                // equals the input's name, cast to WebSettingStream; the part's file name is the
                // fixed file.pfx.
                if (typeString == "file")
                {
                    var webSetting = (WebSettingStream)settings.Find(entry => string.Equals(entry.Field, name));

                    var bsc = new ByteArrayContent(webSetting.Content);
                    // Name and file name are wrapped in double quotes explicitly.
                    bsc.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = '\"' + name + '\"',
                        FileName = '\"' + "file.pfx" + '\"',
                    };
                    bsc.Headers.ContentType = new MediaTypeHeaderValue(webSetting.ContentType);
                    fileContent.Add(bsc);
                }
                else
                {
                    // Non-file fields without a value attribute are sent as empty parts instead of
                    // being dropped.
                    if (value == null)
                        value = "";

                    var nvc = new ByteArrayContent(Encoding.UTF8.GetBytes(value));
                    // Each ordinary field becomes a part named by the quoted field name, with no
                    // content type of its own.
                    fileContent.Add(nvc, '\"' + name + '\"');
                }
            }


            Manager.Log.DebugFormat("Web.Post: Posting form data for form {0}", form.Name);
            // The target is resolved as on the urlencoded path: page URL from the device and the
            // first setting, then the form action.
            var formPostUrl = GetHttpPostUrl(GetHttpGetUrl(device, setting), form.Action);
            return Set(device, formPostUrl, setting.DeviceCredentials, fileContent, setting.KeepAlive, setting.HttpCookie);
        }

        /// <summary>
        /// Posts a single file part built from the setting's text content, encoded as UTF-8, with
        /// the setting's name, file name and content type. No page is fetched and no form is read,
        /// and setting.Url is passed unchanged, not combined with the device host as on the other
        /// paths.
        /// </summary>
        private object PostMultiPart(DeviceAddress device, WebSettingMultiPartFileUpload setting)
        {

            string boundary = $"---------{Guid.NewGuid():N}";

            var fileContent = new MultipartFormDataContent(boundary);

            var byteContent = new ByteArrayContent(Encoding.UTF8.GetBytes(setting.Content));
            byteContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = '\"' + setting.Name + '\"',
                FileName = '\"' + setting.FileName + '\"',
            };
            byteContent.Headers.ContentType = new MediaTypeHeaderValue(setting.ContentType);
            fileContent.Add(byteContent);

            string setUrl = setting.Url;

            return Set(device, setUrl, setting.DeviceCredentials, fileContent, setting.KeepAlive, setting.HttpCookie);

        }

        /// <summary>
        /// The cast binds the call to the WebSetting overload at compile time, so a chain setting
        /// arriving here is read as a plain page, not through GetSettingValue(WebSettingChain). A
        /// Setting that is not a WebSetting raises InvalidCastException.
        /// </summary>
        public override string GetSettingValue(DeviceAddress device, Setting setting)
        {
            return GetSettingValue(device, (WebSetting)setting);
        }

        /// <summary>
        /// The cast binds the call to the WebSetting overload at compile time, so chain and upload
        /// settings arriving here take the WebSetting path, including VerifySet.
        /// </summary>
        public override void SetSettingValue(DeviceAddress device, Setting setting)
        {
            SetSettingValue(device, (WebSetting)setting);
        }

        /// <summary>
        /// Get setting value; overload to avoid object casting.
        /// </summary>
        /// <param name="device">Target device</param>
        /// <param name="setting">WebSetting to obtain value for</param>
        /// <returns>Value from from setting value attribute</returns>
        public string GetSettingValue(DeviceAddress device, WebSetting setting)
        {
            // Missing device, setting, Url or Field are rejected first.
            ValidateWebGetParameters(device, setting);

            // A value staged by SetSettingValue but not yet written back counts as the current
            // value, so a get after a set sees the new value before WriteBackCache.
            WebSetting webSetting = (WebSetting)clientCache.Find(device.HostAddress, setting.Id);
            if (webSetting != null)
            {
                Manager.Log.DebugFormat("Web.GetSettingValue: ({0},{1}) = ({2}) (client cache)",
                        device.HostAddress, setting.Id, setting.ObfuscateLogValue(webSetting.Value));
                return webSetting.Value;
            }

            bool cached;

            // Falls through to deviceCache or the device; cached only feeds the log line below.
            var webHttpResponse = Get(device, setting, out cached);
            var document = webHttpResponse.HtmlDocument;
            // Non-HTML replies return the raw text body instead.
            if (document == null)
            {
                return webHttpResponse.StringResult;
            }

            string retValue;
            // ReturnSelectOptionsList asks for the select's option list instead of a single field
            // value.
            if (setting.ReturnSelectOptionsList)
            {
                retValue = WebExtensions.GetSelectOptionListByTag(document, setting.Field);
            }
            else
            {
                retValue = WebExtensions.GetValueByTag(document, setting.Field, setting.IsTagFormField);
            }

            // This branch returns String.Empty rather than null for a missing or empty value, so
            // SetSettingValue can call Equals on it.
            if (string.IsNullOrEmpty(retValue))
            {
                Manager.Log.DebugFormat("Web.GetSettingValue: Value attribute not found for {0}", setting.Id);
                retValue = String.Empty;
            }

            Manager.Log.DebugFormat("Web.GetSettingValue ({0},{1}) = ({2}) ({3})",
                device.HostAddress, setting.Id, setting.ObfuscateLogValue(retValue), (cached) ? "cache" : "device");
            return retValue;
        }

        /// <summary>
        /// Runs the whole chain through Get, so a read posts every chain step to the device, then
        /// extracts the field from the final page. Non-HTML results are base64-encoded: a byte
        /// array directly, or the Content of an EapHttpResponseMessage&lt;byte[]&gt;, so bytes 0x4F
        /// 0x4B become T0s=. Any other result gives String.Empty.
        /// </summary>
        public string GetSettingValue(DeviceAddress device, WebSettingChain setting)
        {
            ValidateWebGetParameters(device, setting);

            object document = Get(device, setting);
            var htmlDocument = document as IHtmlDocument;
            string retValue = string.Empty;
            if (htmlDocument != null)
            {
                retValue = WebExtensions.GetValueByTag(htmlDocument, setting.Field, setting.IsTagFormField);

                if (string.IsNullOrEmpty(retValue))
                {
                    Manager.Log.DebugFormat("Web.GetSettingValue: Value attribute not found for {0}", setting.Id);
                }
            }
            else if(document is byte[])
            {
                retValue = Convert.ToBase64String(document as byte[]);
            }
            else if(document is EapHttpResponseMessage<byte[]>)
            {
                retValue = Convert.ToBase64String(((EapHttpResponseMessage<byte[]>)document).Content);
            }

            Manager.Log.DebugFormat("Web.GetSettingValue ({0},{1}) = ({2}) ({3})",
                device.HostAddress, setting.Id, setting.ObfuscateLogValue(retValue), "device");
            return retValue;
        }

        /// <summary>
        /// Writes setting.Value into the in-memory document, not the device, and points
        /// document.Url at setting.Url. Returns false only when the element id is missing and
        /// IgnoreMissingFields is set; otherwise a missing element goes to
        /// ThrowExceptionWithLogging.
        /// </summary>
        public bool UpdateDocument(IHtmlDocument document, WebSetting setting)
        {
            document.Url = setting.Url;

            var element = document.GetElementById(setting.Field);
            if (element == null && !setting.IgnoreMissingFields)
            {
                ThrowExceptionWithLogging(new WebSettingException(string.Format("Field {0} not found in document", setting.Field)));
            }
            else if(element == null && setting.IgnoreMissingFields)
            {
                return false;
            }

            WebExtensions.SetValue(element, setting.Value);

            return true;
        }

        /// <summary>
        /// Set setting value; overload to avoid object casting.
        /// </summary>
        /// <param name="device">Target device</param>
        /// <param name="setting">WebSetting to set</param>
        public void SetSettingValue(DeviceAddress device, WebSetting setting)
        {
            // Value is required on top of the get checks.
            ValidateWebSetParameters(device, setting);
            try
            {
                // Unless AlwaysSet, an unchanged value is not staged. The comparison uses
                // GetSettingValue, so an already staged value or a cached page counts as current,
                // and string.Equals compares ordinally and case-sensitively.
                if (!setting.AlwaysSet && GetSettingValue(device, setting).Equals(setting.Value))
                {
                    Manager.Log.DebugFormat("Web.SetSettingValue ({0}, {1}, {2}) (already set)",
                        device.HostAddress,
                        setting.Id,
                        setting.ObfuscateLogValue(setting.Value));
                    return;
                }

                // Verify value within acceptable range
                VerifySet(device, setting);

                // Staged only; the device gets the value when WriteBackCache posts the host's
                // staged settings.
                clientCache.Add(device.HostAddress, setting.Id, setting);
                Manager.Log.DebugFormat("Web.SetSettingValue ({0}, {1}, {2}) (cached)",
                    device.HostAddress,
                    setting.Id,
                    setting.ObfuscateLogValue(setting.Value));
            }
            catch (Exception ex)
            {
                // With IgnoreSetExceptions any failure from the read, VerifySet or staging is only
                // logged; a failure before staging leaves the setting unstaged.
                if (setting.IgnoreSetExceptions)
                {
                    Manager.Log.Error(ex.Message);       // ignore set exceptions, log
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike the WebSetting overload, this one runs no VerifySet and does not check
        /// IgnoreSetExceptions; reading the current value runs the whole chain on the device.
        /// </summary>
        public void SetSettingValue(DeviceAddress device, WebSettingChain setting)
        {
            ValidateWebSetParameters(device, setting);

            // Overload resolution picks GetSettingValue(WebSettingChain), which returns
            // String.Empty rather than null when no value is found.
            if (!setting.AlwaysSet && GetSettingValue(device, setting).Equals(setting.Value))
            {
                Manager.Log.DebugFormat("Web.SetSettingValue ({0}, {1}, {2}) (already set)",
                    device.HostAddress,
                    setting.Id,
                    setting.ObfuscateLogValue(setting.Value));
                return;
            }

            clientCache.Add(device.HostAddress, setting.Id, setting);
            Manager.Log.DebugFormat("Web.SetSettingValue ({0}, {1}, {2}) (cached)",
                    device.HostAddress,
                    setting.Id,
                    setting.ObfuscateLogValue(setting.Value));
        }

        public void SetSettingValue(DeviceAddress device, WebSettingMultiPartFileUpload setting)
        {
            ValidateWebSetParameters(device, setting);

            // The current value is read through the WebSetting overload of GetSettingValue, a GET
            // of the upload's URL built with GetHttpGetUrl.
            if (!setting.AlwaysSet && GetSettingValue(device, setting).Equals(setting.Value))
            {
                Manager.Log.DebugFormat("Web.SetSettingValue ({0}, {1}, {2}) (already set)",
                    device.HostAddress,
                    setting.Id,
                    setting.ObfuscateLogValue(setting.Value));
                return;
            }

            // Staged like the other kinds; WriteBackCache separates uploads by type and posts them
            // through PostMultiPart.
            clientCache.Add(device.HostAddress, setting.Id, setting);
            Manager.Log.DebugFormat("Web.SetSettingValue ({0}, {1}, {2}) (cached)",
                    device.HostAddress,
                    setting.Id,
                    setting.ObfuscateLogValue(setting.Value));
        }

        /// <summary>
        /// Clear cache for a specific device
        /// </summary>
        /// <param name="device">Target device</param>
        public void ClearCache(DeviceAddress device)
        {
            // Only this host's fetched pages are dropped; staged values in clientCache stay.
            deviceCache.Clear(device.HostAddress);
        }

        public void ClearCache()
        {
            // Drops fetched pages for every host; clientCache is untouched.
            deviceCache.Clear();
        }
        /// <summary>
        /// Perform actual web setting. Iterate through set settings in Web Cache, group by form, perform
        /// individual get/set per form. We may eventually be able to submit all set settings for a device
        /// in a single form submission.
        /// </summary>
        /// <param name="device">Target device</param>
        /// <returns>errors from the document.</returns>
        public string WriteBackCache(DeviceAddress device)
        {
            string host = device.HostAddress;
            string errorMessage = null;

            // The host address must be present.
            Validate(host, new WebSettingException("Invalid host passed to write back method"));
            
            // No staged values for the host means nothing to post, and null is returned.
            Dictionary<string, WebSetting> mySettings = clientCache.Find(host);
            if (mySettings == null)
            {
                // Not an issue, no settings to write back
                return null;
            }

            // Plain settings are those that are neither chains nor uploads; the three groups are
            // posted separately below.
            var webSettingsList = (from kvp in mySettings
                                   where !(kvp.Value is WebSettingChain) && 
                                         !(kvp.Value is WebSettingMultiPartFileUpload)
                                   select kvp.Value).ToList();

            Manager.Log.DebugFormat("Web.WriteBackCache: Clearing client and device caches for {0}", host);
            // Clear out client and device caches
            clientCache.Clear(host);
            // Both caches are emptied before anything is posted, so staged values are gone even if
            // posting throws, and pages are fetched fresh from the device.
            deviceCache.Clear(host);

            if (webSettingsList.Count > 0)
            {
                // Plain settings are posted grouped by form, and their failures are reported
                // through ThrowExceptionMessageWithLogging; this group adds no error text.
                PostSettings(device, webSettingsList);

                // The logged count is mySettings.Count, the total over all three groups.
                Manager.Log.DebugFormat("Web.WriteBackCache: Successfully committed {0} cached settings on {1}",
                    mySettings.Count, host);
            }

            var webSettingsChainList = (from kvp in mySettings
                                        where kvp.Value is WebSettingChain
                                        select (WebSettingChain)kvp.Value).ToList();

            if (webSettingsChainList.Count > 0)
            {
                // The result is the final document or raw response of the last chain.
                var result = PostSettings(device, webSettingsChainList);
                var document = result as IHtmlDocument;
                if (document != null)
                {
                    // The reply page's whole inner HTML becomes the returned error text, so any
                    // HTML reply yields a non-empty string.
                    errorMessage = document.DocumentElement.InnerHtml;
                }
                if (string.IsNullOrEmpty(errorMessage))
                {
                    // A byte array result is rendered as dash-separated hex by BitConverter, so
                    // bytes 0x4F 0x4B give 4F-4B.
                    var responseMessage = result as byte[];
                    if (responseMessage != null && responseMessage.Length > 0)
                        errorMessage = BitConverter.ToString(responseMessage);
                }

                Manager.Log.DebugFormat("Web.WriteBackCache: Successfully committed {0} cached settings on {1}",
                    mySettings.Count, host);
            }

            var webSettingsMultiPartList = (from kvp in mySettings
                                            where kvp.Value is WebSettingMultiPartFileUpload
                                            select (WebSettingMultiPartFileUpload)kvp.Value).ToList();

            if (webSettingsMultiPartList.Count > 0)
            {
                // An HTML reply here replaces any text from the chain group; otherwise the earlier
                // text is kept and, being non-empty, also skips the byte-array fallback.
                var result = PostSettings(device, webSettingsMultiPartList);
                var document = result as IHtmlDocument;
                if (document != null)
                {
                    errorMessage = document.DocumentElement.InnerHtml;
                }
                if (string.IsNullOrEmpty(errorMessage))
                {
                    var responseMessage = result as byte[];
                    if (responseMessage != null && responseMessage.Length > 0)
                        errorMessage = BitConverter.ToString(responseMessage);
                }

                Manager.Log.DebugFormat("Web.WriteBackCache: Successfully committed {0} cached settings on {1}",
                    mySettings.Count, host);
            }

            // null when neither the chain group nor the upload group produced text.
            return errorMessage;

        }

        /// <summary>
        /// Runs each chain in order and carries on past failures; a null result counts as an error,
        /// and all errors are reported together at the end. Only the last chain's result is
        /// returned.
        /// </summary>
        private object PostSettings(DeviceAddress device, List<WebSettingChain> webSettingsList)
        {
            object document = null;
            List<Setting> errorSettings = new List<Setting>();
            foreach (var webSetting in webSettingsList)
            {
                document = PostSetting(device, webSetting);

                if (document == null)
                {
                    //Error, add to error list
                    errorSettings.Add(webSetting);
                }
            }

            if (errorSettings.Count > 0)
            {
                var ex = new WebSettingVerifyException(
                    $"Verify Error: Failed to set {errorSettings.Count} requested items", errorSettings);
                ThrowExceptionMessageWithLogging(ex);
            }

            Manager.Log.DebugFormat("Web.WriteBackCache: Successfully committed {0} cached settings on {1}",
                    webSettingsList.Count, device.HostAddress);

            return document;
        }

        /// <summary>
        /// Fetches the chain's start page, then for each step writes every setting of the step into
        /// the current document, posts the form holding the first updated field, waits, and
        /// continues with the reply as the next step's document.
        /// </summary>
        private object PostSetting(DeviceAddress device, WebSettingChain webSetting)
        {

            int getDelay = 0;
            int settingCount = 0;
            IHtmlDocument document = null;

            // Uses the uncached Get, so the start page comes straight from the device.
            object result = Get(device, (WebSetting)webSetting).HtmlDocument;

            foreach (var webSettingStep in webSetting.SettingsChain)
            {
                List<string> webFieldList = new List<string>(); // Keep track of web fields

                foreach (var fold in webSettingStep)
                {
                    // The reply to the previous step's post is this step's document; a binary or
                    // empty reply is not an IHtmlDocument.
                    document = result as IHtmlDocument;
                    if (document == null)
                    {
                        // settingCount only changes here and the method leaves right after, so 0
                        // is compared with the chain's step count, and a missing document at any
                        // step goes to ThrowExceptionWithLogging; result is returned only if that
                        // call comes back.
                        if (settingCount++ < webSetting.SettingsChain.Count())
                        {
                            // we do not have a document and the chain was not completed
                                ThrowExceptionWithLogging(new WebSettingException("Setting chain terminated with " + settingCount + " unprocessed settings left in chain"));
                        }
                        return result;
                    }


                    // Only fields actually found are recorded; a missing one under
                    // IgnoreMissingFields gives false and is left out of the form lookup.
                    if (UpdateDocument(document, fold))
                    {
                        webFieldList.Add(fold.Field);
                    }

                    // getDelay is not reset between steps, so each step waits for the largest
                    // GetDelay seen so far, in milliseconds for Thread.Sleep.
                    getDelay = Math.Max(getDelay, fold.GetDelay);
                }

                // The form is located by the first updated field; the whole form is posted, so
                // other fields of the step are sent only if they belong to it.
                var formElement = WebExtensions.GetFormByFieldName(document, webFieldList.First());
                // Without a form no post happens, and result keeps its previous value for the next
                // step.
                if (formElement != null)
                {
                    // Post may return a document or the raw response; either becomes the next
                    // step's input.
                    result = Post(device, webSettingStep.ToList<WebSetting>(), formElement);

                    System.Threading.Thread.Sleep(getDelay);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes back plain settings in two phases. First each setting's page is fetched through
        /// deviceCache, the value written into it and the enclosing form found; settings whose
        /// forms compare equal share one list. Then each form is posted once, the device cache is
        /// cleared and the group's settings are re-read by VerifySettings, whose failures join
        /// those from the first phase. Any failure ends in one WebSettingVerifyException covering
        /// all of them.
        /// </summary>
        private void PostSettings(DeviceAddress device, List<WebSetting> webSettingsList)
        {
            string ip = device.HostAddress;
            // Form objects are the keys, so grouping depends on IHtmlFormElement equality.
            Dictionary<IHtmlFormElement, List<WebSetting>> formSettingMap = new Dictionary<IHtmlFormElement, List<WebSetting>>();

            // Exception data structure
            List<Setting> setFailures = new List<Setting>();

            // Create a mapping between settings and the form they apply to
            foreach (WebSetting mySetting in webSettingsList)
            {
                try
                {
                    bool cached;
                    IHtmlDocument document = Get(device, mySetting, out cached).HtmlDocument;
                    // A non-HTML page is skipped silently: the setting is neither posted nor
                    // recorded as failed.
                    if (document == null)
                    {
                        continue;
                    }

                    // The return value is ignored, so a setting whose field is missing under
                    // IgnoreMissingFields still looks up a form by that field.
                    UpdateDocument(document, mySetting);

                    // Find the form the setting applies to
                    var form = WebExtensions.GetFormByFieldName(document, mySetting.Field);
                    if (form != null)
                    {
                        // The page has a form, find or create existing form element in dictionary
                        if (!formSettingMap.ContainsKey(form))
                        {
                            formSettingMap.Add(form, new List<WebSetting>());
                        }

                        // Add to the setting
                        formSettingMap[form].Add(mySetting);
                    }
                    else
                    {
                        // The new web page might be dynamic and not have the form tag
                        Manager.Log.Error("Web.WriteBackCache: no form found for element " + mySetting.Field + " at " + mySetting.Url + " on " + ip);
                    }

                    // deviceDelay keeps the largest SetDelay across all settings and is applied
                    // after every form post.
                    deviceDelay = Math.Max(deviceDelay, mySetting.SetDelay);
                }
                catch (EapHttpTimeoutException)
                {
                    // A timeout stops the whole write-back at once; settings not yet mapped are
                    // neither posted nor recorded.
                    throw; //don't need to process further
                }
                catch (Exception e)
                {
                    // Other errors mark only this setting: the exception goes into its Status, it
                    // joins setFailures, and the loop moves on.
                    mySetting.Status = new EapNetworkException(e.Message, e);
                    setFailures.Add(mySetting);
                }
            }

            // For each web page form, submit the settings which apply
            foreach (var current in formSettingMap)
            {
                // Every setting of the form starts as a candidate failure, so all of them are
                // verified after the post, not only those in a failed post.
                var failedSettings = current.Value.ConvertAll(setting => (Setting)setting);
                try
                {
                        Post(device, current.Value, current.Key);
                    // deviceDelay goes through Manager.GetMilliseconds before Thread.Sleep.
                    if (deviceDelay > 0) // Device delay should be zero unless the hash key has a device delay configured.
                    {
                        System.Threading.Thread.Sleep(Manager.GetMilliseconds(deviceDelay));
                    }
                }
                catch (Exception ex)
                {
                    // An exact type check, so subclasses of EapHttpTimeoutException take the
                    // general path; a timeout reports the whole input list as failed settings.
                    if (ex.GetType() == typeof(EapHttpTimeoutException))
                    {
                        // Timeout, log, throw exception and return
                        failedSettings = webSettingsList.ConvertAll(setting => (Setting) setting);
                        ThrowExceptionMessageWithLogging(new WebSettingVerifyException(string.Format("Verify Error Timeout: Failed to set {0} requested items", setFailures.Count), failedSettings));
                    }

                    // EWS and non web exceptions
                    HandleException(ref failedSettings, ex);
                }

                // Clearing here keeps pages fetched before the post from being reused by cached
                // reads during verification.
                deviceCache.Clear();

                // Now verify that the failed settings actually failed themselves and
                foreach (var actualFailure in VerifySettings(device, failedSettings))
                {
                    // Duplicates are filtered by ConfigItemId, so a setting that already failed in
                    // the first phase is listed once.
                    if (setFailures.Find(item => actualFailure.ConfigItemId == item.ConfigItemId) == null)
                    {
                        setFailures.Add(actualFailure);
                    }
                }
            }
            // Cleared again after all forms, so pages fetched while mapping or verifying are not
            // served to later reads.
            deviceCache.Clear();

            // If there were any errors, return errors to caller
            if (setFailures.Any())
            {
                Manager.Log.Error(string.Format("Web.WriteBackCache: Failed to set {0} items", setFailures.Count));

                var webSettingVerifyException = new WebSettingVerifyException(
                    string.Format("Verify Error: Failed to set {0} requested items", setFailures.Count),
                    setFailures);

                // Each failed setting is handed the aggregate exception through
                // SetExceptionInSettings before it is reported.
                SetExceptionInSettings(setFailures, webSettingVerifyException);

                ThrowExceptionMessageWithLogging(webSettingVerifyException);
            }
        }

        /// <summary>
        /// Posts each upload on its own, in order, without fetching a page; null results are
        /// collected and reported together, and the last upload's result is returned.
        /// </summary>
        private object PostSettings(DeviceAddress device, List<WebSettingMultiPartFileUpload> webSettingMultiPartList)
        {
            object document = null;
            List<Setting> errorSettings = new List<Setting>();
            foreach (var webSettingMultiPart in webSettingMultiPartList)
            {
                document = PostMultiPart(device, webSettingMultiPart);

                if (document == null)
                {
                    //Error, add to error list
                    errorSettings.Add(webSettingMultiPart);
                }
            }

            if (errorSettings.Count > 0)
            {
                var ex = new WebSettingVerifyException(
                    $"Verify Error: Failed to set {errorSettings.Count} requested items", errorSettings);
                ThrowExceptionMessageWithLogging(ex);
            }

            Manager.Log.DebugFormat("Web.WriteBackCache: Successfully committed {0} cached settings on {1}",
                    webSettingMultiPartList.Count, device.HostAddress);

            return document;
        }

        /// <summary>
        /// Checks run in order, so the first missing item decides which exception message is used.
        /// </summary>
        public void ValidateWebGetParameters(DeviceAddress device, WebSetting setting)
        {
            Validate(device, new WebSettingException("Device address not specified."));
            Validate(setting, new WebSettingException("Web setting not specified."));
            Validate(setting.Url, new WebSettingException("Web setting Url not specified."));
            Validate(setting.Field, new WebSettingException("Web setting Field not specified."));
        }

        /// <summary>
        /// Set checks also require Value.
        /// </summary>
        public void ValidateWebSetParameters(DeviceAddress device, WebSetting setting)
        {
            ValidateWebGetParameters(device, setting);
            Validate(setting.Value, new WebSettingException("Web setting Value not specified."));
        }

        /// <summary>
        /// Chains require SettingsChain in place of Value.
        /// </summary>
        public void ValidateWebSetParameters(DeviceAddress device, WebSettingChain setting)
        {
            ValidateWebGetParameters(device, setting);
            Validate(setting.SettingsChain, new WebSettingException("Web setting Value not specified."));
        }
    }

}
