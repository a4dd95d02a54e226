namespace EapNetworkLib
{
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Sockets;
    using System.Resources;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Xml.XPath;

    /// <summary>
    /// Implements the <see cref="Manager"/> abstract class using the Device Setting Management Protocol (DSMP)
    /// </summary>
    public class DsmpManager : Manager
    {
        /// <summary>
        /// The standard path to device settings in TickGet/TickSet format
        /// </summary>
        public const string DefaultDsmpPath = "/hp/device/this.wjadsdsmp";

        /// <summary>
        /// The XML string to get the current MFP Record Setting data structure from the device, which include all of the current device settings.
        /// </summary>
        public const string GetCommand = @"<?xml version=""1.0""?>
<MfpCommands xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
    <GetMfpRecordFromDevice CommandID='156'>
    <Request IgnoreMfpOwnership='true' />
    </GetMfpRecordFromDevice>
</MfpCommands>";

        /// <summary>
        /// The XML string to update the MFP Record Setting data structure in the device
        /// </summary>
        public const string SetCommand = @"<?xml version=""1.0""?>
<MfpCommands xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
    <SetMfpRecordInDevice CommandID='180'>
    <Request>
    {0}
    </Request>
    </SetMfpRecordInDevice>
</MfpCommands>";

        /// <summary>
        /// Asks the device for its configured server IP address. The answer is read through
        /// dssMgmtXpath in IsControlledByDss.
        /// </summary>
        public const string GetDssCommand = @"<?xml version=""1.0""?>
<MfpCommands>
    <GetMfpServerIpAddress CommandID='158'>
        <Request></Request>
    </GetMfpServerIpAddress>
</MfpCommands>";
        /// <summary>
        /// The blank Domain Element string if entry isn't present in the DeviceKrb5Info DomainList
        /// </summary>
        public const string DomainElementXml = @"
<DomainList PartialList=""false"">
<Domain Name="""">
    <Krb5AccessInfo ServerName="""" Port="""" AlternateDomain="""" />
    <Krb5LdapAccessInfo LdapBindMethod=""LDAP_LOGIN_KERBEROS"" LdapUserCred=""true"" LdapUser="""" LdapPassword=""""
        LdapBindPrefix="""" LdapBindRoot="""" LdapServer="""" LdapPort=""389"" reverseDNS=""true"" />
    <Krb5LdapSearchInfo LdapSearchRoot="""" LdapEmailAttr=""mail"" LdapNameAttr=""displayName"" />
    <Krb5PKInitInfo OcspEnabled=""false"" OcspUrl="""" OcspUnknownValid=""false"" OcspAddNonce=""false"" CrlEnabled=""false"" CrlUrl="""" CrlExpiredUse=""0"" />
  </Domain>
</DomainList>";

        /// <summary>
        /// GenerateXPath output is tested against this path with Contains, and UpdateDocument cuts
        /// off its length as a prefix. It only matches settings whose dotted Element starts at
        /// MfpRecord, e.g.
        /// "MfpRecord.AuthenticationSettings.DeviceKrb5Info.DomainList.Domain.Krb5AccessInfo".
        /// </summary>
        public const string DomainListXpath = "//MfpRecord/AuthenticationSettings/DeviceKrb5Info/DomainList";

        /// <summary>
        /// The boundary text used to form a multi-part HTTP form upload to send the request to the device.
        /// </summary>
        public const string Multipart = "---------------------------7da10f1750d6e";
        private readonly IEapWebClientFactory httpClientFactory;
        /// <summary>
        /// Full device records per host, keyed by GetDeviceCacheKey, plus the separate
        /// IsControlledByDss key.
        /// </summary>
        private Cache2<string, string, XDocument> deviceCache;
        /// <summary>
        /// Settings queued by SetSettingValue per host, keyed by the post URL and then by setting
        /// Id. They stay here until WriteBackCache sends them in one request.
        /// </summary>
        private Cache2<string, string, Dictionary<string, DsmpSetting>> clientCache;
        /// <summary>
        /// Selects an attribute, so XPathEvaluate yields XAttribute nodes rather than elements.
        /// </summary>
        private string dssMgmtXpath = "//Response/@ServerIpAddress";

        /// <summary>
        /// Constructor
        /// </summary>
        public DsmpManager(IEapWebClientFactory eapWebClientFactory = null)
        {
            // Enable support for malformed response header, including invalid whitespace.
            WebManager.SetAllowUnsafeHeaderParsing();

            this.deviceCache = new Cache2<string, string, XDocument>();
            this.clientCache = new Cache2<string, string, Dictionary<string, DsmpSetting>>();
            // Without an injected factory a default one is used, so tests can pass their own.
            this.httpClientFactory = eapWebClientFactory ?? new EapWebClientFactory();
        }

        /// <summary>
        /// Returns the DSMP get & set URL used for the device
        /// </summary>
        /// <param name="device">the device address object</param>
        /// <returns>the DSMP get & set URL</returns>
        private static string GetDsmpPostUrl(DeviceAddress device)
        {
            var host = device.HostAddress;
            if (DeviceAddress.IsSmartDevice(device.HostAddress))
            {
                // Smart Sirius devices running WJA 1.0, must use the CDM compliant URL pattern
                return Uri.UriSchemeHttp + "://"
                    + host + "/http?resourceHost=localhost&resourcePath=" + WebUtility.UrlEncode(DefaultDsmpPath);
            }

            if (device.AddressFamily == AddressFamily.InterNetworkV6)
            {
                host = "[" + host + "]";
            }

            // Devices other than smart ones are always reached over HTTPS.
            return Uri.UriSchemeHttps + "://"
                + host + DefaultDsmpPath;
        }

        /// <summary>
        /// Returns the XPath query string for the specified DSMP setting.
        /// </summary>
        /// <param name="setting">the DSMP setting</param>
        /// <returns>the XPath query string</returns>
        private string GenerateXPath(DsmpSetting setting)
        {
            // A dotted element path becomes a descendant query, e.g. "A.B.C" gives "//A/B/C".
            var xpath = "//" + setting.Element.Replace('.', '/');
            if (setting.DomainNameHint != null)
            {
                // If the element occurs under the kerberos domain list, we need to apply the requested domain name as part of the query
                if (xpath.Contains(DomainListXpath))
                {
                    // A name hint takes precedence over an index hint. Replace rewrites every
                    // "/DomainList/Domain" in the path.
                    xpath = xpath.Replace("/DomainList/Domain", string.Format(CultureInfo.InvariantCulture, "/DomainList/Domain[@Name='{0}']", setting.DomainNameHint));
                }
            }
            else if (setting.DomainIndexHint > 1)
            {
                // If the device setting has a specific domain list index specified,
                // we will use positional indexing in the query to retrieve it.
                xpath = xpath.Replace("/DomainList/Domain", string.Format(CultureInfo.InvariantCulture, "/DomainList/Domain[position()='{0}']", setting.DomainIndexHint));
            }

            // An index hint of 0 or 1 leaves Domain unindexed, and XPathSelectElement then takes
            // the first Domain in document order. XPath compares position() with '3' as the number
            // 3.
            return xpath;
        }

        /// <summary>
        /// Returns the device cache key based on the host, username and password.
        /// </summary>
        /// <remarks>
        /// These parameters are used as the key because you may have multiple handles
        /// in a single process accessing the device cache at once.  This is common
        /// for scenarios in which we are querying previous configurations.
        /// </remarks>
        /// <param name="device">the device</param>
        /// <param name="setting">the setting</param>
        /// <returns>the device cache key</returns>
        public string GetDeviceCacheKey(DeviceAddress device, DsmpSetting setting)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}.{1}.{2}",
                GetDsmpPostUrl(device),
                setting.DeviceCredentials.AdminUserName,
                setting.DeviceCredentials.AdminPassword);
        }

        /// <summary>
        /// Gets an XML document from the device based on the command passed.
        /// </summary>
        /// <param name="device">The device</param>
        /// <param name="credentials">The device credentials</param>
        /// <param name="delay">The delay to apply after issuing command</param>
        /// <param name="command">The DSMP Command</param>
        /// <returns>The XML document from the device</returns>
        private XDocument Get(DeviceAddress device, NetLibDeviceCredentials credentials, int delay, string command)
        {
            // Also passed to the exception handlers, so failures are reported under the same
            // label.
            string logCommand = "Dsmp.Get(" + device.HostAddress + ", " + delay + ")";
            Manager.Log.Debug(logCommand);

            // Prepare the DSMP URL (http or https)
            string url = DsmpManager.GetDsmpPostUrl(device);
            // Stays null when the device returns no content or a handled web exception occurs.
            XDocument response = null;
            var start = DateTime.UtcNow;
            try
            {
                // Sleep for x seconds
                Manager.SleepHalftime(delay);

                // Get the device response
                var httpClient = this.httpClientFactory.Create(device.HostAddress);

                var eapHttpRequestMessage = EapHttpRequestMessage.Create(HttpMethod.Post, url, credentials);
                // The command travels as a single form-data part named xml_request inside a
                // multipart body with the fixed Multipart boundary.
                var stringContent = new StringContent(command);
                stringContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "xml_request"
                };
                eapHttpRequestMessage.Content = new MultipartFormDataContent(Multipart) {stringContent};
                // Restarted after the sleep and client creation, so the time handed to the
                // exception handler covers only the upload.
                start = DateTime.UtcNow;
                var requestResult = httpClient.UploadString(eapHttpRequestMessage);
                Manager.Log.Debug(
                    "Dsmp.Get: Raw response (" + url + "," + requestResult?.ToString() + " )");
                // NUL characters are stripped because XML forbids U+0000 and XDocument.Parse would
                // throw on it.
                var responseString = requestResult?.Content?.Replace("\0", string.Empty);
                // A malformed body throws XmlException, which is not caught here and reaches the
                // caller.
                response = responseString == null ? null : XDocument.Parse(responseString);
                Manager.Log.Debug(
                    "Dsmp.Get: Received response (" + url + "," + response + " )");
                Manager.Log.Debug("Dsmp.Get: Returning document from " + url + " to caller");
            }
            catch (EapWebProtocolException ex)
            {
                WebExceptionHandler.Handle(device, this, logCommand, ex);
            }
            catch (EapWebException exception)
            {
                WebExceptionHandler.Handle(device, this, logCommand, start, exception);
            }
            finally
            {
                // Sleep for x seconds after calling the Get command, to give time for device to process the setting.
                Manager.SleepHalftime(delay);
            }

            // Return the XML document from the device or null.
            return response;
        }

        /// <summary>
        /// Sets an XML document back to the device based on the command passed.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="url">url for DSMP communication</param>
        /// <param name="credentials">The device credentials</param>
        /// <param name="xml">The XML based command</param>
        private void Set(DeviceAddress device, string url, NetLibDeviceCredentials credentials, XDocument xml)
        {
            string logCommand = "Dsmp.Set(" + url + ")";
            string error = logCommand + " failed.";

            // Prepare the DSMP URL (http or https)
            Manager.Log.Debug(logCommand);
            var start = DateTime.UtcNow;
            try
            {
                // Get a handle to the device
                var httpClient = this.httpClientFactory.Create(device.HostAddress);

                // Only the MfpRecord element is posted back, wrapped in SetCommand.
                XElement resultNode = xml.XPathSelectElement("//MfpRecord");
                if (resultNode == null)
                {
                    error += " MfpRecord element not found in document.";
                    ThrowExceptionMessageWithLogging(new DsmpSettingException(error));
                }

                // SetCommand is a composite format string, so it must contain no braces other than
                // {0}. The element is inserted via its ToString XML.
                string content = string.Format(
                    CultureInfo.InvariantCulture,
                    SetCommand,
                    resultNode);
                var stringContent = new StringContent(content);
                stringContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "xml_request"
                };

                var eapHttpRequestMessage = EapHttpRequestMessage.Create(HttpMethod.Post, url, credentials);
                eapHttpRequestMessage.Content = new MultipartFormDataContent(Multipart) { stringContent };

                // Get the device response
                Manager.Log.Debug(
                    "Dsmp.Set: Posting DSMP request (" + url + "," + content + " )");
                start = DateTime.UtcNow;
                var requestResult = httpClient.UploadString(eapHttpRequestMessage);
                // Same NUL stripping as in Get before parsing.
                var responseString = requestResult?.Content?.Replace("\0", string.Empty);
                XDocument response = responseString == null ? null : XDocument.Parse(responseString);
                XElement responseNode = response?.XPathSelectElement("//Response");
                if (responseNode == null)
                {
                    error += " Response element was not found in response.";
                    ThrowExceptionMessageWithLogging(new DsmpSettingException(error));
                }

                // Get the return code
                XAttribute returnCode = responseNode.Attribute("MfpAccessReturnCode");
                if (returnCode == null)
                {
                    error += " MfpAccessReturnCode was not found in response.";
                    ThrowExceptionMessageWithLogging(new DsmpSettingException(error));
                }

                // Any return code other than an exact, case-sensitive MFP_ACCESS_SUCCESSFUL counts
                // as failure.
                if (!returnCode.Value.Equals("MFP_ACCESS_SUCCESSFUL"))
                {
                    error += " Return code was " + returnCode.Value + " instead of MFP_ACCESS_SUCCESSFUL";
                    ThrowExceptionMessageWithLogging(new DsmpSettingException(error));
                }

                Manager.Log.Debug("Dsmp.Set: Returning response for " + url + " to caller");
            }
            catch (EapWebProtocolException ex)
            {
                WebExceptionHandler.Handle(device, this, logCommand, ex);
            }
            catch (EapWebException exception)
            {
                WebExceptionHandler.Handle(device, this, logCommand, start, exception);
            }
        }

        /// <summary>
        /// Returns a string value representing a device setting.
        /// </summary>
        /// <param name="device">The device</param>
        /// <param name="setting">The setting</param>
        /// <returns>A string containing the value</returns>
        public override string GetSettingValue(DeviceAddress device, Setting setting)
        {
            return GetSettingValue(device, setting as DsmpSetting);
        }

        /// <summary>
        /// Sets a string value representing a device setting.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="setting">The setting.</param>
        public override void SetSettingValue(DeviceAddress device, Setting setting)
        {
            SetSettingValue(device, setting as DsmpSetting);
        }

        /// <summary>
        /// Returns a string value representing a device setting.
        /// </summary>
        /// <param name="device">The device</param>
        /// <param name="setting">The setting</param>
        /// <returns>A string containing the value</returns>
        public string GetSettingValue(DeviceAddress device, DsmpSetting setting)
        {
            string error = "Dsmp.GetSettingValue (" + device.HostAddress + "," + setting.Id + ")" + " failed.";
            this.ValidateDsmpGetParameters(device, setting);

            string url = DsmpManager.GetDsmpPostUrl(device);
            // Values queued by SetSettingValue but not yet written are returned first, so reads
            // reflect pending sets.
            Dictionary<string, DsmpSetting> deviceSettings = this.clientCache.Find(device.HostAddress, url);
            if (deviceSettings != null)
            {
                DsmpSetting dsmpSetting = null;
                if (deviceSettings.ContainsKey(setting.Id))
                {
                    dsmpSetting = deviceSettings[setting.Id];
                }

                if (dsmpSetting != null)
                {
                    Manager.Log.DebugFormat(
                        "Dsmp.GetSettingValue (" + device.HostAddress + "," + setting.Id + ") = "
                        + "(" + setting.ObfuscateLogValue(dsmpSetting.Value) + ") (client cache)");
                    return dsmpSetting.Value;
                }
            }

            string source = "(device cache)";
            // Otherwise the whole record is fetched once per host and key and reused by later
            // reads until a cache clear.
            XDocument response = this.deviceCache.Find(device.HostAddress, this.GetDeviceCacheKey(device, setting));
            if (response == null)
            {
                response = this.Get(device, setting.DeviceCredentials, setting.GetDelay, DsmpManager.GetCommand);
                source = "(device)";
                this.deviceCache.Add(device.HostAddress, this.GetDeviceCacheKey(device, setting), response);
            }

            var xpath = this.GenerateXPath(setting);
            // Only the first matching element is used.
            XElement settingElement = response.XPathSelectElement(xpath);
            if (settingElement == null)
            {
                // Clear supplied kerberos domain
                setting.DomainNameHint = null;
                if (xpath.Contains(DomainListXpath))
                {
                    Manager.Log.DebugFormat(
                        "Dsmp.GetSettingValue (" + device.HostAddress + "," + setting.Id + ") "
                        + "element " + setting.Element + " not found in domain list (client cache)");
                    // A missing domain-list element yields null instead of an error.
                    // SetSettingValue then always queues the value, and UpdateDocument can add the
                    // Domain.
                    return null;
                }

                ThrowExceptionMessageWithLogging(new DsmpSettingException(
                    "Element with id " + setting.Element + " not found at " + url));
            }

            if (setting.Attribute == null)
            {
                // No Attribute
                string value;
                // Elements with children or attributes return their serialized XML, and leaf
                // elements return their text. The comparison in SetSettingValue is made against
                // whichever form is returned.
                if (settingElement.HasElements || settingElement.HasAttributes)
                {
                    value = settingElement.ToString();
                }
                else
                {
                    value = settingElement.Value;
                }

                Manager.Log.DebugFormat(
                    "Dsmp.GetSettingValue (" + device.HostAddress + "," + setting.Id + ") = "
                    + "(" + setting.ObfuscateLogValue(value) + ") " + source);
                return value;
            }

            // Evaluate and retrieve the attribute
            XAttribute attribute = settingElement.Attribute(setting.Attribute);
            if (attribute == null)
            {
                error = error + "Attribute " + setting.Attribute + " for element " + setting.Element + " not found at " + url;
                ThrowExceptionMessageWithLogging(new DsmpSettingException(error));
            }

            Manager.Log.DebugFormat(
                "Dsmp.GetSettingValue (" + device.HostAddress + "," + setting.Id + ") = "
                + "(" + setting.ObfuscateLogValue(attribute?.Value) + ") " + source);
            return attribute?.Value;
        }

        /// <summary>
        /// Returns true if the requesting device is attempting to get the IP
        /// address of its configured device services server (DSS).
        /// </summary>
        /// <remarks>
        /// Caches the server IP address returned by contacting the device so we do not have to make
        /// an extra round trip to the device.
        /// </remarks>
        /// <param name="device">the device</param>
        /// <param name="credentials">the credentials</param>
        /// <returns>true if the requesting device has a server IP address configured</returns>
        public bool IsControlledByDss(DeviceAddress device, NetLibDeviceCredentials credentials)
        {
            var host = device.HostAddress;
            var response = new XDocument();
            try
            {
                // The suffix keeps this entry apart from the record cached under GetDeviceCacheKey
                // for the same URL and credentials.
                var key = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}.{1}.{2}&IsControlledByIss",
                    GetDsmpPostUrl(device),
                    credentials.AdminUserName,
                    credentials.AdminPassword);

                response = this.deviceCache.Find(host, key);
                if (response == null)
                {
                    // No delay is applied around this query.
                    response = this.Get(device, credentials, 0, DsmpManager.GetDssCommand);
                    this.deviceCache.Add(host, key, response);
                }
            }
            catch (XmlException ex)
            {
                ThrowExceptionMessageWithLogging(new DsmpSettingException(ex.Message, ex));
            }

            if (response != null)
            {
                // If several attributes match, the loop keeps the last one.
                var children = (IEnumerable)response.XPathEvaluate(this.dssMgmtXpath);
                XAttribute attr = null;
                foreach (var child in children)
                {
                    attr = (XAttribute)child;
                }

                if (attr == null)
                {
                    ThrowExceptionMessageWithLogging(new DsmpSettingException("Could not find the ServerIpAddress attribute in device response"));
                }

                return !attr.Value.Equals(IPAddress.Any.ToString());
            }

            // Reached when Get returned no document.
            return false;
        }

        /// <summary>
        /// Sets a string value representing a device setting.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="setting">The DSMP setting.</param>
        public void SetSettingValue(DeviceAddress device, DsmpSetting setting)
        {
            this.ValidateDsmpSetParameters(device, setting);

            // First check to make sure the setting isn't already set.
            if (!setting.AlwaysSet)
            {
                // Comparison is ordinal and case-sensitive. A null current value never matches, so
                // the setting is queued.
                string currentValue = this.GetSettingValue(device, setting);
                Manager.Log.Debug("Dsmp.SetSettingValue: Requested value = " + setting.ObfuscateLogValue(setting.Value) + ", current value = " + setting.ObfuscateLogValue(currentValue));

                if (currentValue != null && currentValue.Equals(setting.Value))
                {
                    Manager.Log.DebugFormat(
                        "Dsmp.SetSettingValue (" + device.HostAddress + "," + setting.Id + ", "
                        + setting.ObfuscateLogValue(setting.Value) + ") (already set)");
                    return;
                }
            }

            // Get unique key for this hostname / URL which is basically the hostname.
            // This is used because there may be multiple threads accessing the global hash table.
            string url = DsmpManager.GetDsmpPostUrl(device);
            Dictionary<string, DsmpSetting> deviceSettings = this.clientCache.Find(device.HostAddress, url);
            if (deviceSettings == null)
            {
                // If no settings for this hostname exist, then add a new hash table entry for the hostname
                // and instantiate a new hash table of settings
                deviceSettings = new Dictionary<string, DsmpSetting>();
                this.clientCache.Add(device.HostAddress, url, deviceSettings);
            }

            //  If setting already exist in the hashtable for a hostname, then remove it first.
            if (deviceSettings.ContainsKey(setting.Id) == true)
            {
                Manager.Log.Verbose("Dsmp.SetSettingValue: Setting was already found in cache, removing it");
                // A later set for the same Id replaces the earlier queued one, so the last value
                // wins.
                deviceSettings.Remove(setting.Id);
            }

            // Add the object into the array.  The object will be converted into XML and committed on the device
            // when we execute the finalize command:  Dsmp.WriteBackCache
            deviceSettings.Add(setting.Id, setting);
            Manager.Log.DebugFormat(
                "Dsmp.SetSettingValue (" + device.HostAddress + "," + setting.Id + ", "
                + setting.ObfuscateLogValue(setting.Value) + ") (cached)");
        }

        /// <summary>
        /// Updates the specified DSMP request file with the specified setting.
        /// </summary>
        /// <param name="document">The DSMP request XML</param>
        /// <param name="setting">the DSMP setting to update</param>
        private void UpdateDocument(XNode document, DsmpSetting setting)
        {
            string error = "Dsmp.UpdateDocument(" + setting.Id + ")" + " failed. ";

            // Check to make sure the document does have the right setting element in it.
            var xpath = this.GenerateXPath(setting);
            XElement element = document.XPathSelectElement(xpath);

            if (element == null)
            {
                if (xpath.Contains(DomainListXpath))
                {
                    // The DomainList exists but lacks the requested Domain, so a blank Domain from
                    // DomainElementXml is appended when it carries the setting.
                    element = document.XPathSelectElement(DomainListXpath);
                    if (element != null)
                    {
                        // We need to add a new Domain to the list
                        var newDomain = XElement.Parse(DomainElementXml);
                        if (setting.DomainNameHint != null)
                        {
                            // The hint is uppercased and the path rebuilt, so the lookup at the
                            // end matches the Name written into the template below. The change
                            // persists on the setting object.
                            setting.DomainNameHint = setting.DomainNameHint.ToUpper();
                            xpath = this.GenerateXPath(setting);
                        }

                        // Strips the DomainList prefix, leaving the Domain part of the path to
                        // test against the template, e.g. "/Domain[@Name='X']/Krb5AccessInfo".
                        var newDomainPath = xpath.Substring(DomainListXpath.Length);

                        // If a domain name hint was provided, set the attribute appropriately
                        if (setting.DomainNameHint != null)
                        {
                            XElement domainElement = newDomain.Element("Domain");
                            XAttribute attribute = domainElement?.Attribute("Name");
                            if (attribute != null)
                            {
                                attribute.Value = setting.DomainNameHint.ToUpper();
                            }
                        }

                        // Test to see if our new Domain has the setting we want to update
                        if (newDomain.XPathSelectElement(newDomainPath) != null)
                        {
                            element.Add(newDomain.Element("Domain"));
                            Manager.Log.DebugFormat("Dsmp.UpdateDocument (Kerberos special case - added domain ({0}) to request ticket (cached)", newDomain.Element("Domain")?.Value);
                        }
                    }
                }

                // Repeats the lookup with the possibly rebuilt path after any Domain insertion.
                element = document.XPathSelectElement(xpath);
                if (element == null)
                {
                    error = error + " Element with id " + setting.Element + " not found in document ";
                    ThrowExceptionMessageWithLogging(new DsmpSettingException(error));
                }
            }

            // Note that if the domain hint approach fails above and we are on a regular list (not DomainList)
            // we will use whatever default kerberos domain element is in the device's list.
            // This may not be the first element.

            if (setting.Attribute == null)
            {
                // Setting Value replaces all child nodes of the element with a single text node.
                element.Value = setting.Value;
                return;
            }

            XAttribute attr = element.Attribute(setting.Attribute);
            if (attr == null)
            {
                error = error + "Attribute " + setting.Attribute + " for element " + setting.Element + " not found in document";
                ThrowExceptionMessageWithLogging(new DsmpSettingException(error));
            }

            attr.Value = setting.Value;
        }

        /// <summary>
        /// Clears the cache of all settings for the given device
        /// </summary>
        /// <param name="device">The device</param>
        public void ClearCache(DeviceAddress device)
        {
            // Only device records are dropped. Settings queued in the client cache remain until
            // WriteBackCache.
            this.deviceCache.Clear(device.HostAddress);
        }

        /// <summary>
        /// Clears the cached devices
        /// </summary>
        public void ClearCache()
        {
            this.deviceCache.Clear();
        }

        /// <summary>
        /// Writes the settings back to the device.
        /// </summary>
        /// <param name="device">the device, required</param>
        public void WriteBackCache(DeviceAddress device)
        {
            // Validate
            string host = device.HostAddress;
            Validate(
                host,
                new DsmpSettingException(
                    "Invalid host passed to write back method.  Host=" + (string.IsNullOrEmpty(host) ? "NOHOST" : host)));
            string error = string.Format(
                               CultureInfo.InvariantCulture,
                               "Dsmp.WriteBackCache {0}",
                               host) + " failed.";

            // Look up the settings to write back
            int maxSetDelay = 0;
            string url = DsmpManager.GetDsmpPostUrl(device);
            Dictionary<string, DsmpSetting> dsmpSettings = this.clientCache.Find(host, url);
            // When nothing is queued, no request is sent and no wait occurs.
            if (dsmpSettings == null || dsmpSettings.Values.Count == 0)
            {
                return;
            }

            Manager.Log.VerboseFormat("Dsmp.WriteBackCache: Clearing client and device caches for {0}", host);
            // Both caches are cleared before writing. From here on the queued settings exist only
            // in the local lists, and the record is fetched fresh.
            this.clientCache.Clear(host);
            this.deviceCache.Clear(host);

            // Convert to Setting as we proceed in order to retain a failed setting list in the exception in reference to Settings
            List<DsmpSetting> dsmpSettingsList = dsmpSettings.Values.ToList();
            // The upcast list is what HandleException and VerifySettings receive, so failures are
            // reported as Setting objects.
            List<Setting> settings = dsmpSettingsList.ConvertAll(x => (Setting)x);
            if (settings.Count == 0)
            {
                Manager.Log.Error("Dsmp.WriteBackCache: Failed to convert dsmp settings to settings");
                return;
            }

            // Capture the device credentials from the last setting and
            // the get delay of the longest setting used to commit all settings
            DsmpSetting lastDsmpSetting = dsmpSettingsList.Last();

            try
            {
                // Get DSMP native response from device cache or via the network
                XDocument cacheResponse = this.deviceCache.Find(host, this.GetDeviceCacheKey(device, lastDsmpSetting));
                if (cacheResponse == null)
                {
                    // Credentials and GetDelay come from the last setting in dictionary
                    // enumeration order.
                    cacheResponse = this.Get(device, lastDsmpSetting.DeviceCredentials, lastDsmpSetting.GetDelay, DsmpManager.GetCommand);
                }

                // Iteratively update each setting in the DSMP response rather than
                // executing each setting separately to significantly reduce commit time as the number of settings increases
                NetLibDeviceCredentials deviceCredentials = null;
                Manager.Log.DebugFormat("Dsmp.WriteBackCache: Update document at {0}", url);
                foreach (DsmpSetting dsmpSetting in dsmpSettingsList)
                {
                    Manager.Log.DebugFormat("Dsmp.WriteBackCache: Update setting {0} = {1}", dsmpSetting.Id, dsmpSetting.ObfuscateLogValue(dsmpSetting.Value));
                    this.UpdateDocument(cacheResponse, dsmpSetting);
                    // The request is posted with the credentials of the last setting iterated. The
                    // wait uses the longest SetDelay seen.
                    deviceCredentials = dsmpSetting.DeviceCredentials;
                    maxSetDelay = Math.Max(maxSetDelay, dsmpSetting.SetDelay);
                }

                // Kick off request to write out all settings
                Manager.Log.DebugFormat("Dsmp.WriteBackCache: Post ticket to {0}", url);
                // One POST carries every queued setting, applied to the same record.
                this.Set(device, url, deviceCredentials, cacheResponse);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing element in UpdateDocument, goes to
                // HandleException with the full settings list. Verification still follows if that
                // returns.
                this.HandleException(ref settings, ex);
            }

            // Wait to ensure settings were committed to device
            Manager.Log.DebugFormat("Dsmp.WriteBackCache: Waiting {0} seconds after commit...", maxSetDelay);
            // maxSetDelay holds only the settings processed before a failure, and stays 0 if the
            // fetch failed.
            Thread.Sleep(Manager.GetMilliseconds(maxSetDelay));

            // Verify settings and throw exception if any fails to match
            Manager.Log.Debug("Dsmp.WriteBackCache: Verifying settings");
            // With both caches cleared, a read through GetSettingValue fetches the device's record
            // after the commit rather than queued or pre-write values.
            this.deviceCache.Clear(host);
            var failedSettings = this.VerifySettings(device, settings);
            if (failedSettings.Any())
            {
                error = error + "Failed to set " + failedSettings.Count + " requested objects";
                ThrowExceptionMessageWithLogging(new DsmpSettingVerifyException(error, failedSettings));
            }

            Manager.Log.DebugFormat("Dsmp.WriteBackCache: Successfully committed {0} cached settings on {1} ", settings.Count, host);
        }

        /// <summary>
        /// Reads require a device, a setting and its Element.
        /// </summary>
        public void ValidateDsmpGetParameters(DeviceAddress device, DsmpSetting setting)
        {
            this.Validate(device, new DsmpSettingException("Host IP address not specified."));
            this.Validate(setting, new DsmpSettingException("DSMP setting not specified."));
            this.Validate(setting.Element, new DsmpSettingException("DSMP setting Element not specified."));
        }

        /// <summary>
        /// Writes additionally require a Value.
        /// </summary>
        public void ValidateDsmpSetParameters(DeviceAddress device, DsmpSetting setting)
        {
            this.ValidateDsmpGetParameters(device, setting);
            this.Validate(setting.Value, new DsmpSettingException("DSMP setting Value not specified."));
        }
    }
}
