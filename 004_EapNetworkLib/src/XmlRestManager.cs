namespace EapNetworkLib
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Sockets;
    using System.Runtime.Caching;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using EapXmlRepository;

    /// <summary>
    /// Class to handle XmlRest configuration settings
    /// </summary>
    [CLSCompliant(false)]
    public class XmlRestManager : Manager, IXmlRestManager
    {
        /// <summary>
        /// Document cache
        /// </summary>
        private Cache2<string, string, XDocument> deviceCache = new Cache2<string, string, XDocument>();

        /// <summary>
        /// Value cache
        /// </summary>
        private readonly Cache2<string, string, XmlRestSetting> clientCache = new Cache2<string, string, XmlRestSetting>();

        /// <summary>
        /// The http client factory.
        /// </summary>
        private readonly IEapWebClientFactory httpClientFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlRestManager"/> class.
        /// </summary>
        public XmlRestManager(IEapWebClientFactory eapWebClientFactory = null)
        {
            this.httpClientFactory = eapWebClientFactory ?? new EapWebClientFactory();
        }

        /// <summary>
        /// Determines whether the object is an instance of IEnumerable
        /// </summary>
        /// <param name="opaque">Object to test</param>
        /// <returns>True if object is an enumerator</returns>
        public bool IsEnumerable(object opaque)
        {
            return (opaque is IEnumerable) && !(opaque is string);
        }

        /// <summary>
        /// Retrieve the uri for the specified device using the setting
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="setting">XML REST setting</param>
        /// <returns>String representing the full URI</returns>
        internal static string GetXmlRestUrl(DeviceAddress device, XmlRestSetting setting)
        {
            string uri = setting.UriPath;
            string hostAddress = device.HostAddress;
            if (!string.IsNullOrWhiteSpace(hostAddress) && DeviceAddress.IsCloudConnected(hostAddress))
            {
                string[] addressComponents = hostAddress?.Split('|');

                if (addressComponents != null && addressComponents.Length >= 4)
                {
                    // A cloud host is a '|'-separated address; fields 1, 2 (lower-cased) and 3
                    // form the base and the setting's UriPath is appended unchanged. With fewer
                    // than four fields the bare UriPath is returned.
                    uri = addressComponents[1] + "/devices/" + addressComponents[2].ToLower() + "/" + addressComponents[3] + uri;
                }

                return uri;
            }
            else
            {
                // Indexing [0] throws on an empty UriPath; callers validate UriPath before
                // reaching here on the get and set paths.
                if (uri[0] == '/')
                {
                    uri = uri.TrimStart('/');
                }

                if (DeviceAddress.IsSmartDevice(device.HostAddress))
                {
                    // If the path contains port-based tunnelling prefix("/port/Uri" or "/port/wpp" or "/port/usb"), remove it
                    if (Regex.IsMatch(uri, @"(usb|wpp).*:7627"))
                    {
                        uri = Regex.Replace(uri, @"(usb|wpp).*:7627", string.Empty);
                    }

                    // The trim above removed the leading slash, so it is restored here because the
                    // tunnelled resourcePath must be absolute.
                    if (uri[0] != '/')
                    {
                        uri = "/" + uri;
                    }

                    // The whole path, slashes included, is URL-encoded because it travels as one
                    // query parameter to the smart-device tunnel.
                    string resourcePath = WebUtility.UrlEncode(uri);
                    return string.Format(
                        "http://{0}/http?resourceHost=localhost:{1}&resourcePath={2}",
                        hostAddress,
                        setting.Port,
                        resourcePath);
                }
                else
                {
                    // For IPv6 device with link-local address, url with brackets is needed
                    if (device.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        hostAddress = "[" + hostAddress + "]";
                    }

                    // The device's HTTPS port 443 goes to the port in the HTTPS_PORT environment variable when it is set,
                    // the way SNMP_PORT moves SNMP's 161.
                    return string.Format(
                        "{0}://{1}:{2}/{3}",
                        setting.Scheme,
                        hostAddress,
                        setting.Port == 443 && int.TryParse(Environment.GetEnvironmentVariable("HTTPS_PORT"), out int httpsPort) ? httpsPort : setting.Port,
                        uri);
                }
            }
            
        }

        /// <summary>
        /// Get the correct local name-address to send a probe
        /// </summary>
        /// <returns></returns>
        private EndPoint GetLocalEndPoint()
        {
            try
            {
                // Get all ipadddress from dns of the host machine
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

                // Select a local endpoint
                IPEndPoint localEndpoint = new IPEndPoint(IPAddress.Any, 0);
                // Takes the first IPv4 address whose first octet is not 192; if none matches, the
                // IPv4 any-address endpoint is returned.
                for (int i = 0; i < host.AddressList.Length; i++)
                {
                    IPEndPoint candidate = new IPEndPoint(host.AddressList[i], 0);

                    // Check that this is an IPV-4 address
                    if (IsPublicIPv4(candidate))
                    {
                        localEndpoint = candidate;
                        break;
                    }
                }

                return localEndpoint;
            }
            catch (Exception e)
            {
                // The original exception is not kept as InnerException; only its message survives.
                throw new Exception("Not able to get the Local EndPoint Address - " + e.Message);
            }
        }

        private static bool IsPublicIPv4(IPEndPoint ep)
        {
            // Only the first octet is tested, so 10.x and 172.16.x addresses still count here.
            if (ep.AddressFamily == AddressFamily.InterNetwork && ep.Address.GetAddressBytes()[0] != 192)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Send the probe match and get the value from device
        /// </summary>
        /// <param name="device">Device Address</param>
        /// <param name="setting">Settings</param>
        /// <returns>Collection of Probe matches</returns>
        public Collection<XDocument> GetProbeMatchValue(DeviceAddress device, XmlRestSetting setting)
        {
            // Returns null when the setting has no GetTicketId, which makes doc.ToString() below
            // throw before any socket is opened.
            XDocument doc = GenerateGetXmlTicket(device, setting);
            EndPoint localEndPoint = GetLocalEndPoint();

            byte[] sendbuf = new ASCIIEncoding().GetBytes(doc.ToString());
            List<string> receiveMessage = new List<string>();
            Collection<XDocument> probMatchCollection = new Collection<XDocument>();

            try
            {
                // Only IPv4 literals work: the socket is InterNetwork and IPAddress.Parse throws
                // on host names.
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(device.HostAddress), Convert.ToInt32(setting.Port));
                using (Socket tx = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    tx.Bind(localEndPoint);
                    tx.SendTo(sendbuf, ep);

                    // Reads at most five datagrams from the single send.
                    for (int j = 0; j < 5; j++)
                    {
                        byte[] rxbuf = new byte[50000];
                        EndPoint senderEndpoint = new IPEndPoint(IPAddress.Any, 0);

                        // A 10 ms receive timeout after a 500 ms sleep means only datagrams
                        // already queued are read; when none arrive, ReceiveFrom throws
                        // SocketException, which the catch below logs, ending the loop.
                        tx.ReceiveTimeout = 10;

                        // Wait for half second and receive the data
                        System.Threading.Thread.Sleep(500);
                        tx.ReceiveFrom(rxbuf, ref senderEndpoint);

                        System.Threading.Thread.Sleep(500);
                        // The whole 50000-byte buffer is decoded, so trailing NUL characters
                        // follow the payload; the sanitizer below is relied on to make it parse.
                        string probedata = System.Text.Encoding.UTF8.GetString(rxbuf);

                        // Break if we do not receive any data
                        if (string.IsNullOrEmpty(probedata))
                        {
                            break;
                        }
                        else
                        {
                            receiveMessage.Add(probedata);
                        }
                    }
                }                
            }
            catch (Exception e)
            {
                Log.Error("XmlRestManager.GetProbeMatchValue - encountered an exception performing probe to address=" + device.HostAddress + ", exceptionType = " + e.GetType().Name + ", exceptionMessage = " + e.Message);
            }

            try
            {
                foreach (string result in receiveMessage)
                {
                    XDocument xDoc = XDocument.Parse(EapXDocument.SanitizeXmlString(result.ToString()));
                    probMatchCollection.Add(xDoc);
                }
            }
            catch
            {
                // One unparsable reply discards every reply, and the caller gets null rather than
                // a partial collection.
                probMatchCollection = null;
            }

            return probMatchCollection;
        }

        /// <summary>
        /// Get the XML document from a device
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="setting">XML REST setting</param>
        /// <returns>XML document</returns>
        private XDocument Get(DeviceAddress device, XmlRestSetting setting)
        {
            // Fetches and parses the document; transport errors go to WebExceptionHandler and
            // unparsable content yields null.
            string method = "XmlRest.Get(" + device.HostAddress + ", " + setting.UriPath + ", " + setting.GetDelay + ")";
            Log.Debug(method);

            XDocument document = null;
            string url = GetXmlRestUrl(device, setting);
            var callStart = DateTime.UtcNow;
            EapHttpResponseMessage<string> reply = null;
            // This path alone passes the internal handler factory and an empty WebProxy to the
            // client factory.
            var client = this.httpClientFactory.Create(device.HostAddress, InternalHttpClientFactory.Instance, new WebProxy());
            try
            {
                // Best effort attempt
                SleepHalftime(setting.GetDelay);
                // Restarted after the sleep so elapsed-time handling in WebExceptionHandler covers
                // only the call itself.
                callStart = DateTime.UtcNow;

                if (setting.GetOperation == XmlRestOperationType.HttpGet)
                {
                    Log.DebugFormat("XmlRest.Get request (GET) ({0})", setting.UriPath);
                    // GetHttpMethodForGet maps HttpGet to GET; only HttpHead and HttpOptions
                    // change the verb.
                    var httpRequest = CreateBaseHttpRequestFromXmlSettingForGet(url, setting);
                    reply = DownloadString(client, httpRequest);
                }
                else if (setting.GetOperation == XmlRestOperationType.HttpPost)
                {
                    XDocument requestContent = GenerateGetXmlTicket(device, setting);
                    Log.DebugFormat("XmlRest.Get request (POST) ({0}, {1}, {2})", setting.UriPath, setting.GetTicketId, requestContent);
                    // A POST read uses the Set-side method mapping, so SetOperation, not
                    // GetOperation, picks the verb here.
                    var httpRequest = CreateBaseHttpRequestFromXmlSettingForSet(url, setting);
                    httpRequest.Content = new StringContent(requestContent.ToString());
                    if (setting.ContentTypeHeader != null)
                    {
                        httpRequest.Content.Headers.ContentType = setting.ContentTypeHeader.MediaTypeHeaderValue;
                    }

                    reply = client.UploadString(httpRequest);
                }
                else
                {
                    ThrowExceptionMessageWithLogging(new XmlRestSettingException("Operation type " + setting.GetOperation + " is not supported in Get()."));
                }

                if (reply != null)
                {
                    // Checked before the parse below so a SOAP fault surfaces as
                    // XmlRestSettingException rather than as a document.
                    AssertSoapFault(reply.Content);
                    document = XDocument.Parse(reply.Content);
                }
            }
            catch (XmlException xmlException)
            {
                // Check if invalid characters is the issue
                if (string.IsNullOrEmpty(reply?.Content))
                {
                    document = null;
                }
                else
                {
                    try
                    {
                        document = XDocument.Parse(EapXDocument.SanitizeXmlString(reply.Content));
                        Log.Debug(
                            "XmlRest.Get with Invalid characters. ran SanitizeXmlString response ("
                            + setting.UriPath + ","
                            + document?.ToString()
                            + " )");
                    }
                    catch (XmlException)
                    {
                        // ToSafeString keeps control characters from the reply out of the log
                        // line.
                        Log.Error("address=" + device.HostAddress + ", method=XmlRestManager.Get, url=" + url + ", message=Caught xml exception when attempting to parse response, response=" + ToSafeString(reply.Content));
                        document = null;
                    }
                }
            }
            catch (EapWebProtocolException protocolException)
            {
                WebExceptionHandler.Handle(device, this, method, protocolException);
            }
            catch (EapWebException webException)
            {
                WebExceptionHandler.Handle(device, this, method, callStart, webException);
            }
            finally
            {
                // Best effort attempt
                SleepHalftime(setting.GetDelay);
            }

            return document;
        }

        /// <summary>
        /// Download string either using HTTP or HTTPS
        /// </summary>
        /// <param name="client">Web client</param>
        /// <param name="httpRequest">The http request.</param>
        /// <returns>response</returns>
        private static EapHttpResponseMessage<string> DownloadString(IEapWebClient client, EapHttpRequestMessage httpRequest)
        {
            return client.DownloadString(httpRequest);
        }

        /// <summary>
        /// Download data either using HTTP or HTTPS
        /// </summary>
        /// <param name="client">Web client</param>
        /// <param name="httpRequest">The http request.</param>
        /// <returns>Response</returns>
        private static EapHttpResponseMessage<byte[]> DownloadData(IEapWebClient client, EapHttpRequestMessage httpRequest)
        {
            return client.DownloadData(httpRequest);
        }
        
        /// <summary>
        /// Upload string using HTTP operation and either HTTP or HTTPS PUT request
        /// </summary>
        /// <param name="client">Web client</param>
        /// <param name="httpRequest">The http request.</param>
        /// <param name="setting">Original XmlRestSetting object.</param>
        /// <returns>Response</returns>
        private static EapHttpResponseMessage<string> UploadString(IEapWebClient client, EapHttpRequestMessage httpRequest, XmlRestSetting setting)
        {
            // ReadAsStringAsync().ToString() logs the Task's type name, not the body.
            Log.DebugFormat("XmlRest.Set request ({0}) ({1}, {2}", httpRequest.Method, setting.UriPath, setting.ObfuscateTicketValue(httpRequest.Content.ReadAsStringAsync().ToString()));
                return client.UploadString(httpRequest);
        }

        /// <summary>
        /// Create an HTTP request message object using XmlRestSetting.
        /// </summary>
        /// <param name="url">The target url.</param>
        /// <param name="setting">XmlRestSetting object containing given values to use in the object.</param>
        /// <returns>Http request message object.</returns>
        private static EapHttpRequestMessage CreateBaseHttpRequestFromXmlSettingForGet(string url, XmlRestSetting setting)
        {
            return CreateBaseHttpRequestFromXmlSetting(GetHttpMethodForGet(setting.GetOperation), url, setting);
        }

        /// <summary>
        /// Create an HTTP request message object using XmlRestSetting.
        /// </summary>
        /// <param name="url">The target url.</param>
        /// <param name="setting">XmlRestSetting object containing given values to use in the object.</param>
        /// <returns>Http request message object.</returns>
        private static EapHttpRequestMessage CreateBaseHttpRequestFromXmlSettingForSet(string url, XmlRestSetting setting)
        {
            return CreateBaseHttpRequestFromXmlSetting(GetHttpMethodForSet(setting.SetOperation), url, setting);
        }

        /// <summary>
        /// Create an HTTP request message object using the given setting parameter and the given http method parameter.
        /// </summary>
        /// <param name="httpMethod">The http method that will be used for the request message's request method.</param>
        /// <param name="url">The target url.</param>
        /// <param name="setting">XmlRestSetting object containing given values to use in the object.</param>
        /// <returns>Http request message object.</returns>
        private static EapHttpRequestMessage CreateBaseHttpRequestFromXmlSetting(HttpMethod httpMethod, string url, XmlRestSetting setting)
        {
            var httpRequest = EapHttpRequestMessage.Create(httpMethod, url, setting.DeviceCredentials);

            // if setting specifies keep alive flag, add it to the webRequest
            if (setting.KeepAlive)
            {
                // With both KeepAlive and ConnectionHeader set, two Connection values are added.
                httpRequest.Headers.Add("Connection", "keep-alive");
            }

            // if setting specifies a nonstandard Connection header value, add it to the webRequest
            if (!string.IsNullOrEmpty(setting.ConnectionHeader))
            {
                httpRequest.Headers.Add("Connection", setting.ConnectionHeader);
            }

            return httpRequest;
        }

        /// <summary>
        /// Retrieves the correct http method from the XmlRestOperationType that applies to 'Get' operation.
        /// </summary>
        /// <param name="operationType">The operation type that needs to be converted into http method</param>
        /// <returns>Http method.</returns>
        private static HttpMethod GetHttpMethodForGet(XmlRestOperationType operationType)
        {
            switch (operationType)
            {
                case XmlRestOperationType.HttpHead:
                    return HttpMethod.Head;
                case XmlRestOperationType.HttpOptions:
                    return HttpMethod.Options;
                default:
                    return HttpMethod.Get;
            }
        }

        /// <summary>
        /// Retrieves the correct http method from the XmlRestOperationType that applies to 'Set' operation.
        /// </summary>
        /// <param name="operationType">The operation type that needs to be converted into http method</param>
        /// <returns>Http method.</returns>
        private static HttpMethod GetHttpMethodForSet(XmlRestOperationType operationType)
        {
            switch (operationType)
            {
                case XmlRestOperationType.HttpDelete:
                    return HttpMethod.Delete;
                case XmlRestOperationType.HttpPatch:
                    // HttpMethod has no static Patch member in .NET Framework 4.5, so the verb is
                    // built by name.
                    return new HttpMethod("PATCH");
                case XmlRestOperationType.HttpPost:
                    return HttpMethod.Post;
                case XmlRestOperationType.HttpPut:
                    return HttpMethod.Put;
                default:
                    // Unlisted operations fall back to POST; ValidateSetOperation rejects HttpGet,
                    // HttpNull and HttpOptions before the set path.
                    return HttpMethod.Post;
            }
        }

        /// <summary>
        /// Convert string data to use "." instead of control character
        /// </summary>
        /// <param name="value">Original string</param>
        /// <returns>Converted string</returns>
        private static string ToSafeString(string value)
        {
            // \p{C} covers control, format, surrogate and unassigned code points; each run becomes
            // one ".".
            return value == null ? "NULL" : Regex.Replace(value, @"\p{C}+", ".");
        }

        /// <summary>
        /// Assert no soap fault
        /// </summary>
        /// <param name="result">Result from XML REST get</param>
        private void AssertSoapFault(string result)
        {
            if (!string.IsNullOrEmpty(result))
            {
                try
                {
                    XDocument xDoc = XDocument.Parse(result);

                    // The "s" prefix resolves only if the reply itself declares it, since
                    // GetNamespaceManager reads prefixes from the document.
                    string soapFaultText = GetXmlNodeValue(xDoc, "//s:Fault/s:Reason/s:Text");
                    if (soapFaultText != null)
                    {
                        XElement soapFault = xDoc.XPathSelectElement("//s:Fault", this.GetNamespaceManager(xDoc));
                        if (soapFault != null)
                        {
                            // This absolute path searches the whole document, not just the Fault;
                            // local-name() matching ignores namespace prefixes.
                            XElement soapFaultDetails = soapFault.XPathSelectElement("//*[local-name()=\'Detail\']//*[local-name()=\'ExtensionData\']//*[local-name()=\'AggregatedConstraintsErrors\']//*[local-name()=\'Results\']//*[local-name()=\'Result\']//*[local-name()=\'Error\']");
                            if (soapFaultDetails != null)
                            {
                                // When the fault has nested error details they become the inner
                                // exception's message; otherwise the throw below carries only the
                                // reason text and the fault XML.
                                ThrowExceptionMessageWithLogging(new XmlRestSettingException(string.Format("Soap fault: {0} - {1}", soapFaultText, soapFault), new Exception(soapFaultDetails.Value)));
                            }

                            ThrowExceptionMessageWithLogging(new XmlRestSettingException(string.Format("Soap fault: {0} - {1}", soapFaultText, soapFault)));
                        }
                    }
                }
                catch (XmlException e)
                {
                    // Only parse errors are caught here; the XmlRestSettingException thrown above
                    // propagates to the caller.
                    Log.Error("Error parsing response - exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                }
            }
        }

        /// <summary>
        /// Set the XML document to a device
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="setting">XML REST setting</param>
        /// <param name="document">XML document to set</param>
        /// <returns>XmlRestResponse</returns>
        private XmlRestResponse Set(DeviceAddress device, XmlRestSetting setting, XDocument document)
        {
            // Checked here too because document.ToString() below would throw before the string
            // overload validates.
            Validate(document, new XmlRestSettingException("No set document generated"));
            return this.Set(device, setting, document.ToString());
        }

        /// <summary>
        /// Set the document to a device
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="setting">XML REST setting</param>
        /// <param name="document">Document to set</param>
        /// <returns>XmlRestResponse</returns>
        private XmlRestResponse Set(DeviceAddress device, XmlRestSetting setting, string document)
        {
            Validate(device, new XmlRestSettingException("Device address not specified"));
            this.ValidateXmlRestSetParameters(device, setting);
            Validate(document, new XmlRestSettingException("No set document generated"));

            string method = "XmlRest.Set(" + device.HostAddress + "," + setting.Id + ")";
            Log.Debug(method);

            string url = GetXmlRestUrl(device, setting);
            var callStart = DateTime.UtcNow;
            // Set the result
            XmlRestResponse response = null;
            var client = this.httpClientFactory.Create(device.HostAddress);

            try
            {
                // Restarted here so elapsed-time handling in WebExceptionHandler excludes the
                // setup steps.
                callStart = DateTime.UtcNow;
                string xmlString = string.Empty;

                // Fix the XML first
                if (document != null)
                {
                    // Whitespace between tags is stripped before posting; the device gets the
                    // compacted form.
                    xmlString = NormalizeXml(document);
                }

                var httpRequest = CreateBaseHttpRequestFromXmlSettingForSet(url, setting);
                httpRequest.Content = new StringContent(xmlString);
                if (setting.ContentTypeHeader != null)
                {
                    httpRequest.Content.Headers.ContentType = setting.ContentTypeHeader.MediaTypeHeaderValue;
                }

                var reply = UploadString(client, httpRequest, setting);

                // The response is built before the fault check, so on a fault the exception
                // propagates and the response is lost.
                response = new XmlRestResponse(reply);
                AssertSoapFault(reply.Content);

                Log.Debug("Returning response from " + url + " to caller");
            }
            catch (EapWebProtocolException eapWebProtocolException)
            {
                // Workaround for FW 2013 and XDM, where /AccessControl/Permissions.xml is supposed to fail
                this.GetValue(eapWebProtocolException);

                WebExceptionHandler.Handle(device, this, method, eapWebProtocolException);
            }
            catch (EapWebException webException)
            {
                WebExceptionHandler.Handle(device, this, method, callStart, webException);
            }

            return response;
        }

        /// <summary>
        /// Workaround for FW 2013 and XDM, where /AccessControl/Permissions.xml is supposed to fail
        /// </summary>
        /// <param name="e">EapWebProtocolException</param>
        private void GetValue(EapWebProtocolException e)
        {
            try
            {
                if (e.Uri == null)
                {
                    return;
                }

                // Only these two paths are mapped; other protocol errors return without action.
                if (e.Uri.AbsolutePath.Contains("/AccessControl/Permissions.xml") || e.Uri.AbsolutePath.Contains("/AccessControl/Roles"))
                {
                    bool isXml = false;

                    string result = e.Content;

                    if (result != null)
                    {

                        try
                        {
                            EapXDocument.CreateXmlDocument(result);
                            isXml = true;
                        }
                        catch
                        {
                            isXml = false;
                        }
                        
                    }

                    if (isXml.Equals(true) && result != null)
                    {
                        XmlDocument doc = EapXDocument.CreateXmlDocument(result);
                        string finalMessage = string.Empty;
                        // Keeps the last err:Type element's inner XML; with no such element the
                        // message is empty.
                        foreach (var item in doc.GetElementsByTagName("err:Type"))
                        {
                            finalMessage = ((XmlNode)item).InnerXml;
                        }

                        ThrowExceptionMessageWithLogging(new XmlRestSettingException(finalMessage, new Exception(finalMessage)));
                    }
                }
            }
            catch (XmlException xmlException)
            {
                Log.Error("Failed to load error xml: exceptionType = " + xmlException.GetType().Name + ", exceptionMessage = " + xmlException.Message);
            }
        }

        /// <summary>
        /// Normalize the xml to remove white spaces between elements
        /// </summary>
        /// <param name="xmlString">Xml string</param>
        /// <returns>Normalized Xml string</returns>
        private string NormalizeXml(string xmlString)
        {
            var replacement = new Regex(@">\s*<");
            // Example: "<a>\n  <b/>\n</a>" becomes "<a><b/></a>". Whitespace-only text content
            // between tags goes too.
            return replacement.Replace(xmlString, "><");
        }

        /// <summary>
        /// Retrieve the value from an XML document via XmlRest
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="setting">Setting to get</param>
        /// <returns>Setting value obtained from the device</returns>
        public override string GetSettingValue(DeviceAddress device, Setting setting)
        {
            return this.GetSettingValue(device, (XmlRestSetting)setting);
        }

        /// <summary>
        /// Gets the namespace manager for the XML document.
        /// </summary>
        /// <param name="document">The XML document.</param>
        /// <returns>The namespace manager.</returns>
        public XmlNamespaceManager GetNamespaceManager(XDocument document)
        {
            // A default namespace declaration (xmlns="...") is registered under its own URI as the
            // prefix, so XPath can name it only through that URI string.
            IEnumerable<KeyValuePair<string, string>> namespaceDefinitions = 
                from a in document.Descendants().Attributes().Cast<XAttribute>()
                where a.IsNamespaceDeclaration
                select new KeyValuePair<string, string>(
                    a.Name.Namespace == XNamespace.None ? a.Value : a.Name.LocalName, 
                    a.Value);
             XmlNamespaceManager namespaceManager = new XmlNamespaceManager(new NameTable());
                foreach (KeyValuePair<string, string> namespaceDefinition in namespaceDefinitions)
                {
                    // AddNamespace throws on "xml" or "xmlns" prefixes being rebound; a prefix
                    // declared twice keeps the last URI.
                    namespaceManager.AddNamespace(namespaceDefinition.Key, namespaceDefinition.Value);
                }
                return namespaceManager;
            }
         
        /// <summary>
        /// Traverse XML document using the given XPath and return an iterator
        /// </summary>
        /// <param name="document">XML document</param>
        /// <param name="xpath">XPath expression</param>
        /// <returns>Iterator as an object</returns>
        private object GetXmlIterator(XDocument document, string xpath)
        {
            Validate(document, new XmlRestSettingException("document was not specified"));
            Validate(xpath, new XmlRestSettingException("xpath was not specified"));

            XmlNamespaceManager manager = GetNamespaceManager(document);
            object result = null;
            try
            {
                // XPathEvaluate returns a node sequence, or a bool, double or string for scalar
                // expressions; IsEnumerable tells them apart.
                result = document.XPathEvaluate(xpath, manager);
            }
            catch (XPathException e)
            {
                // A bad expression gives null, which callers treat like a missing node.
                Log.WarnFormat("  Failed to get iterator for xpath {0} - {1}", xpath, e.Message);
            }

            return result;
        }

        /// <summary>
        /// Get the value for the given xpath
        /// </summary>
        /// <param name="document">XML document</param>
        /// <param name="xpath">XPath expression</param>
        /// <returns>Value</returns>
        public string GetXmlNodeValue(XDocument document, string xpath)
        {
            object xmlIterator = this.GetXmlIterator(document, xpath);
            string value = null;

            if (xmlIterator != null)
            {
                // Strings are IEnumerable too, so IsEnumerable is used to keep scalar results out
                // of this branch.
                if (this.IsEnumerable(xmlIterator))
                {
                    List<string> texts = new List<string>();
                    foreach (object opaque in (IEnumerable)xmlIterator)
                    {
                        if (opaque is XElement)
                        {
                            XElement element = (XElement)opaque;

                            if (element.HasElements)
                            {
                                Log.DebugFormat("  Element at {0} contains {1} element(s)", xpath, element.Descendants().Count());
                                // An element with children yields its full XML; leaf elements
                                // yield only their text.
                                texts.Add(element.ToString());
                            }
                            else
                            {
                                texts.Add(element.Value);
                            }
                        }
                        else if (opaque is XAttribute)
                        {
                            texts.Add(((XAttribute)opaque).Value);
                        }
                        else if (opaque is XDocument)
                        {
                            texts.Add(((XDocument)opaque).ToString());
                        }
                        else
                        {
                            Log.DebugFormat("  Xpath {0} does not refer to a document, element, attribute", xpath);
                        }
                    }

                    if (texts.Count > 0)
                    {
                        // Several matches join with "|"; for example two <Tray> values "A4" and
                        // "Letter" give "A4|Letter". An empty match gives null.
                        value = string.Join("|", texts.ToArray());
                    }
                }
                else
                {
                    // Scalar XPath results (count(), boolean(), string()) are returned via
                    // ToString; doubles use the current culture.
                    value = xmlIterator.ToString();
                }
            }
            else
            {
                Log.WarnFormat("Element with xpath {0} not found in document", xpath);
            }
            
            return value;
        }

        /// <summary>
        /// Used to get a raw XML stream from a IPP device
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="setting">Setting to get</param>
        /// <returns>Setting value obtained from the device</returns>
        public string GetSettingValue(DeviceAddress device, XmlRestSetting setting)
        {
            this.ValidateXmlRestGetParameters(device, setting);

            // First, check the in-memory cache
            XmlRestSetting clientResult = this.clientCache.Find(device.HostAddress, setting.Id);
            // A value queued by SetSettingValue but not yet written is returned as though read
            // from the device.
            if (clientResult != null)
            {
                Log.DebugFormat("XmlRest.GetSettingValue({0},{1}) = {2} (client cache)", device.HostAddress, setting.Id, setting.ObfuscateLogValue(clientResult.Value));
                return clientResult.Value;
            }

            string cacheString = "(device cache)";
            XDocument document = null;
            if (setting.CacheGet)
            {
                // The device cache is consulted only when CacheGet is set, but
                // GetSettingCollection below always uses and fills it.
                document = this.deviceCache.Find(device.HostAddress, this.GetDeviceCacheKey(setting));
            }

            if (document == null)
            {
                document = this.Get(device, setting);
                cacheString = "(device)";
            }

            if (document == null)
            {
                Log.Error("XmlRest.GetSettingValue: Failed to retrieve document from " + device.HostAddress);
                return null;
            }

            // Invoke the XPath expression that will return the desired result
            string result = this.GetXmlNodeValue(document, setting.Xpath);

            // Store the result in the cache
            if (setting.CacheGet)
            {
                // Cache the whole document (not just the result)
                this.deviceCache.Add(device.HostAddress, this.GetDeviceCacheKey(setting), document);
            }

                // Log the result
                Log.DebugFormat("XmlRest.GetSettingValue({0},{1}) = ({2}) {3}", device.HostAddress, setting.Id, setting.ObfuscateLogValue(result), cacheString);
                
            // Return it

            return result;
        }

        /// <summary>
        /// This method is highly contextual in that it is optimized for the XML REST JOB PROGRESS MINI REST XI call.
        /// We return an EapHttpResponseMessage because just a message is does not retain meaning past
        /// its context and we have a lot of messages.
        /// </summary>
        /// <param name="device">A DeviceAddress object.</param>
        /// <param name="setting">An XmlRestSetting object.</param>
        /// <returns>An EapHttpResponseMessage object:
        /// StatusCode = device.ToolingStatusCode,
        /// ReasonPhrase = device.ToolingStatusMessage
        /// </returns>
        public EapHttpResponseMessage<string> GetRawData(DeviceAddress device, XmlRestSetting setting)
        {
            EapHttpResponseMessage<string> reply = null;
            string method = "XmlRest.GetRawData(" + device.HostAddress + ", " + setting.UriPath + ", " + setting.GetDelay + ")";
            Log.Debug(method);

            var callStart = DateTime.UtcNow;
            var client = this.httpClientFactory.Create(device.HostAddress);
            try
            {
                string url = GetXmlRestUrl(device, setting);
                // Smart and Wpp hosts pass even when the URL scheme is neither http nor https.
                var result = Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp || DeviceAddress.IsSmartDevice(device.HostAddress) || DeviceAddress.IsWppDevice(device.HostAddress));
                if (result)
                {
                    // If the URL fails the check, null is returned with no request and no log
                    // entry.
                    var httpRequest = CreateBaseHttpRequestFromXmlSettingForGet(url, setting);
                    reply = DownloadString(client, httpRequest);
                }
            }
            catch (EapWebProtocolException protocolException)
            {
                WebExceptionHandler.Handle(device, this, method, protocolException);
            }
            catch (EapWebException webException)
            {
                WebExceptionHandler.Handle(device, this, method, callStart, webException);
            }

            return reply;
        }

        /// <summary>
        /// This method is highly contextual in that it is optimized for the XML REST JOB PROGRESS MINI REST XI call.
        /// We return an EapHttpResponseMessage because just a message is does not retain meaning past
        /// its context and we have a lot of messages.
        /// </summary>
        /// <param name="device">A DeviceAddress object.</param>
        /// <param name="setting">An XmlRestSetting object.</param>
        /// <returns>An EapHttpResponseMessage object:
        /// Content contains a Byte array,
        ///StatusCode = statusCode,
        ///ReasonPhrase = reasonPhrase
        ///</returns>
        public EapHttpResponseMessage<byte[]> GetRawDataByte(DeviceAddress device, XmlRestSetting setting)
        {
            EapHttpResponseMessage<byte[]> reply = null;
            string method = "XmlRest.GetRawDataByte(" + device.HostAddress + ", " + setting.UriPath + ", " + setting.GetDelay + ")";
            Log.Debug(method);

            var callStart = DateTime.UtcNow;
            var client = this.httpClientFactory.Create(device.HostAddress);
            try
            {
                string url = GetXmlRestUrl(device, setting);
                var result = Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp || DeviceAddress.IsSmartDevice(device.HostAddress) || DeviceAddress.IsWppDevice(device.HostAddress));
                if (result)
                {
                    var httpRequest = CreateBaseHttpRequestFromXmlSettingForGet(url, setting);
                    reply = DownloadData(client, httpRequest);
                }
            }
            catch (EapWebProtocolException protocolException)
            {
                WebExceptionHandler.Handle(device, this, method, protocolException);
            }
            catch (EapWebException webException)
            {
                WebExceptionHandler.Handle(device, this, method, callStart, webException);
            }

            return reply;
        }

        /// <summary>
        /// This method is highly contextual in that it is optimized for the mobile app service.
        /// We return an EapHttpResponseMessage because just a message is does not retain meaning past
        /// its context and we have a lot of messages.
        /// </summary>
        /// <param name="device">A DeviceAddress object.</param>
        /// <param name="xmlRestSetting">An XmlRestSetting object.</param>
        /// <param name="ticket">The ticket for writing an XML document.</param>
        /// <returns>An EapHttpResponseMessage object:
        /// Content contains a string,
        ///StatusCode = statusCode,
        ///ReasonPhrase = reasonPhrase
        ///</returns>
        public EapHttpResponseMessage<string> SetRawData(DeviceAddress device, XmlRestSetting xmlRestSetting, string ticket)
        {
            EapHttpResponseMessage<string> reply = null;
            var method = "XmlRest.SetRawData(" + device.HostAddress + ", " + xmlRestSetting.UriPath + ", " + xmlRestSetting.GetDelay + ")";
            Log.Debug(method);
            var callStart = DateTime.UtcNow;
            var url = GetXmlRestUrl(device, xmlRestSetting);
            var client = this.httpClientFactory.Create(device.HostAddress); 

            try
            {
                var httpRequest = CreateBaseHttpRequestFromXmlSettingForSet(url, xmlRestSetting);
                httpRequest.Content = new StringContent(ticket);
                if (xmlRestSetting.ContentTypeHeader != null)
                {
                    httpRequest.Content.Headers.ContentType = xmlRestSetting.ContentTypeHeader.MediaTypeHeaderValue;
                }

                reply = UploadString(client, httpRequest, xmlRestSetting);
                
            }
            catch (EapWebProtocolException protocolException)
            {
                WebExceptionHandler.Handle(device, this, method, protocolException);
            }
            catch (EapWebException webException)
            {
                WebExceptionHandler.Handle(device, this, method, callStart, webException);
            }

            return reply;
        }

        /// <summary>
        /// Get a collection of values from the device using the XML REST setting's xpath expression
        /// </summary>
        /// <param name="device">Device to call</param>
        /// <param name="setting">XML REST setting</param>
        /// <returns>Collection of elements that match the XML REST setting's xpath</returns> 
        public IEnumerable<XElement> GetSettingCollection(DeviceAddress device, XmlRestSetting setting)
        {
            // Sanity check inputs
            this.ValidateXmlRestGetParameters(device, setting);

            string cacheString = "(device cache)";
            XDocument document = this.deviceCache.Find(device.HostAddress, this.GetDeviceCacheKey(setting));
            if (document == null)
            {
                document = this.Get(device, setting);
                cacheString = "(device)";
            }

            if (document == null)
            {
                Log.Error("XmlRest.GetSettingCollection: Failed to retrieve document from " + device.HostAddress);
                return null;
            }

            // Invoke the XPath expression that will return the desired results
            object xmlIterator = this.GetXmlIterator(document, setting.Xpath);

            // Find the elements it refers to...
            IEnumerable<XElement> elements = null;
            if (this.IsEnumerable(xmlIterator))
            {
                // Cast<XElement> throws on attributes or text nodes when enumerated at ToArray
                // below, so the XPath must select only elements.
                elements = ((IEnumerable)xmlIterator).Cast<XElement>();
            }

            if (elements == null)
            {
                elements = Enumerable.Empty<XElement>();
            }

            XElement[] stableElements = elements as XElement[] ?? elements.ToArray();

            // Log the results
            Log.DebugFormat("XmlRest.GetSettingCollection({0},{1}) = ({2} element(s)) {3}", device.HostAddress, setting.Id, stableElements.Count(), cacheString);

            // Cached unconditionally, ignoring CacheGet.
            this.deviceCache.Add(device.HostAddress, this.GetDeviceCacheKey(setting), document);

            return stableElements;
        }

        /// <summary>
        /// Set the value inside an XML document via XmlRest
        /// </summary>
        /// <param name="device">Device address</param>
        /// <param name="setting">Setting to set</param>
        public override void SetSettingValue(DeviceAddress device, Setting setting)
        {
            this.SetSettingValue(device, (XmlRestSetting)setting);
        }

        /// <summary>
        /// Cache an XML setting where multiple settings are sent to the device at once via XML.
        /// </summary>
        /// <param name="device">Device address to set the value</param>
        /// <param name="setting">XML REST setting, which contains the value to set</param>
        public void SetSettingValue(DeviceAddress device, XmlRestSetting setting)
        {
            this.ValidateXmlRestSetParameters(device, setting);

            if (!setting.AlwaysSet)
            {
                // Reads through the client cache first, so a second request with the value already
                // queued returns early.
                string currentValue = this.GetSettingValue(device, setting);

                Log.DebugFormat("XmlRest.SetSettingValue: Requested value = {0}, current value = {1}", setting.ObfuscateLogValue(setting.Value), setting.ObfuscateLogValue(currentValue));

                // Comparison is ordinal and case-sensitive against the raw string from
                // GetXmlNodeValue, including "|"-joined multi-matches.
                if (currentValue != null && currentValue.Equals(setting.Value))
                {
                    Log.DebugFormat("XmlRest.SetSettingValue ({0},{1}) = {2} (already set)", device.HostAddress, setting.Id, setting.ObfuscateLogValue(setting.Value));
                    return;
                }
            }
            else
            {
                Log.DebugFormat("XmlRest.SetSettingValue ({0},{1}) = {2} (always set)", device.HostAddress, setting.Id, setting.ObfuscateLogValue(setting.Value));
            }

            // Cache the result write it to the device
            this.clientCache.Add(device.HostAddress, setting.Id, setting);
            Log.DebugFormat("XmlRest.SetSettingValue ({0},{1}) = {2} (cached)", device.HostAddress, setting.Id, setting.ObfuscateLogValue(setting.Value));
        }

        /// <summary>
        /// Set the value of an XML attribute or XML element containing text using the given xpath
        /// </summary>
        /// <param name="document">XML document</param>
        /// <param name="xpath">XPath expression that will return an attribute or an element</param>
        /// <param name="value">Value to set</param>
        public bool SetXmlNodeValue(XDocument document, string xpath, string value)
        {
            object xmlIterator = this.GetXmlIterator(document, xpath);
            // A scalar XPath result, or null from a bad expression, cannot be assigned to.
            if (!this.IsEnumerable(xmlIterator))
            {
                Log.Error("XmlRest.SetXmlNodeValue: XPath did not evaluate to a node set");
                return false;
            }

            // An empty node set leaves the loop at once and reports true although nothing changed.
            foreach (object opaque in (IEnumerable)xmlIterator)
            {
                if (opaque is XElement)
                {
                    ((XElement)opaque).Value = value;
                }
                else if (opaque is XAttribute)
                {
                    ((XAttribute)opaque).Value = value;
                }
                else
                {
                    // Earlier nodes in the set may already have been changed when this returns
                    // false.
                    Log.Error("XmlRest.SetXmlNodeValue: Node not found or is not an element or attribute!");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clear the document cache for a device
        /// </summary>
        /// <param name="device">The device whose document cache should be cleared</param>
        public void ClearCache(DeviceAddress device)
        {
            this.deviceCache.Clear(device.HostAddress);
        }

        /// <summary>
        /// Clear all document caches for all devices
        /// </summary>
        public void ClearCache()
        {
            this.deviceCache.Clear();
        }

        /// <summary>
        /// Generate a GET XML document that should be used to retrieve a value.  This method will look at the GetTicket document and
        /// generate a document with all the necessary tags in place. 
        /// </summary>
        /// <param name="device">A DeviceAddress object that is only used to generate the TO element for the XML document.</param>
        /// <param name="setting">An XmlRestSetting object where the GetTicketId and Selectors (to retrieve the value) are specified.</param>
        /// <returns>An XDocument that should be sent to the device when retrieving a value.</returns>
        public XDocument GenerateGetXmlTicket(DeviceAddress device, XmlRestSetting setting)
        {
            if (string.IsNullOrEmpty(setting.GetTicketId))
            {
                return null;
            }

            var ticketId = new TicketId(setting.GetTicketId);
            var builder = new PackageDocumentCreator(ticketId.Package);

            if (ticketId.HasDocument)
            {
                builder.CreateDocument(ticketId.Document);
            }
            else
            {
                builder.CreateDocument();
            }

            var placeHolders = builder.GetValueHints();
            var hints = new Dictionary<string, string>
                            {
                               { "ToHeader", GetXmlRestUrl(device, setting) }
                            };

            // Union of KeyValuePairs drops only exact key-and-value duplicates; a selector named
            // "ToHeader" with another value makes ToDictionary throw.
            hints = hints.Union(setting.Selectors).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            if (setting.AdditionalHintValues.Count() > 0)
            {
                foreach (var hint in setting.AdditionalHintValues)
                {
                    // Add throws if an additional hint reuses a key already present.
                    hints.Add(hint.Key, hint.Value);
                }
            }

            if (hints.ContainsKey("SelectorGetValue"))
            {
                if (hints.ContainsKey("SelectorValue"))
                {
                    // SelectorGetValue outranks SelectorValue in get tickets, so one selector set
                    // can carry different values for reads and writes.
                    hints["SelectorValue"] = hints["SelectorGetValue"];
                }
                else
                {
                    hints.Add("SelectorValue", hints["SelectorGetValue"]);
                }
            }

            // Iterate through the ValueHint objects of a package and set the values if we have specified it.  If we
            // don't have a corresponding hint for a valueHint, it will remain empty.  Not getting a hint is not an
            // error condition.
            foreach (var valueHint in placeHolders)
            {
                // Placeholders with no matching hint stay empty; that is not an error.
                if (hints.ContainsKey(valueHint.Value.HintName))
                {
                    valueHint.Value.HintValue = hints[valueHint.Value.HintName];
                }
            }

            // Resolve the ticket and turn it into a real document that we can send to a device.
            builder.ResolveAndFinalize(placeHolders);

            return XDocument.Parse(builder.CreatedDocumentString);
        }

        /// <summary>
        /// Generate an XML document from a ticket based on the specified XmlRestSetting.  The document created will have all the values
        /// substituted, and it also takes additional configuration into consideration when generating a document that contains multiple
        /// settings.  This method should be called to write a value to a device; a corresponding Get ticket is needed to readback a
        /// value.
        /// </summary>
        /// <param name="device">A DeviceAddress object that is used to create the HTTP URL specified as the TO element of the XML document.</param>
        /// <param name="xmlRestSettings">IEnumerable of XmlRestSetting objects.  This method does *not* flatten nor merge nested lists of XmlRestSettings.</param>
        /// <returns>An XDocument that should be sent to the device.</returns>
        public XDocument GenerateSetXmlTicket(DeviceAddress device, List<XmlRestSetting> xmlRestSettings)
        {
            // Returns null for an empty list; the later Set then fails with "No set document
            // generated".
            if (xmlRestSettings.Count == 0)
            {
                return null;
            }

            var xmlRestSetting = xmlRestSettings.First();

            // Only the first setting's ticket decides the package and document; settings with
            // another document are filtered out below.
            if (string.IsNullOrEmpty(xmlRestSetting.SetTicketId))
            {
                return null;
            }
            
            // Generate a package and document being populated with the specified Ticket ID on the xmlRestSetting
            var ticketId = new TicketId(xmlRestSetting.SetTicketId);
            var builder = new PackageDocumentCreator(ticketId.Package);

            if (ticketId.HasDocument)
            {
                builder.CreateDocument(ticketId.Document);
            }
            else
            {
                builder.CreateDocument();
            }

            // Retrieve the valueHints that should be populated for this document.
            var placeHolders = builder.GetValueHints();

            // Converts the incoming list of XmlRestSettings into a Map of <Hint Name, Hint Value> to populate this document.  
            // In order to conform to this document, we must filter out any settings that are not valid for this document.
            // For example, we should not add a setting to a SetMarginSettings document if it is a ColorManagement setting.
            var hints = xmlRestSettings
                .Where(setting => 
                {
                    var rootTicket = new TicketId(setting.SetTicketId);
                    // Compared by Document alone; a setting from another package with the same
                    // document name still passes.
                    return string.Equals(ticketId.Document, rootTicket.Document);
                })
                .ToDictionary(
                    setting =>
                    {
                        var rootTicket = new TicketId(setting.SetTicketId);

                        // It is quite common to have to having multiple settings that use Set Tickets that have the same hint name
                        // For example, it is common to have to set Top Margin, Bottom Margin, Left Margin and Right Margin using the
                        // SetMarginSettings ticket document. In this case, 4 settings will all use the same ticket id of
                        // Common.MarginSettings:SetMargins{i} and will pass the values TopMargin, BottomMargin, LeftMargin, RightMargin
                        // under hints "TopMargin", "BottomMargin", "LeftMargin", "RightMargin".
                        // Most settings do not specify the Hint as they dont need to.
                        if (rootTicket.Hint == null)
                        {
                            // This writes the fallback hint on a local TicketId only; the setting
                            // itself is not changed.
                            rootTicket.Hint = setting.ConfigItemId;
                        }

                        return rootTicket.Hint;
                    },
                    setting =>
                    {
                        return setting.Value;
                    });

            // The REST ticket only ever wants/needs one ToHeader hint as it is all sent as a single Post
            hints.Add("ToHeader", GetXmlRestUrl(device, xmlRestSetting));

            // We had to move the applying of selector hint to after the setHints if condition, in order to fix a bug with the mobile service specifically.
            // The mobile service, when writing back a cache, will write back a cache for both "accepted original paper source" XmlRestSetting and the original
            // "paper source" XmlRestSetting.  The "accepted original paper source" gets a higher priority and so it is the first setting in the list
            // of XmlRestSettings.  The reason for the duplicate setting is to accommodate malformed requests on the client to get the correct response.  
            // In either case, the ticket that is being used for both these settings is the same.  The ticket does two things among several:  
            //  1. It filters out for the setting based on the ConfigItemId
            //  2. It sets the correct value
            //
            // This is normally fine because the default configuration is the one used to create a setting. However on a device, it is possible for a device to
            // have a default source of auto, but still contain ICM Media, data from putting some paper in the device. The silent failure lead to Xps2Pjl
            // returning the wrong value.  To fix on a package level we gave the desired value a different hint.  However, we also want an easy way
            // to get the value that the client says.  For this reason, we set the selector values with the value of the setting we are generating a ticket
            // for.  This resolves the issue of the ticket setting the wrong values because if the setting is not found in the valueHints, we will not
            // set the value.
            if (xmlRestSettings.First().Selectors.Count > 0)
            {
                // Add the selectors onto the hints collection
                hints = hints.Union(xmlRestSettings.First().Selectors).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }

            foreach (var setting in xmlRestSettings)
            {
                if (setting.AdditionalHintValues.Count() > 0)
                {
                    foreach (var hint in setting.AdditionalHintValues)
                    {
                        // Add throws if two settings share an additional hint key or it clashes
                        // with an earlier hint.
                        hints.Add(hint.Key, hint.Value);
                    }
                }
            }

            // Iterate through the ValueHint objects of a package and set the values if we have specified it.  If we
            // don't have a corresponding hint for a valueHint, it will remain empty.  Not getting a hint is not an
            // error condition.
            foreach (var valueHint in placeHolders)
            {
                if (hints.ContainsKey(valueHint.Value.HintName))
                {
                    if (valueHint.Value.HintType.Equals("StringListType"))
                    {
                        // StringListType placeholders take a "|"-separated value as a list; for
                        // example "A4|Letter" becomes ["A4", "Letter"].
                        valueHint.Value.HintValue = hints[valueHint.Value.HintName].Split('|').ToList<string>();
                    }
                    else
                    {
                        valueHint.Value.HintValue = hints[valueHint.Value.HintName];
                    }
                }
            }

            // Resolve the ticket and turn it into a real document that we can send to a device.
            builder.ResolveAndFinalize(placeHolders);

            return XDocument.Parse(builder.CreatedDocumentString);
        }

        /// <summary>
        /// Create an arbitrary string key to use in the document cache.  This method is used when "get"ting a value from a device.  
        /// </summary>
        /// <param name="setting">The XmlRestSetting object that will be used to generate a unique cache key.</param>
        /// <returns>An arbitrary string that is composed of the setting's UriPath, admin username, admin password, get ticket id,
        /// and selectors.  The overall string is deterministic for a given set of parameters.  If you change this method, prepare
        /// to have all of the Connectors regression tests fail.</returns>
        public string GetDeviceCacheKey(XmlRestSetting setting)      
        {
            // Credentials are part of the key, so a document fetched under one login is never
            // served to a setting with another.
            var key = string.Format("{0}.{1}.{2}", setting.UriPath, setting.DeviceCredentials.AdminUserName, setting.DeviceCredentials.AdminPassword);

            if (setting.GetTicketId != null)
            {
                var ticket = new TicketId(setting.GetTicketId);

                key = string.Format("{0}.{1}.{2}", key, ticket.Package, ticket.Document);
            }

            if (setting.Selectors.Count > 0)
            {
                // Only selector values are joined, so selectors {a:1} and {b:1} share a key.
                key = string.Format("{0}.{1}", key, string.Join(".", setting.Selectors.Values.ToArray()));
            }

            return key;
        }
        
        /// <summary>
        /// Create an arbitrary string key to use in the document cache.  This method is used specifically when writing a value to a device.
        /// </summary>
        /// <param name="setting">The XmlRestSetting object that will be used to generate a unique cache key.</param>
        /// <returns>An arbitrary string that is composed of the setting's UriPath, ticket id, and selectors.  The overall string is deterministic
        /// for a given set of parameters.  If you change this method, prepare to have all of the Connectors regression tests fail.</returns>
        public string GetSettingDocumentId(XmlRestSetting setting)   
        {
            var key = setting.UriPath;

            if (setting.SetTicketId != null)
            {
                var ticket = new TicketId(setting.SetTicketId);

                // Unlike the get key, selectors join the key only when a set ticket exists, and
                // both name and value are included.
                key = string.Format("{0}.{1}.{2}", setting.UriPath, ticket.Package, ticket.Document);

                if (setting.Selectors.Count > 0)
                {
                    key = string.Format("{0}:{1}", key, string.Join(":", setting.Selectors.Select(kvp => string.Format("{0}-{1}", kvp.Key, kvp.Value)).ToArray()));
                }
            }

            return key;
        }

        /// <summary>
        /// Generates and sends an update message from a cached set of settings
        /// </summary>
        /// <param name="device">Device to update</param>
        /// <returns>Response</returns>
        public XmlRestResponse WriteBackCache(DeviceAddress device)
        {
            string hostAddress = device.HostAddress;
            XmlRestResponse response = null;

            // Sanity check arguments
            Validate(hostAddress, new XmlRestSettingException("Invalid host passed to write back method"));

            // Null means nothing is queued for this host; no verify runs either.
            var cacheEntriesPerHost = this.clientCache.Find(hostAddress);

            if (cacheEntriesPerHost == null)
            {
                return null;
            }
            
            // The grouping is made before the clear below; GroupBy is deferred, but it reads the
            // dictionary held in cacheEntriesPerHost, not the cache.
            IEnumerable<IGrouping<string, XmlRestSetting>> settingsByDocumentId = cacheEntriesPerHost.Values.GroupBy(setting => this.GetSettingDocumentId(setting));

            Log.DebugFormat("XmlRest.WriteBackCache: Clearing client and device caches for {0}", hostAddress);
            // Cleared before writing so a failed group cannot be retried from the cache; later
            // gets go to the device.
            this.clientCache.Clear(hostAddress);
            this.deviceCache.Clear(hostAddress);

            List<XmlRestSetting> xmlRestSettings = null;

            // Combine the cache entries for each host into a single update document for a specific destination
            foreach (IGrouping<string, XmlRestSetting> settings in settingsByDocumentId)
            {
                try
                {
                    xmlRestSettings = settings.ToList();
                    // ToList never returns null, so this branch is not taken.
                    if (xmlRestSettings == null)
                    {
                        Log.Error("XmlRest.WriteBackCache: XML REST settings not found for entry " + settings.Key);
                        continue;
                    }

                    Log.DebugFormat("XmlRest.WriteBackCache: Update document for settings for {0}", settings.Key);

                    // Get the first setting from the enumerated list of settings to deal with in the context of this outer loop
                    XmlRestSetting firstSetting = xmlRestSettings.First();

                    // We use the first setting as our credentials setting because if we get to here, we already know that
                    // there is a corresponding change in writeback setting that will cause the credentials setting URI path to
                    // correspond uniquely to this loop. ie, we know for sure that the first setting will get the right
                    // credentials (or whatever common settings are appropriate for the devices in this grouping of settings)
                    Log.Debug("XmlRest.WriteBackCache credentialsSetting value is " + firstSetting.ObfuscateLogValue(firstSetting.Value));

                    // The device cache was cleared above and again after each group, so this
                    // lookup finds nothing; the document comes from the branches below.
                    XDocument document = this.deviceCache.Find(hostAddress, this.GetDeviceCacheKey(firstSetting));
                    string xmlString = null;

                    // Generate XML from cached settings, using the Set ticket if appropriate.  This is key to our workaround for
                    // clearing flash using fwupgrade via webexec - webUi -> ledm.mcoticket
                    if (xmlRestSettings.Any(setting => setting.SetTicketId == "Ledm.McoTicket") || xmlRestSettings.Any(setting => setting.SetTicketId == "LicensePackage.Licenses"))
                    {
                        if (xmlRestSettings.Any(setting => setting.ContentTypeHeader != null && setting.ContentTypeHeader.MediaType == "text/xml"))
                        {
                            xmlString = xmlRestSettings.FirstOrDefault().Value;
                        }
                        else
                        {
                            document = XDocument.Parse(xmlRestSettings.FirstOrDefault().Value);
                        }
                    }
                    else if (document == null && firstSetting.SetOperation != XmlRestOperationType.HttpDelete)
                    {
                        List<XmlRestSetting> ticketizedSettings = xmlRestSettings.Where(setting => setting.SetTicketId != null).ToList();
                        document = this.GenerateSetXmlTicket(device, ticketizedSettings);
                    }
                    else if (firstSetting.SetOperation == XmlRestOperationType.HttpDelete)
                    {
                        // A DELETE sends an empty document; UpdateDocumentValues below then has no
                        // nodes to set.
                        document = new XDocument();
                    }
         
                    // Only the non-ticketized settings are made into a generic doc like originally intended with this family of API's
                    List<XmlRestSetting> nonTicketizedSettings = xmlRestSettings.Where(setting => setting.SetTicketId == null).ToList();

                    Log.DebugFormat("XmlRest.WriteBackCache: Post document to {0}", settings.Key);

                    if (xmlString == null)
                    {
                        // The credential switch below edits the shared DeviceCredentials object;
                        // it is restored after the write, whether or not the write succeeds.
                        string oldCredential = firstSetting.DeviceCredentials.AdminPassword;
                        string oldUserName = firstSetting.DeviceCredentials.AdminUserName;
                        
                        // Only use the web services cred if the setting being set is not the AdminPassword
                        bool useWebServicesCredentials = !xmlRestSettings.FirstOrDefault().Id.Contains("AdminPassword")
                            && !string.IsNullOrEmpty(firstSetting.DeviceCredentials.WebServicesPassword) 
                            && !string.IsNullOrEmpty(firstSetting.DeviceCredentials.WebServicesUserName);

                        if (useWebServicesCredentials)
                        {
                            firstSetting.DeviceCredentials.AdminUserName = firstSetting.DeviceCredentials.WebServicesUserName;
                            firstSetting.DeviceCredentials.AdminPassword = firstSetting.DeviceCredentials.WebServicesPassword;
                        }

                        // The largest SetDelay among the non-ticket settings is kept for the wait
                        // after the write.
                        try
                        {
                            this.deviceDelay = UpdateDocumentValues(document, nonTicketizedSettings);
                            response = this.Set(device, firstSetting, document);
                        }
                        finally
                        {
                            if (useWebServicesCredentials)
                            {
                                firstSetting.DeviceCredentials.AdminUserName = oldUserName;
                                firstSetting.DeviceCredentials.AdminPassword = oldCredential;
                            }
                        }
                    }
                    else
                    {
                        response = this.Set(device, firstSetting, xmlString);
                    }

                    // SingleOrDefault throws when more than one setting in the group has a
                    // SetResponseXPath; HandleException then receives it.
                    XmlRestSetting fetchResultXpathSetting = settings.SingleOrDefault(g => !string.IsNullOrWhiteSpace(g.SetResponseXPath));

                    if (fetchResultXpathSetting != null && !string.IsNullOrWhiteSpace(fetchResultXpathSetting.SetResponseXPath) && response != null)
                    {
                        XDocument resultDocument;
                        if(TryParseXDocument(response.Result,out resultDocument))
                        {
                            Log.DebugFormat("XmlRest.WriteBackCache: Extracting value from raw result using xpath {0}.", fetchResultXpathSetting.SetResponseXPath);
                            string result = this.GetXmlNodeValue(XDocument.Parse(response.Result), fetchResultXpathSetting.SetResponseXPath);
                            // The response result is replaced with the XPath's value, so callers
                            // get the extracted value, not the raw reply.
                            response.UpdateResult(result);
                        }
                        else
                        {
                            Log.DebugFormat("XmlRest.WriteBackCache: The set to the device was successful but extraction of value from response XML failed using xpath {0}.", fetchResultXpathSetting.Xpath);
                        }
                    }

                    // Wait the device delay before doing a GET after a write.
                    Log.DebugFormat("XmlRest.WriteBackCache: Waiting {0} seconds after commit...", this.deviceDelay);
                    // Waits after every group, even when no write was made.
                    System.Threading.Thread.Sleep(GetMilliseconds(this.deviceDelay));
                }
                catch (Exception e)
                {
                    // Failures are routed to HandleException and the loop goes on with the next
                    // group.
                    this.HandleException(xmlRestSettings, e);
                }

                // MobileAppService - Hub in DE Sends SetPaperTray request to device but devices tray size is not correctly set.
                // Get call success/failure cache cleared again after writing as X requires device delay after a write
                // The version that is in the device cache is stale, we must re-query the device for the true value after writing settings
                this.deviceCache.Clear(hostAddress);
            }

            Log.Debug("XmlRest.WriteBackCache: Verifying settings");
            // Verifies every queued setting, including those in failed groups; VerifySettings
            // throws if any value is off.
            this.VerifySettings(device, cacheEntriesPerHost.Values.ToList());

            // Only the last group's response is returned.
            return response;
        }

        /// <summary>
        /// Used only where we absolutely 100% need to write immediately without a writeback cache. (this code is only called in HasClone)
        /// Note: the multiple settings feature is dysfunctional and unused in this method!  It is still here because Mobile_TMXPrinting is
        /// using it and in fact uses only one element.
        /// </summary>
        /// <param name="device">Device to update</param>
        /// <param name="setting">xmlRestSetting</param>
        /// <returns>Response</returns>
        public XmlRestResponse SetSettingValueNow(DeviceAddress device, XmlRestSetting setting)
        {
            this.ValidateXmlRestSetParameters(device, setting);

            // No document is passed, so a ticket or special-ticket body is always generated here.
            XmlRestResponse result = this.SetNow(device, new List<XmlRestSetting> { setting }, null, setting.SetResponseXPath);
            // Throws XmlRestSettingVerifyException when the device value does not match
            // afterwards.
            this.VerifySettings(device, new List<XmlRestSetting> { setting });

            return result;
        }

        /// <summary>
        /// Used only where we absolutely 100% need to write immediately without a writeback cache. (this code is only called in HasClone)
        /// Note: the multiple settings feature is dysfunctional and unused in this method!  It is still here because Mobile_TMXPrinting is
        /// using it and in fact uses only one element.
        /// </summary>
        /// <param name="device">Device to update</param>
        /// <param name="xmlRestSettings">xmlRestSetting</param>
        /// <param name="document">XDocument used to set.  If a value in the setting is specified as Set Ticket, the ticket to set the value is generated under XmlRestSettings.
        /// Otherwise, you can use this document to set without using a ticket</param>
        /// <param name="responseXPath">xpath string specifying whether the result needs to be replaced based on the value returned after set</param>        
        /// <returns>Response</returns>
        private XmlRestResponse SetNow(DeviceAddress device, List<XmlRestSetting> xmlRestSettings, XDocument document, string responseXPath)
        {
            XmlRestResponse response = null;
            // The first setting supplies URL, credentials and operation for the whole list.
            XmlRestSetting xmlRestSetting = xmlRestSettings.First();
            try
            {
                string xmlString = null;

                // Generate XML from cached settings, using the Set ticket if appropriate.  This is key to our workaround for the EWS clear
                // with fwupgrade.
                if (xmlRestSettings.Any(setting => setting.SetTicketId == "Ledm.McoTicket") || xmlRestSettings.Any(setting => setting.SetTicketId == "LicensePackage.Licenses"))
                {
                    if (xmlRestSettings.Any(setting => setting.ContentTypeHeader != null && setting.ContentTypeHeader.MediaType == "text/xml"))
                    {
                        xmlString = xmlRestSettings.FirstOrDefault().Value;
                    }
                    else
                    {
                        document = XDocument.Parse(xmlRestSettings.FirstOrDefault().Value);
                    }
                }
                else if (document == null && xmlRestSetting.SetOperation != XmlRestOperationType.HttpDelete)
                {
                    List<XmlRestSetting> ticketizedSettings = xmlRestSettings.Where(setting => setting.SetTicketId != null).ToList();
                    document = this.GenerateSetXmlTicket(device, ticketizedSettings);
                }
                else if (xmlRestSetting.SetOperation == XmlRestOperationType.HttpDelete)
                {
                    document = new XDocument();
                }

                // Only the non-ticketized settings are made into a generic doc like originally intended with this family of API's
                List<XmlRestSetting> nonTicketizedSettings = xmlRestSettings.Where(setting => setting.SetTicketId == null).ToList();

                if (xmlString == null)
                {
                    string oldCredential = xmlRestSetting.DeviceCredentials.AdminPassword;
                    string oldUserName = xmlRestSetting.DeviceCredentials.AdminUserName;

                    // Only use the web services cred if the setting being set is not the AdminPassword
                    bool useWebServicesCredentials = !xmlRestSettings.FirstOrDefault().Id.Contains("AdminPassword")
                        && !string.IsNullOrEmpty(xmlRestSetting.DeviceCredentials.WebServicesPassword)
                        && !string.IsNullOrEmpty(xmlRestSetting.DeviceCredentials.WebServicesUserName);

                    if (useWebServicesCredentials)
                    {
                        xmlRestSetting.DeviceCredentials.AdminUserName = xmlRestSetting.DeviceCredentials.WebServicesUserName;
                        xmlRestSetting.DeviceCredentials.AdminPassword = xmlRestSetting.DeviceCredentials.WebServicesPassword;
                    }

                    // deviceDelay is stored but SetNow itself never waits on it.
                    try
                    {
                        this.deviceDelay = this.UpdateDocumentValues(document, nonTicketizedSettings);
                        response = this.Set(device, xmlRestSetting, document);
                    }
                    finally
                    {
                        if (useWebServicesCredentials)
                        {
                            xmlRestSetting.DeviceCredentials.AdminUserName = oldUserName;
                            xmlRestSetting.DeviceCredentials.AdminPassword = oldCredential;
                        }
                    }
                }
                else
                {
                    response = this.Set(device, xmlRestSetting, xmlString);
                }

                if (!string.IsNullOrWhiteSpace(responseXPath) && response != null)
                {
                    XDocument resultDocument;
                    if (TryParseXDocument(response.Result, out resultDocument))
                    {
                        Log.DebugFormat("XmlRest.Set: Extracting value from raw result using xpath {0}.", responseXPath);
                        string result = this.GetXmlNodeValue(XDocument.Parse(response.Result), responseXPath);
                        response.UpdateResult(result);
                    }
                    else
                    {
                        Log.DebugFormat("XmlRest.SetNow: The set to the device was successful but extraction of value from response XML failed using xpath {0}.", responseXPath);
                    }
                }
            }
            catch (Exception e)
            {
                this.HandleException(xmlRestSettings, e);
            }

            return response;
        }

        private bool TryParseXDocument(string result, out XDocument resultDocument)
        {
            resultDocument = null;
            try
            {
                resultDocument = XDocument.Parse(result);
                return true;
            }
            catch (XmlException)
            {
                // No logging needed
                return false;
            }
        }
        
        /// <summary>
        /// Compares each setting against the device via the base class and throws with the failed
        /// list if any differ.
        /// </summary>
        private void VerifySettings(DeviceAddress device, List<XmlRestSetting> xmlRestSettings)
        {
            var settings = xmlRestSettings.ConvertAll(x => (Setting)x);
            var failed = base.VerifySettings(device, settings);

            if (failed.Count() > 0)
            {
                // failed.Count is a method group here, so the formatted message does not hold the
                // count.
                this.ThrowExceptionMessageWithLogging(new XmlRestSettingVerifyException(string.Format("Verify Error: Failed to set {0} requested items", failed.Count), failed));
            }

            Log.DebugFormat("XmlRest.VerifySettings: Successfully committed {0} XML REST settings to {1}.", xmlRestSettings.Count, device.HostAddress);
        }

        private void HandleException(List<XmlRestSetting> xmlRestSettings, Exception e)
        {
            List<Setting> settings = xmlRestSettings.ConvertAll(x => (Setting)x);
            base.HandleException(ref settings, e);
        }

        private int UpdateDocumentValues(XDocument document, List<XmlRestSetting> xmlRestSettings)
        {
            int deviceDelay = 0;
            xmlRestSettings.ForEach(delegate(XmlRestSetting setting)
            {
                // The largest SetDelay of the group wins; for delays 2, 5 and 3 the result is 5.
                deviceDelay = Math.Max(deviceDelay, setting.SetDelay);

                // A failed node is logged, not thrown; the write still goes ahead and the verify
                // step catches the mismatch.
                if (!this.SetXmlNodeValue(document, setting.Xpath, setting.Value))
                {
                    Log.Error(string.Format("XmlRest.WriteBackCache: Failed to set {0}:{1} to {2}", setting.UriPath, setting.Xpath, setting.ObfuscateLogValue(setting.Value)));
                }
            });

            return deviceDelay;
        }

        /// <summary>
        /// Validate the given parameters are valid input for a call to "get" an XmlRest setting.
        /// </summary>
        /// <param name="device">DeviceAddress object that points at the device.</param>
        /// <param name="setting">XmlRestSetting object that is used to retrieve a value from the device.</param>
        private void ValidateXmlRestGetParameters(DeviceAddress device, XmlRestSetting setting)
        {
            Validate(device, new XmlRestSettingException("Device address not specified."));
            Validate(setting, new XmlRestSettingException("XmlRest setting not specified."));

            Validate(setting.Scheme, new XmlRestSettingException("XmlRest setting Scheme not specified."));
            Validate(setting.UriPath, new XmlRestSettingException("XmlRest setting UriPath not specified."));
            Validate(setting.Xpath, new XmlRestSettingException("XmlRest setting Xpath not specified."));
        }

        /// <summary>
        /// Validate the given parameters are valid input for a call to "Set" a value via an XmlRest setting.
        /// </summary>
        /// <param name="device">DeviceAddress object that points at the device to set a value to.</param>
        /// <param name="setting">XmlRestSetting object that contains the data to set a value.</param>
        private void ValidateXmlRestSetParameters(DeviceAddress device, XmlRestSetting setting)
        {
            this.ValidateXmlRestGetParameters(device, setting);
            Validate(setting.Value, new XmlRestSettingException("XmlRest setting Value not specified."));

            // Runs after the value check so a missing value is reported first.
            this.ValidateSetOperation(setting.SetOperation);
        }

        /// <summary>
        /// Validate the given XmlRestOperationType is a valid input for a Set operation.
        /// </summary>
        /// <param name="setOperation">The XmlRestOperationType to validate.</param>
        /// <exception cref="XmlRestSettingException">Throws an exception if the XmlRestOperationType is 'Get' or 'Options'.</exception>
        private void ValidateSetOperation(XmlRestOperationType setOperation)
        {
            switch (setOperation)
            {
                case XmlRestOperationType.HttpGet:
                case XmlRestOperationType.HttpNull:
                case XmlRestOperationType.HttpOptions:
                    // HttpNull and HttpOptions are rejected as well as HttpGet; all other
                    // operation types pass.
                    ThrowExceptionMessageWithLogging(new XmlRestSettingException("Operation type " + setOperation + " is not supported in Set()."));
                    break;
            }
        }
        
        /// <summary>
        /// This method is highly contextual in that it is optimized for the mobile app service.
        /// We return an EapHttpResponseMessage because just a message is does not retain meaning past
        /// its context and we have a lot of messages.
        /// </summary>
        /// <param name="device">A DeviceAddress object.</param>
        /// <param name="xmlRestSetting">An XmlRestSetting object.</param>
        /// <param name="timeOut">An int value that indicates the amount of wait time for the server to respond.</param>
        /// <param name="ticket">The ticket for writing an XML document.</param>
        /// <returns>An EapHttpResponseMessage object:
        /// Content contains a string,
        ///StatusCode = statusCode,
        ///ReasonPhrase = reasonPhrase
        ///</returns>
        public EapHttpResponseMessage<string> SetRawData(DeviceAddress device,
            XmlRestSetting xmlRestSetting, int timeOut, MultipartFormDataContent ticket)
        {
            EapHttpResponseMessage<string> reply = null;
            var method = "XmlRest.SetRawData(" + device.HostAddress + ", " + xmlRestSetting.UriPath + ", " + xmlRestSetting.GetDelay + ")";
            Log.Debug(method);
            var callStart = DateTime.UtcNow;
            var url = GetXmlRestUrl(device, xmlRestSetting);
            var client = this.httpClientFactory.Create(device.HostAddress); 

            try
            {
                var httpRequest = CreateBaseHttpRequestFromXmlSettingForSet(url, xmlRestSetting);
                // The timeout is taken as given, with no unit conversion.
                httpRequest.Timeout = timeOut;
                httpRequest.Content = ticket;

                reply = UploadString(client, httpRequest, xmlRestSetting);
            }
            catch (EapWebProtocolException protocolException)
            {
                WebExceptionHandler.Handle(device, this, method, protocolException);
            }
            catch (EapWebException webException)
            {
                WebExceptionHandler.Handle(device, this, method, callStart, webException);
            }

            return reply;
        }

        /// <summary>
        /// Parses the specified PC connected device response and return as string.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        public string ParsePCConnectedDeviceResponse(string response)
        {
            // Only a reply beginning exactly with "<string xmlns" is unwrapped; anything else is
            // returned as received.
            if(response.StartsWith(@"<string xmlns"))
            {
                // XmlResolver set to null keeps LoadXml from fetching external entities or DTDs.
                var doc = new XmlDocument() { XmlResolver = null };
                doc.LoadXml(response);
                // FirstChild is the <string> element when no XML declaration precedes it, so its
                // inner text is returned.
                return doc.FirstChild.InnerText;
            }

            return response;
        }
        
    }
    
    
}
