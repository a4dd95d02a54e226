using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using MelteRo.Binding;
using EapNetworkLib;
using EapNetworkLib.Wpp;
using Newtonsoft.Json.Linq;

namespace MelteRo.Pipes
{
    /// <summary>
    /// This singleton class will be used to get/set device info across all network pipelines.
    /// </summary>
    sealed class NetworkManager : INetworkManagerDsmp, INetworkManagerSnmp, INetworkManagerWeb, INetworkManagerXmlRest, INetworkManagerJsonRest, INetworkManagerIpp
    {
        private static readonly IEapLogger Log = EapLog.PipelineLog;
        /// <summary>
        /// Static and public, so any caller can change it at run time, and the constructor resets
        /// it when the singleton is built.
        /// </summary>
        public static bool usePasswordCheck = false;
        /// <summary>
        /// One shared instance holds one manager per protocol, so their caches are shared by all
        /// pipelines in the process.
        /// </summary>
        public static NetworkManager Instance { get; } = new NetworkManager();

        private WebManager web = new WebManager();
        private SnmpManager snmp = new SnmpManager();
        private DsmpManager dsmp = new DsmpManager(null);
        private IXmlRestManager rest = new XmlRestManager(null);
        private IJsonRestManager jsonRest = new JsonRestManager(null);
        private IIppClient ipp = new IppClient(null);
        /// <summary>
        /// The password check flag is read once when the singleton is built; later config edits
        /// take effect only after the process restarts.
        /// </summary>
        private NetworkManager() {
            Log.Debug("Checking flag for password ");
            usePasswordCheck = UsePasswordCheck();
        }

        #region General

        /// <summary>
        /// Gets an array of host addresses on this PC.
        /// </summary>
        /// <returns>An array of host addresses on this PC.</returns>
        public IPAddress[] GetLocalIPAddresses()
        {
            return Dns.GetHostAddresses(Dns.GetHostName());
        }

        /// <summary>
        /// Gets the first local ip address belonging to the specified address family.
        /// </summary>
        /// <param name="family">The desired address family.</param>
        /// <returns>The host ip address.</returns>
        public IPAddress GetHostIpAddress(AddressFamily family)
        {
            foreach (var ipAddress in GetLocalIPAddresses())
            {
                if (ipAddress.AddressFamily.Equals(family))
                {
                    // Link-local, site-local and multicast addresses are skipped so the address
                    // returned can be reached from other hosts; for IPv4 these flags are always
                    // false.
                    if (!ipAddress.IsIPv6LinkLocal && !ipAddress.IsIPv6SiteLocal && !ipAddress.IsIPv6Multicast)
                    {
                        return ipAddress;
                    }
                }
            }

            Log.Error("NetworkManager.GetHostIpAddress: Error - cannot determine host's IpAddress");
            return IPAddress.None;
        }

        /// <summary>
        /// Clears an SNMP cache for the given address
        /// </summary>
        /// <param name="address">A <see cref="DeviceAddress"/> that represents the device who's SNMP cache should be cleared.</param>
        public void ClearSnmpCache(DeviceAddress address)
        {
            snmp.ClearCache(address);
        }

        /// <summary>
        /// Clears all local (to this devices) network caches (SNMP, WEBSETTINGS, DSMP, XMLRESTSETTINGS) for the given address
        /// </summary>
        /// <param name="address">A <see cref="DeviceAddress"/> that represents the device who's network caches should be cleared.</param>
        public void ClearAllCaches(DeviceAddress address)
        {
            // The IPP client keeps no cache here, so it is not cleared.
            ClearSnmpCache(address);
            rest.ClearCache(address);
            web.ClearCache(address);
            dsmp.ClearCache(address);
            jsonRest.ClearCache(address);
        }

        /// <summary>
        /// Write back all caches - allowing them to error if there are issues
        /// </summary>
        /// <param name="device">Device address</param>
        public void WriteBackAllCaches(DeviceAddress device)
        {
            // Each write-back logs and swallows only its own protocol's setting exception, so one
            // failing protocol does not stop the rest; other exception types still stop the rest
            // of the sequence.
            SnmpWriteBackCache(device);
            JsonRestWriteBackCache(device);
            XmlRestWriteBackCache(device);
            WebWriteBackCache(device);
            DsmpWriteBackCache(device);
        }

        #endregion

        #region Web (HTTP Get/Set)
        /// <summary>
        /// Gets a settings value from the device
        /// </summary>
        /// <param name="pipeline"> Current pipeline instance.</param>
        /// <param name="url">URL path without protocol, host, and port - example: /"hp/device/this.LCDispatcher?set=1234</param>
        /// <param name="cookie">cookie to pass to the device</param>
        /// <param name="formParams">Form field parameters</param>
        /// <param name="options">Null, or appropriate options to control behavior (e.g. verifySet). </param>
        /// <returns>String with value</returns>
        public string GetWebValue(IPipeline pipeline, string url, Cookie cookie, WebFormParams formParams, HttpRequestOptions options)
        {
            HttpCommunicationParams commParams = new HttpCommunicationParams(pipeline, url);
            if (cookie != null)
            {
                commParams.Cookie = cookie;
            }
            // The web GET defaults to port 443 unless the address overrides the port, while
            // SetWebValue takes the address port as it stands.
            int port = commParams.Address.isPortOverride ? commParams.Address.Port : 443;
            this.ResolveLedmPcConnectedUrl(pipeline, ref url, ref port); // For PC-Proxy

            var delay = DeviceManager.Instance.GetRequestDelay(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
            var keepAlive = DeviceManager.Instance.GetUseHttpKeepAlives(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);

            DeviceAddress testAddress = new DeviceAddress();
            testAddress.HostAddress = pipeline.Access.Address;
            string value;
            // With no form field the whole page is fetched as a string; with one, the value of
            // that field is extracted.
            if (formParams.FieldName == null)
            {
                string host = commParams.Address.Host;
                if (pipeline.Access.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    // IPv6 literals must be bracketed in a URL so the colons are not read as the
                    // port separator.
                    host = $"[{host}]";
                }
                string rootUrl = $"{commParams.Address.Scheme}://{host}:{port}{url}";
                value = web.Get(testAddress, rootUrl, pipeline.Access.Credentials.NetworkLibraryCredentials, delay, keepAlive, false).StringResult;
            }
            else
            {
                WebSetting testSetting = new WebSetting(url, formParams.FieldName);
                testSetting.DeviceCredentials = pipeline.Access.Credentials.NetworkLibraryCredentials;
                // An options object replaces the binding's request delay with its own GetDelay,
                // even when that is zero.
                testSetting.GetDelay = options != null ? options.GetDelay : delay;
                testSetting.KeepAlive = keepAlive;
                testSetting.Scheme = commParams.Address.Scheme;
                testSetting.Port = port;
                testSetting.HttpCookie = commParams.Cookie;
                testSetting.IsTagFormField = formParams.IsTagFormField;
                testSetting.ReturnSelectOptionsList = HttpRequestOptions.HasOptionFlag(options, HttpRequestOptions.OptionFlags.ReturnSelectOptionsList);
                // ConfigItemRequest may be null for gets, so masking is applied only when a
                // request item exists; set paths read it without a check and need it.
                if (pipeline.ConfigItemRequest != null)
                {
                    testSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
                }
              
                value = web.GetSettingValue(testAddress, testSetting);
            }

            return value;

        }
        /// <summary>
        /// Gets a settings value from the device
        /// </summary>
        /// <param name="pipeline"> Current pipeline instance.</param>
        /// <param name="settingChain">Web-Setting chain</param>
        /// <returns>String with value</returns>
        public string GetWebValue(IPipeline pipeline, WebSettingChain settingChain)
        {
            ResolveLedmPcConnectedUrl(pipeline, settingChain);

            DeviceAddress testAddress = new DeviceAddress();
            testAddress.HostAddress = pipeline.Access.Address;

            if (pipeline.ConfigItemRequest != null)
            {
                settingChain.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            }

            string value = web.GetSettingValue(testAddress, settingChain);
            return value;

        }

        public string PostHttpForm(DeviceAccess access, string url, string formBody, object setOperation)
        {
            var testAddress = new DeviceAddress { HostAddress = access.Address };
            return web.Post(testAddress, access.Credentials.NetworkLibraryCredentials, url, formBody, setOperation);

        }

        /// <summary>
        /// Sets a setting description file's value on the device
        /// </summary>
        /// <param name="pipeline">Current pipeline instance.</param>
        /// <param name="url">Path portion of url</param>
        /// <param name="formParams">Form field parameters</param>
        /// <param name="options">Http options</param>
        /// <param name="value">Value to be set</param>
        public void SetWebValue(IPipeline pipeline, string url, WebFormParams formParams, HttpRequestOptions options, string value)
        {
            HttpCommunicationParams commParams = new HttpCommunicationParams(pipeline, url);

            int port = commParams.Address.Port;
            this.ResolveLedmPcConnectedUrl(pipeline, ref url, ref port); // For PC-Proxy

            string binding = pipeline.ConfigItemResponse.Binding.BoundIdentity;

            WebSetting testSetting;

            if (formParams.SubmitButtonName == null)
            {
                testSetting = new WebSetting(url, formParams.FieldName, value, (Cookie)null);
            }
            else
            {
                testSetting = new WebSetting(url, formParams.FieldName, formParams.SubmitButtonName, value, (Cookie)null);
            }

            testSetting.DeviceCredentials = pipeline.Access.Credentials.NetworkLibraryCredentials;
            testSetting.Port = port;
            testSetting.Scheme = commParams.Address.Scheme;
            testSetting.Verify = HttpRequestOptions.HasOptionFlag(options, HttpRequestOptions.OptionFlags.VerifySetGet);
            // The config item response travels with the setting as its cookie so the result of a
            // cached set can be traced back to its item.
            testSetting.Cookie = pipeline.ConfigItemResponse;
            testSetting.IgnoreSetExceptions = HttpRequestOptions.HasOptionFlag(options, HttpRequestOptions.OptionFlags.IgnoreExceptions);
            testSetting.KeepAlive = DeviceManager.Instance.GetUseHttpKeepAlives(binding, pipeline.DeviceResponse.DeviceRequest.ModelId);

            var delay = DeviceManager.Instance.GetRequestDelay(binding, pipeline.DeviceResponse.DeviceRequest.ModelId);
            if (delay > 0)
            {
                testSetting.GetDelay = delay;
                Log.Debug("  Setting.GetDelay = " + delay);
            }

            // Settings that cause a reboot wait for the model's reboot delay after the set, so the
            // next request does not reach a device that is still restarting.
            if (pipeline.ConfigItemResponse.Binding.ChangeCausesReboot)
            {
                delay = DeviceManager.Instance.GetRebootDelay(binding, pipeline.DeviceResponse.DeviceRequest.ModelId);
                if (delay > 0)
                {
                    testSetting.SetDelay = delay;
                    Log.Debug("  Setting.SetDelay = " + delay);
                }
            }

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            testSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            web.SetSettingValue(testAddress, testSetting);
        }


        /// <summary>
        /// Sets a setting description file's value on the device - using a web-setting-chain
        /// </summary>
        /// <param name="pipeline">Current pipeline instance.</param>
        /// <param name="settingChain">Web-Setting chain</param>
        public void SetWebValue(IPipeline pipeline, WebSettingChain settingChain)
        {
            this.ResolveLedmPcConnectedUrl(pipeline, settingChain);

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            settingChain.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            web.SetSettingValue(testAddress, settingChain);
        }

        /// <summary>
        /// Sets a setting description file's value on the device - using a multi-part file upload setting
        /// </summary>
        /// <param name="pipeline">Current pipeline instance.</param>
        /// <param name="settingChain">Multi-part file upload setting</param>
        public void SetWebValue(IPipeline pipeline, WebSettingMultiPartFileUpload settingChain)
        {
            this.ResolveLedmPcConnectedUrl(pipeline, settingChain);

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            settingChain.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            web.SetSettingValue(testAddress, settingChain);
        }
        /// <summary>
        /// Writes the current web cache to persistence
        /// </summary>
        /// <param name="pipeline">Current pipeline context</param>
        public void WebWriteBackCache(IPipeline pipeline)
        {
            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            WebWriteBackCache(testAddress);
        }

        /// <summary>
        /// Writes the current cachye to persistence
        /// </summary>
        /// <param name="device">Device address </param>
        public void WebWriteBackCache(DeviceAddress device)
        {
            try
            {
                web.WriteBackCache(device);
                Log.Debug("WebWriteBackCache complete.");
            }
            catch (WebSettingException ex)
            {
                Log.Error("WebWriteBackCache failed: " + ex);
            }
        }

        #endregion // Web (HTTP Get/Set)

        #region Snmp
        /// <summary>
        /// Gets a snmp reply for the device from provided OID
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance.</param>
        /// <param name="oid">OID from which value need to be retrieved</param>
        /// <param name="oidtype">OID type of the provided oid.</param>
        /// <returns>String representation of bytes in the specified reply.</returns>
        public byte[] GetSnmpValueInByte(IPipeline pipeline, string oid, string oidtype)
        {
            // This overwrites the pipeline's SNMP timeout for this call and for every later SNMP
            // call that uses the same options.
            pipeline.Options.SnmpTimeout = SnmpTimeout.CreateWithMilliseconds(3000);
            var converted = GetSnmpValue(pipeline, oid, oidtype, null);
            // Encoding.Default is the machine's ANSI code page, so the bytes returned depend on
            // the host locale.
            var byteArray = Encoding.Default.GetBytes(converted);
            return byteArray;
        }
        /// <summary>
        /// Resolves a Snmp Oid for a pc connected device then gets a snmp reply for the device from provided OID
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance.</param>
        /// <param name="oid">OID from which value need to be retrieved</param>
        /// <returns>The oid of the pc connected device</returns>
        private string ResolveSnmpPcConnectedOid(IPipeline pipeline, string oid)
        {
            // For a PC-connected SNMP proxy the device OID is tunnelled under a proxy prefix plus
            // the USB port number, e.g. port 2 and "1.3.6.1.2.1.1.5.0" give
            // "1.3.6.1.4.1.11.2.3.9.14.1.5.2.1.3.6.1.2.1.1.5.0". A leading dot on the OID avoids
            // doubling the separator.
            if (pipeline.Access.PcConnectedAccess != null && pipeline.Access.PcConnectedAccess.IsSnmpProxy)
            {
                oid = "1.3.6.1.4.1.11.2.3.9.14.1.5." + pipeline.Access.PcConnectedAccess.USBPort + (oid.StartsWith(".") ? "" : ".") + oid;
            }
            return oid;
        }

        /// <summary>
        /// Gets a snmp reply for the device from provided OID
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance.</param>
        /// <param name="oid">OID from which value need to be retrieved</param>
        /// <param name="oidtype">OID type of the provided oid.</param>
        /// <returns>String representation of bytes in the specified reply.</returns>
        public string GetSnmpValue(IPipeline pipeline, string oid, string oidtype)
        {
            return GetSnmpValue(pipeline, oid, oidtype, null);
        }

        public string GetSnmpValue(IPipeline pipeline, string oid, string oidtype, NetLibDeviceCredentials credentialOverride)
        {
            var snmpSetting = CreateSnmpSetting(pipeline, oid, oidtype, credentialOverride);

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            if (pipeline.ConfigItemRequest != null)
            {
                snmpSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            }
            return snmp.GetSettingValue(testAddress, snmpSetting);
        }

        /// <summary>
        /// Gets snmp replies for the device for the provided varbind list
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance.</param>
        /// <param name="snmpVarbind">Snmp settings to be retrieved</param>
        /// <returns>The retrieved snmp settings.</returns>
        public List<SnmpSetting> GetSnmpVarbindValues(IPipeline pipeline, List<SnmpSetting> snmpVarbind)
        {
            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            return snmp.GetSettingValue(testAddress, snmpVarbind);
        }

        /// <summary>
        /// Create Snmp Setting for the given OID
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance</param>
        /// <param name="oid">OID to put into snmp setting</param>
        /// <param name="oidtype">OID type to put into snmp setting.</param>
        /// <returns>An Snmp setting</returns>
        public SnmpSetting CreateSnmpSetting(IPipeline pipeline, string oid, string oidtype)
        {
            return CreateSnmpSetting(pipeline, oid, oidtype, null);
        }

        /// <summary>
        /// Create Snmp Setting based on the params
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance</param>
        /// <param name="oid">OID to put into snmp setting</param>
        /// <param name="oidtype">OID type to put into snmp setting.</param>
        /// <param name="credentialOverride">Credentials to put into snmp setting instead of the pipeline's</param>
        /// <param name="value">specific value to put into setting.</param>
        /// <param name="getOperationType">Get operation to put into setting.</param>
        /// <returns>An Snmp setting</returns>
        public SnmpSetting CreateSnmpSetting(IPipeline pipeline, string oid, string oidtype, NetLibDeviceCredentials credentialOverride, string value = null, SnmpGetOperationType? getOperationType = null)
        {
            oid = ResolveSnmpPcConnectedOid(pipeline, oid);

            // Enum.Parse throws when the type name is not an SnmpOidType member, and letter case
            // must match exactly.
            var oidtypeValue = (SnmpOidType)Enum.Parse(typeof(SnmpOidType), oidtype);
            var testSetting = new SnmpSetting()
            {
                Oid = oid,
                Oidtype = oidtypeValue,
                Timeout = pipeline.Options.SnmpTimeout,
                TotalAttempts = pipeline.Options.RetryLimit + 1,
                DeviceCredentials = DeviceAddress.IsWppDevice(pipeline.Access.Address)
                    ? new NetLibDeviceCredentials { OAuthToken = pipeline.Access.Credentials.OAuthToken }
                    : pipeline.Access.Credentials.NetworkLibraryCredentials
            };

            // The override replaces the credentials after the WPP choice, so it wins for both
            // device kinds.
            if (credentialOverride != null)
            {
                testSetting.DeviceCredentials = credentialOverride;
            }
            if (value != null)
            {
                testSetting.Value = value;
            }
            if (getOperationType != null)
            {
                testSetting.GetOperation = getOperationType.Value;
            }
            // SNMPv3 is used only when v3 credentials exist and are active or known good;
            // otherwise the setting falls back to v2c.
            if (testSetting.DeviceCredentials.HasSnmpV3Credentials)
            {
                if (testSetting.DeviceCredentials.SnmpV3Status.Equals(NetLibDeviceCredentials.NetLibCredentialStatus.Reading)
                    || testSetting.DeviceCredentials.SnmpV3Status.Equals(NetLibDeviceCredentials.NetLibCredentialStatus.Validating))
                {
                    testSetting.Version = SnmpVersionType.SnmpVersion3;
                }
                else
                {
                    testSetting.Version = SnmpVersionType.SnmpVersion2C;
                }
            }
            else
            {
                testSetting.Version = SnmpVersionType.SnmpVersion2C;
            }

            return testSetting;
        }

        /// <summary>
        /// Gets the next Oid reply for the device from provided OID
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance.</param>
        /// <param name="oid">OID from which value need to be retrieved</param>
        /// <param name="oidtype">OID type of the provided oid.</param>
        /// <returns>String representation of bytes in the specified reply.</returns>
        public string GetNextSnmpOid(IPipeline pipeline, string oid, string oidtype)
        {
            var snmpSetting = CreateSnmpSetting(pipeline, oid, oidtype, null, null, SnmpGetOperationType.SnmpGetNext);

            // CreateSnmpSetting has already picked the version by the same rule, so this repeats
            // the same result.
            if (snmpSetting.DeviceCredentials.HasSnmpV3Credentials)
            {
                if (snmpSetting.DeviceCredentials.SnmpV3Status.Equals(NetLibDeviceCredentials.NetLibCredentialStatus.Reading)
                    || snmpSetting.DeviceCredentials.SnmpV3Status.Equals(NetLibDeviceCredentials.NetLibCredentialStatus.Validating))
                {
                    snmpSetting.Version = SnmpVersionType.SnmpVersion3;
                }
                else
                {
                    snmpSetting.Version = SnmpVersionType.SnmpVersion2C;
                }
            }
            else
            {
                snmpSetting.Version = SnmpVersionType.SnmpVersion2C;
            }

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };

            var nextValue = this.snmp.GetSetting(testAddress, snmpSetting);
            // Only the OID of the next variable is returned, not its value.
            return nextValue.Oid;
        }

        /// <summary>
        /// Sets the value of the given OID in the device using SNMP
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance.</param>
        /// <param name="oid">OID from which value need to be set</param>
        /// <param name="oidType">OID type of the provided oid.</param>
        /// <param name="value">Value need to be set for given OID</param>
        /// <param name="verifySet">true will verify set by doing a get, false will not do a get</param>
        /// <param name="ignoreExceptions">true will supress exceptions in set operation, false will not</param>
        public void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, bool verifySet, bool ignoreExceptions)
        {
            SetSnmpValue(pipeline, oid, oidType, value, verifySet, ignoreExceptions, 0);
        }

        /// <summary>
        /// Sets the value of the given OID in the device using SNMP
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance.</param>
        /// <param name="oid">OID from which value need to be set</param>
        /// <param name="oidType">OID type of the provided oid.</param>
        /// <param name="value">Value need to be set for given OID</param>
        /// <param name="credentialsOverride">Credentials to use instead of the pipeline's</param>
        public void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, NetLibDeviceCredentials credentialsOverride)
        {
            var testSetting = CreateSnmpSetting(pipeline, oid, oidType, credentialsOverride, value);
            var deviceAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            snmp.SetSettingValue(deviceAddress, testSetting);
        }

        /// <summary>
        /// Sets the value of the given OID in the device using SNMP
        /// </summary>
        /// <param name="pipeline">Current pipeline context instance.</param>
        /// <param name="oid">OID from which value need to be set</param>
        /// <param name="oidType">OID type of the provided oid.</param>
        /// <param name="value">Value need to be set for given OID</param>
        /// <param name="verifySet">true will verify set by doing a get, false will not do a get</param>
        /// <param name="ignoreExceptions">true will supress exceptions in set operation, false will not</param>
        /// <param name="setDelay">Delay after the set, used when greater than zero</param>
        public void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, bool verifySet, bool ignoreExceptions, int setDelay)
        {
            var testSetting = CreateSnmpSetting(pipeline, oid, oidType, null, value);
            // Unlike CreateSnmpSetting, a set with credential verification on also requires v1/v2
            // read-write credentials to be present before v3 is chosen; this assignment replaces
            // the version picked earlier.
            if (ShouldUseV3(pipeline, pipeline.Options.VerifyCredentials, testSetting))
            {
                testSetting.Version = SnmpVersionType.SnmpVersion3;
            }
            else
            {
                testSetting.Version = SnmpVersionType.SnmpVersion2C;
            }
            
            testSetting.Verify = verifySet;
            testSetting.Cookie = pipeline.ConfigItemResponse;
            testSetting.IgnoreSetExceptions = ignoreExceptions;

            if (pipeline.ConfigItemResponse?.Binding != null && pipeline.ConfigItemResponse.Binding.ChangeCausesReboot)
            {
                int delay = DeviceManager.Instance.GetRebootDelay(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
                if (delay > 0)
                {
                    testSetting.SetDelay = delay;
                    Log.Debug("  Setting.SetDelay = " + delay);
                }
            }

            // An explicit setDelay greater than zero overrides the reboot delay set above.
            if (setDelay > 0)
            {
                testSetting.SetDelay = setDelay;
                Log.Debug("  Setting.SetDelay = " + setDelay);
            }

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            if (pipeline.ConfigItemRequest != null)
            {
                testSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            }
            snmp.SetSettingValue(testAddress, testSetting);
        }

        /// <summary>
        /// Writes the current cache (Snmp) to persisentance
        /// </summary>
        /// <param name="address">Current device DeviceAddress</param>
        public void SnmpWriteBackCache(DeviceAddress address)
        {
            try
            {
                this.snmp.WriteBackCache(address);
                Log.Debug("SnmpWriteBackCache complete.");
            }
            catch (SnmpSettingException ex)
            {
                Log.Error("SnmpWriteBackCache failed: " + ex);
            }
        }

        private bool ShouldUseV3(IPipeline pipeline, bool verifyCredentials, SnmpSetting snmpSetting)
        {
            bool useV3 = false;
            // When verifyCredentials is false the v1/v2 status is ignored and only the v3 status
            // decides.
            if ((!verifyCredentials || snmpSetting.DeviceCredentials.SnmpV1V2ReadWriteWriteStatus != NetLibDeviceCredentials.NetLibCredentialStatus.Untried)
                && snmpSetting.DeviceCredentials.HasSnmpV3Credentials)
            {
                if (snmpSetting.DeviceCredentials.SnmpV3Status.Equals(NetLibDeviceCredentials.NetLibCredentialStatus.Reading)
                   || snmpSetting.DeviceCredentials.SnmpV3Status.Equals(NetLibDeviceCredentials.NetLibCredentialStatus.Validating))
                {
                    useV3 = true;
                }
            }
            return useV3;
        }


        #endregion // Snmp

        #region DSMP
        /// <summary>
        /// Gets a value from the device from DSMP element
        /// </summary>
        /// <param name="pipeline">The pipeline context, including the diagnostic result.</param>
        /// <returns>Element, type, or value.</returns>
        public string GetDsmpValue(IPipeline pipeline)
        {
            var dsmpParams = new DsmpRequestParams(pipeline);


            var testSetting = new DsmpSetting(dsmpParams.Element, dsmpParams.Attribute);
            testSetting.DeviceCredentials = pipeline.Access.Credentials.NetworkLibraryCredentials;

            var delay = DeviceManager.Instance.GetRequestDelay(
                pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId
            );
            if (delay > 0)
            {
                testSetting.GetDelay = delay;
                Log.Debug("  Setting.GetDelay = " + delay);
            }

            if (!string.IsNullOrEmpty(dsmpParams.WindowsDomainNameHint))
            {
                testSetting.DomainNameHint = dsmpParams.WindowsDomainNameHint;
            }

            if (pipeline.ConfigItemRequest != null)
            {
                testSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            }

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            return dsmp.GetSettingValue(testAddress, testSetting);
        }

        /// <summary>
        /// Queries the device to find if the device is controlled by DSS (Device Setup Service)
        /// </summary>
        /// <param name="pipeline">The pipeline context, including the diagnostic result.</param>
        /// <returns>IlsControlledByDss</returns>
        public bool IsControlledByDss(IPipeline pipeline)
        {
            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };

            return dsmp.IsControlledByDss(testAddress, pipeline.Access.Credentials.NetworkLibraryCredentials);
        }

        /// <summary>
        /// Set a value on the device for a DSMP element
        /// </summary>
        /// <param name="pipeline">The pipeline context, including the diagnostic result.</param>
        /// <param name="requestOptions">Dsmp request options</param>
        /// <param name="value">The string to be used in the setting.</param>
        public void SetDsmpValue(IPipeline pipeline, DsmpRequestOptions requestOptions, string value)
        {
            var dsmpParams = new DsmpRequestParams(pipeline);

            var testSetting = new DsmpSetting(dsmpParams.Element, dsmpParams.Attribute, value);
            testSetting.DeviceCredentials = pipeline.Access.Credentials.NetworkLibraryCredentials;
            testSetting.Verify = DsmpRequestOptions.HasOptionFlag(requestOptions, DsmpRequestOptions.OptionFlags.VerifySet);
            testSetting.Cookie = pipeline.ConfigItemResponse;

            var binding = pipeline.ConfigItemResponse.Binding.BoundIdentity;
            var delay = DeviceManager.Instance.GetRequestDelay(binding, pipeline.DeviceResponse.DeviceRequest.ModelId);
            if (delay > 0)
            {
                testSetting.GetDelay = delay;
                Log.Debug("  Setting.GetDelay = " + delay);
            }

            if (pipeline.ConfigItemResponse.Binding.ChangeCausesReboot)
            {
                delay = DeviceManager.Instance.GetRebootDelay(binding, pipeline.DeviceResponse.DeviceRequest.ModelId);
                if (delay > 0)
                {
                    testSetting.SetDelay = delay;
                    Log.Debug("  Setting.SetDelay = " + delay);
                }
            }

            if (!string.IsNullOrEmpty(dsmpParams.WindowsDomainNameHint))
            {
                testSetting.DomainNameHint = dsmpParams.WindowsDomainNameHint;
            }

            testSetting.AlwaysSet = DsmpRequestOptions.HasOptionFlag(requestOptions, DsmpRequestOptions.OptionFlags.AlwaysSet);

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            testSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            dsmp.SetSettingValue(testAddress, testSetting);
        }

        /// <summary>
        /// Writes the current DSMP cache to persistence
        /// </summary>
        /// <param name="device">Current device DeviceAddress</param>
        public void DsmpWriteBackCache(DeviceAddress device)
        {
            try
            {
                dsmp.WriteBackCache(device);
                Log.Debug("DsmpWriteBackCache complete.");
            }
            catch (DsmpSettingException ex)
            {
                Log.Error("DsmpWriteBackCache failed: " + ex);
            }
        }

        #endregion // DSMP

        #region XmlRest

        #region ResolveLedmPcConnectedUrl

        #region private ResolveLedmPcConnectedUrl
        private void ResolveLedmPcConnectedUrl(IPipeline pipeline, WebSetting webSetting)
        {
            string url = webSetting.Url;
            int port = webSetting.Port;
            this.ResolveLedmPcConnectedUrl(pipeline, ref url, ref port);
            webSetting.Url = url;
            webSetting.Port = port;
        }

        private void ResolveLedmPcConnectedUrl(IPipeline pipeline, WebSettingChain webSettingChain)
        {
            string url = webSettingChain.Url;
            int port = webSettingChain.Port;
            this.ResolveLedmPcConnectedUrl(pipeline, ref url, ref port);
            webSettingChain.Url = url;
            webSettingChain.Port = port;
        }
        private void ResolveLedmPcConnectedUrl(IPipeline pipeline, WebSettingMultiPartFileUpload webSettingMultiPart)
        {
            string url = webSettingMultiPart.Url;
            int port = webSettingMultiPart.Port;
            this.ResolveLedmPcConnectedUrl(pipeline, ref url, ref port);
            webSettingMultiPart.Url = url;
            webSettingMultiPart.Port = port;
            
        }

        private void ResolveLedmPcConnectedUrl(IPipeline pipeline, XmlRestCommunicationParams commParams)
        {
            string url = commParams.Address.UriPath;
            int port = commParams.Address.Port;
            this.ResolveLedmPcConnectedUrl(pipeline, ref url, ref port);
            commParams.Address.UriPath = url;
            commParams.Address.Port = port;
        }

        private void ResolveLedmPcConnectedUrl(IPipeline pipeline, JsonRestCommunicationParams commParams)
        {
            string url = commParams.Address.UriPath;
            int port = commParams.Address.Port;
            this.ResolveLedmPcConnectedUrl(pipeline, ref url, ref port);
            commParams.Address.UriPath = url;
            commParams.Address.Port = port;
        }

        /// <summary>
        /// For a PC-connected LEDM proxy the path is prefixed with the proxy UUID and redirected to
        /// the proxy port, e.g. "/DevMgmt/x.xml" becomes "/{uuid}/DevMgmt/x.xml". The Contains test
        /// stops a second prefix when the same URL is resolved twice; with no UUID nothing changes.
        /// </summary>
        private void ResolveLedmPcConnectedUrl(IPipeline pipeline, ref string url, ref int port)
        {
            if (pipeline.Access.PcConnectedAccess != null && pipeline.Access.PcConnectedAccess.IsLedmProxy)
            {
                if (!string.IsNullOrEmpty(pipeline.Access.PcConnectedAccess.LedmPrefixUUID) && !url.Contains(pipeline.Access.PcConnectedAccess.LedmPrefixUUID))
                {
                    // The UUID goes in as the format argument while the URL is joined to the
                    // format string, so braces inside the URL would be read as format items.
                    url = string.Format("/{0}" + url, pipeline.Access.PcConnectedAccess.LedmPrefixUUID);
                    port = pipeline.Access.PcConnectedAccess.LedmProxyPort;
                }
            }
        }
        #endregion
        #endregion

        #region public
        /// <summary>
        /// Creates an XmlRest setting from communication params
        /// </summary>
        /// <param name="commParams">XmlRest communication params</param>
        /// <returns>An XmlRest setting</returns>
        public XmlRestSetting CreateXmlRestSetting(XmlRestCommunicationParams commParams)
        {
            var restSetting = new XmlRestSetting(commParams.Address.UriPath, ".");

            restSetting.Port = commParams.Address.Port;

            // Set our overridable HTTP header values
            string contentType = null;
            if (commParams.Headers.TryGetValue("Content-type", out contentType))
            {
                restSetting.ContentTypeHeader = EapHttpContentType.Create(contentType);
            }

            string connectionType = null;
            if (commParams.Headers.TryGetValue("Connection", out connectionType))
            {
                restSetting.ConnectionHeader = connectionType;
            }

            // Keep this in sync with the defaults in the class initalizer.
            restSetting.Scheme = commParams.Address.Scheme;

            return restSetting;
        }

        /// <summary>
        /// Get an XmlRest value from device. Pass null for <paramref name="getTicket"/> to skip the GET. If not null, we will use GetRaw.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <param name="selParams">Selection params (use for XPath and selectors)</param>
        /// <param name="options">Http options (use for VerifySet only)</param>
        /// <param name="getTicket">Ticket for caching</param>
        /// <returns>The retrieved value</returns>
        public string GetXmlRestValue(IPipeline pipeline, string url, XmlSelectionParams selParams, HttpRequestOptions options, string getTicket)
        {
            CheckAdminAuthResponse(pipeline);
            XmlRestCommunicationParams commParams = new XmlRestCommunicationParams(pipeline, url);
            var port = commParams.Address.Port; // leave int version for now to minimize the change
            this.ResolveLedmPcConnectedUrl(pipeline, commParams); // For PC-Proxy
            XmlRestSetting restSetting = CreateXmlRestSetting(commParams);

            restSetting.Xpath = selParams.Xpath;

            // An empty ticket sends a normal Get; a ticket switches to GetRaw so the raw response
            // is cached under that ticket id.
            if (string.IsNullOrEmpty(getTicket))
            {
                restSetting.GetOperation = XmlRestOperationType.HttpGet;
            }
            else
            {
                restSetting.GetOperation = XmlRestOperationType.HttpGet;
                restSetting.GetTicketId = getTicket;
            }

            if (!string.IsNullOrEmpty(selParams.SelectorName))
            {
                restSetting.Selectors.Add("SelectorName", selParams.SelectorName);
            }
            if (!string.IsNullOrEmpty(selParams.SelectorValue))
            {
                restSetting.Selectors.Add("SelectorValue", selParams.SelectorValue);
            }

            return GetXmlRestValue(pipeline, restSetting);
        }

        /// <summary>
        /// Get an XmlRest value from device.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="restSetting">XMl Rest setting</param>
        /// <returns>The retrieved value</returns>
        public string GetXmlRestValue(IPipeline pipeline, XmlRestSetting restSetting)
        {
            restSetting.DeviceCredentials = GetCredentials(pipeline);
            var delay = 0;
            // With no binding there is no model-specific tuning, so keep-alive is on and no get
            // delay is applied.
            if (pipeline.ConfigItemResponse.Binding == null)
            {
                restSetting.KeepAlive = true;
            }
            else
            {
                restSetting.KeepAlive = DeviceManager.Instance.GetUseHttpKeepAlives(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
                delay = DeviceManager.Instance.GetRequestDelay(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
                if (delay > 0)
                {
                    restSetting.GetDelay = delay;
                    Log.Debug("  Setting.GetDelay = " + delay);
                }
            }

            DeviceAddress testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            if (pipeline.ConfigItemRequest != null)
            {
                restSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            }
            object result;
            // The "cacheGet" parameter turns caching off only when it parses as "false"; when it
            // is missing or cannot be parsed, caching stays on.
            pipeline.Parameters.TryGetValue("cacheGet", out result);
            if (!bool.TryParse(result?.ToString(), out var cacheget))
            {
                cacheget = true;
            }

            restSetting.CacheGet = cacheget;
            string value = rest.GetSettingValue(testAddress, restSetting);
            
            return value;
        }
        /// <summary>
        /// Gets a collection of XmlRest values from device.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="restSetting">XmlRest setting</param>
        /// <returns>The retrieved values</returns>
        public List<String> GetXmlRestCollection(IPipeline pipeline, XmlRestSetting restSetting)
        {
            restSetting.DeviceCredentials = GetCredentials(pipeline);
            if (pipeline.ConfigItemResponse.Binding == null)
            {
                restSetting.KeepAlive = true;
            }
            else
            {
                restSetting.KeepAlive = DeviceManager.Instance.GetUseHttpKeepAlives(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
                var delay = DeviceManager.Instance.GetRequestDelay(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
                if (delay > 0)
                {
                    restSetting.GetDelay = delay;
                    Log.Debug("  Setting.GetDelay = " + delay);
                }
            }

            DeviceAddress testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            var collection =  rest.GetSettingCollection(testAddress, restSetting);
            var sl = new List<String>();
            foreach (var element in collection)
            {
                sl.Add(element.Value);
            }
            return sl;
        }
       
        /// <summary>
        /// Set an XmlRest value on a device.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <param name="selParams">Selection params (use for XPath and selectors)</param>
        /// <param name="options">Http options (use for VerifySet only)</param>
        /// <param name="getTicket">Ticket for caching get</param>
        /// <param name="setTicket">Ticket for caching set</param>
        /// <param name="value">Value to be set</param>
        public void SetXmlRestValue(IPipeline pipeline, string url, XmlSelectionParams selParams, HttpRequestOptions options, string getTicket, string setTicket, string value)
        {
            XmlRestSetting restSetting = CreateXmlRestSettings(pipeline, ref url, selParams, options, getTicket, setTicket, value);

            DeviceAddress testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            rest.SetSettingValue(testAddress, restSetting);
        }
        /// <summary>
        /// To set the Xmlrest value on the device and get a response.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <param name="selParams">Selection params (use for XPath and selectors)</param>
        /// <param name="options">Http options</param>
        /// <param name="getTicket">Ticket for caching get</param>
        /// <param name="setTicket">Ticket for caching set</param>
        /// <param name="value">Value to be set</param>
        /// <returns>The response of the set</returns>
        public XmlRestResponse SetXmlRestValueNow(IPipeline pipeline, string url, XmlSelectionParams selParams, HttpRequestOptions options, string getTicket, string setTicket, string value)
        {
            var restSetting = CreateXmlRestSettings(pipeline, ref url, selParams, options, getTicket, setTicket, value);

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            return rest.SetSettingValueNow(testAddress, restSetting);            
        }

        /// <summary>
        /// Creates xml rest setting
        /// </summary>
        /// <param name="pipeline">Current pipeline instance</param>
        /// <param name="url">Url from description</param>
        /// <param name="selParams">xml selection params based on description</param>
        /// <param name="options">Http options based on description</param>
        /// <param name="getTicket">get ticket</param>
        /// <param name="setTicket">reset ticket</param>
        /// <param name="value">value for Xml setting</param>
        /// <returns>An XmlRest setting</returns>
        private XmlRestSetting CreateXmlRestSettings(IPipeline pipeline, ref string url, XmlSelectionParams selParams, HttpRequestOptions options, string getTicket, string setTicket, string value)
        {
            CheckAdminAuthResponse(pipeline);
            XmlRestCommunicationParams commParams = new XmlRestCommunicationParams(pipeline, url);
            var port = commParams.Address.Port; // leave int version for now to minimize the change
            this.ResolveLedmPcConnectedUrl(pipeline, commParams); // For PC-Proxy
            XmlRestSetting restSetting = CreateXmlRestSetting(commParams);
            restSetting.Xpath = selParams.Xpath;
            restSetting.Value = value;
            // A content type from the item's headers is kept; otherwise XML sets default to
            // text/xml.
            restSetting.ContentTypeHeader = (restSetting.ContentTypeHeader == null)
                ? EapHttpContentType.Create("text/xml")
                : restSetting.ContentTypeHeader;
            restSetting.Cookie = pipeline.ConfigItemResponse;
            // This value is overwritten by GetCredentials two lines below; the later assignment is
            // the one that takes effect.
            restSetting.DeviceCredentials = pipeline.Access.Credentials.NetworkLibraryCredentials;
            restSetting.GetOperation = (XmlRestOperationType)Enum.Parse(typeof(XmlRestOperationType), commParams.GetOpType.ToString());
            restSetting.SetOperation = (XmlRestOperationType)Enum.Parse(typeof(XmlRestOperationType), commParams.SetOpType.ToString());

            // GetCredentials may consume one-shot override parameters, so calling it here uses
            // them up for this set.
            restSetting.DeviceCredentials = GetCredentials(pipeline);

            if (selParams.Xpath != null)
            {
                restSetting.SetResponseXPath = selParams.ResponseXPath;
            }
            restSetting.AlwaysSet = HttpRequestOptions.HasOptionFlag(options, HttpRequestOptions.OptionFlags.AlwaysSet);
            // Verification after a set is on by default and is turned off only by
            // DisableSetVerify.
            restSetting.Verify = !HttpRequestOptions.HasOptionFlag(options, HttpRequestOptions.OptionFlags.DisableSetVerify);
            if (selParams.AdditionalHintValues != null)
            {
                restSetting.AdditionalHintValues = selParams.AdditionalHintValues;
            }
            // Selectors are added only as a name and value pair; the verify value is added only
            // with both present.
            if (selParams.SelectorName != null && selParams.SelectorValue != null)
            {
                restSetting.Selectors.Add("SelectorName", selParams.SelectorName);
                restSetting.Selectors.Add("SelectorValue", selParams.SelectorValue);
                if (selParams.SelectorVerifyValue != null)
                {
                    restSetting.Selectors.Add("SelectorGetValue", selParams.SelectorVerifyValue);
                }
            }
            restSetting.IgnoreSetExceptions = HttpRequestOptions.HasOptionFlag(options,
                MelteRo.Pipes.HttpRequestOptions.OptionFlags.IgnoreExceptions);
            restSetting.GetTicketId = getTicket;
            restSetting.SetTicketId = setTicket;
            
            if (pipeline.ConfigItemResponse.Binding == null)
            {
                restSetting.KeepAlive = true;
            }
            else
            {
                restSetting.KeepAlive = DeviceManager.Instance.GetUseHttpKeepAlives(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
            }

            restSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            return restSetting;
        }

        /// <summary>
        /// Writes the current cache (XmlRest) to persisentance
        /// </summary>
        /// <param name="device">Current device DeviceAddress</param>
        public XmlRestResponse XmlRestWriteBackCache(DeviceAddress device)
        {
            // The response stays null when the write-back fails, so callers must handle null.
            XmlRestResponse response = null;
            try
            {
                response = rest.WriteBackCache(device);
                Log.Debug("XmlRestWriteBackCache complete.");
            }
            catch (XmlRestSettingException ex)
            {
                Log.Error("XmlRestWriteBackCache failed: " + ex);
            }
            return response;
        }

        /// <summary>
        /// Method to get Rawdata from the passed in URL.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <returns>The raw response</returns>
        public EapHttpResponseMessage<string> GetRawData(IPipeline pipeline, string url)
        {
            CheckAdminAuthResponse(pipeline);
            XmlRestCommunicationParams commParams = new XmlRestCommunicationParams(pipeline, url);
            var port = commParams.Address.Port; // leave int version for now to minimize the change
            this.ResolveLedmPcConnectedUrl(pipeline, commParams); // For PC-Proxy

            XmlRestSetting restSetting = CreateXmlRestSetting(commParams);
            restSetting.DeviceCredentials = GetCredentials(pipeline);
            // Raw reads address the host parsed from the communication params rather than the
            // pipeline access address used elsewhere.
            DeviceAddress testAddress = new DeviceAddress { HostAddress = commParams.Address.Host };
            EapHttpResponseMessage<String> responseMessage = rest.GetRawData(testAddress, restSetting);
           
            return responseMessage;
        }

        /// <summary>
        /// Fetches raw data as bytes from the passed in URL.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <returns>The raw response bytes</returns>
        public EapHttpResponseMessage<Byte[]> GetRawDataByte(IPipeline pipeline, string url)
        {
            // No PC-proxy URL resolution is done here, so byte reads go to the URL as given.
            CheckAdminAuthResponse(pipeline);
            XmlRestCommunicationParams commParams = new XmlRestCommunicationParams(pipeline, url);
            XmlRestSetting restSetting = CreateXmlRestSetting(commParams);
            restSetting.DeviceCredentials = GetCredentials(pipeline);
            DeviceAddress testAddress = new DeviceAddress { HostAddress = commParams.Address.Host };
            EapHttpResponseMessage<Byte[]> responseMessage = rest.GetRawDataByte(testAddress, restSetting);
            return responseMessage;
        }

        /// <summary>
        /// Method to set Rawdata with the passed in URL.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <param name="setTicket">Ticket for the set</param>
        /// <returns>The raw response</returns>
        public EapHttpResponseMessage<string> SetRawData(IPipeline pipeline, string url, string setTicket)
        {
            CheckAdminAuthResponse(pipeline);
            XmlRestCommunicationParams commParams = new XmlRestCommunicationParams(pipeline, url);
            var port = commParams.Address.Port; // leave int version for now to minimize the change
            this.ResolveLedmPcConnectedUrl(pipeline, commParams); // For PC-Proxy
            XmlRestSetting restSetting = CreateXmlRestSetting(commParams);
            restSetting.DeviceCredentials = GetCredentials(pipeline);
            // Raw sets default to JSON content when no content type header was given.
            restSetting.ContentTypeHeader = (restSetting.ContentTypeHeader == null)
                ? EapHttpContentType.Create("application/json")
                : restSetting.ContentTypeHeader;
            DeviceAddress testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            object setOperationObject;
            pipeline.Parameters.TryGetValue("setOperation", out setOperationObject);
            // A non-string parameter value makes this cast throw InvalidCastException rather than
            // the setting exception below.
            string setOperation = (string)setOperationObject;
            if (string.IsNullOrEmpty(setOperation))
            {
                var message = $"address={pipeline.Access}, message=Missing required parameter 'setOperation'";
                Log.Error(message);
                throw new XmlRestSettingException(message);
            }
            XmlRestOperationType setOperationType;
            // The operation name is matched case-insensitively against XmlRestOperationType;
            // missing or unknown names are logged and throw before anything is sent.
            if (!Enum.TryParse(setOperation, true, out setOperationType))
            {
                var message = $"address={pipeline.Access}, message=Invalid value '{setOperation}' for required parameter 'setOperation'";
                Log.Error(message);
                throw new XmlRestSettingException(message);
            } 
            restSetting.SetOperation = setOperationType;
            EapHttpResponseMessage<String> responseMessage = rest.SetRawData(testAddress, restSetting, setTicket);
            return responseMessage;
        }

        private static NetLibDeviceCredentials GetCredentials(IPipeline pipeline)
        {
            object useNullUrl;
            // The credential override parameters are one-shot: each is removed from the pipeline
            // parameters when used, so only the next request on this pipeline gets the altered
            // credentials and later requests fall back to the normal choice.
            if (pipeline.Parameters.TryGetValue("useNullUrl", out useNullUrl) && useNullUrl is string)
            {
                // Any string value turns this on, including "false"; only the type is tested.
                pipeline.Parameters.Remove("useNullUrl");
                return new NetLibDeviceCredentials(pipeline.Access.Credentials.NetworkLibraryCredentials)
                {
                    AdminPassword = null,
                    AdminUserName = null
                };
            }

            // When the pipeline manages OAuth and no token is held yet, an internal pipeline
            // fetches one and stores it on the shared credentials, so later calls on the same
            // access reuse it instead of fetching again.
            if (pipeline.Access.ManageOAuth)
            {
                object OAuth;
                pipeline.Parameters.TryGetValue("OAuthAdmin", out OAuth);

                // An "OAuthAdmin" parameter of any value suppresses token generation here.
                if (string.IsNullOrEmpty(pipeline.Access.Credentials.OAuthToken) && OAuth == null)
                {
                    var credentialPipeline = PipelineFactory.Instance.BuildInternalPipeline("SetOauthTokenGeneration",
                        pipeline.Access, pipeline.Options, null, null);
                    credentialPipeline.ConfigItemResponse.Binding = pipeline.ConfigItemResponse.Binding;
                    credentialPipeline.ConfigItemResponse.DeviceResponse = pipeline.DeviceResponse;
                    var OauthToken = (string)credentialPipeline.Execute();
                    pipeline.Access.Credentials.OAuthToken = OauthToken;
                }
            }

            // With a token present, the stored credentials are copied unchanged; the guest,
            // no-auth and web-services overrides below are then never applied.
            if (!string.IsNullOrEmpty(pipeline.Access.Credentials.OAuthToken))
            {
                return new NetLibDeviceCredentials(pipeline.Access.Credentials.NetworkLibraryCredentials);
            }

            object setGuestUser;
            if (pipeline.Parameters.TryGetValue("useGuestUser", out setGuestUser))
            {
                var useguestUser = setGuestUser as string;
                // Only the exact text "true", in any letter case, selects the guest account; other
                // values leave the parameter in place and fall through.
                if (useguestUser != null && useguestUser.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    pipeline.Parameters.Remove("useGuestUser");
                    return new NetLibDeviceCredentials(pipeline.Access.Credentials.NetworkLibraryCredentials)
                    {
                        AdminPassword = string.Empty,
                        AdminUserName = "guest"
                    };
                }
            }

            object useNoAuth;
            if (pipeline.Parameters.TryGetValue("useNoAuth", out useNoAuth))
            {
                // The no-auth override applies only to Get requests; on a set the parameter is
                // kept and the normal credentials are used.
                if (pipeline.ConfigItemRequest.XFormType.Equals(RequestOperationType.Get) && useNoAuth is string)
                {
                    pipeline.Parameters.Remove("useNoAuth");
                    return new NetLibDeviceCredentials(pipeline.Access.Credentials.NetworkLibraryCredentials)
                    {
                        AdminPassword = null,
                        AdminUserName = null
                    };
                }
            }

            // When the item being changed is the admin password itself, the web-services user is
            // skipped so the request uses the admin credentials.
            if (!pipeline.ConfigItemRequest.ConfigItemId.Equals("AdminPassword"))
            {
                // Web-services credentials replace the admin user only when both name and password
                // are non-empty.
                if (!string.IsNullOrEmpty(pipeline.Access.Credentials?.WebServicesPassword))
                {
                    if (!string.IsNullOrEmpty(pipeline.Access.Credentials?.WebServicesUserName))
                    {
                        return new NetLibDeviceCredentials(pipeline.Access.Credentials.NetworkLibraryCredentials)
                        {
                            AdminUserName = pipeline.Access.Credentials.WebServicesUserName,
                            AdminPassword = pipeline.Access.Credentials.WebServicesPassword
                        };
                    }
                }

            }
            // Each path returns a new copy so the overrides never change the pipeline's stored
            // credentials.
            return new NetLibDeviceCredentials(pipeline.Access.Credentials.NetworkLibraryCredentials);
        }


        /// <summary>
        /// Method to set Rawdata with the passed in URL.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <param name="timeOut">Request timeout</param>
        /// <param name="setTicket">Multi-part content to be sent</param>
        /// <returns>RawData</returns>
        public EapHttpResponseMessage<string> SetRawData(IPipeline pipeline, string url, int timeOut, System.Net.Http.MultipartFormDataContent setTicket)
        {
            // The multipart overload resolves no PC-proxy URL and leaves the content type as
            // CreateXmlRestSetting set it.
            CheckAdminAuthResponse(pipeline);
            XmlRestCommunicationParams commParams = new XmlRestCommunicationParams(pipeline, url);
            XmlRestSetting restSetting = CreateXmlRestSetting(commParams);
            restSetting.DeviceCredentials = GetCredentials(pipeline);
            DeviceAddress testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            object setOperationObject;
            pipeline.Parameters.TryGetValue("setOperation", out setOperationObject);
            string setOperation = (string)setOperationObject;
            if (string.IsNullOrEmpty(setOperation))
            {
                var message = $"address={pipeline.Access}, message=Missing required parameter 'setOperation'";
                Log.Error(message);
                throw new XmlRestSettingException(message);
            }
            XmlRestOperationType setOperationType;
            if (!Enum.TryParse(setOperation, true, out setOperationType))
            {
                var message = $"address={pipeline.Access}, message=Invalid value '{setOperation}' for required parameter 'setOperation'";
                Log.Error(message);
                throw new XmlRestSettingException(message);
            }
            restSetting.SetOperation = setOperationType;
            EapHttpResponseMessage<String> responseMessage = rest.SetRawData(testAddress, restSetting, timeOut, setTicket);
            return responseMessage;
        }

        /// <summary>
        /// Reads the usePasswordCheck flag from the assembly configuration.
        /// </summary>
        /// <returns>Usepasswordcheck</returns>
        private bool UsePasswordCheck()
        {
            bool addpasswd = false;
            try
            {
                // The settings are read from the config file next to this assembly, not from the
                // host application's config.
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                // A missing "usePasswordCheck" key throws inside the try and is logged, leaving
                // the check off; only the exact lower-case "true" turns it on.
                if (configuration.AppSettings.Settings["usePasswordCheck"].Value.Equals("true"))
                {
                    addpasswd = true;
                    Log.Debug("Password check for performance is true");
                }
                else
                {
                    Log.Debug("Password check for performance is false");
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("src=DeviceIdCache, method=AddCache, message=Exception encountered processing MelteRo.dll.config, ExceptionMessage=" + ex.Message);
            }
            return addpasswd;
        }

        /// <summary>
        /// check and halt execution if the admin passcodes are wrong from the response.
        /// For failed admin creds need to throw exception to halt execution
        /// </summary> 
        /// <param name="pipeline">Pipeline context</param>
        private static void CheckAdminAuthResponse(IPipeline pipeline)
        {
            // The check runs only when the assembly config enabled it at start-up; with the flag
            // off, requests go out whatever the admin login result was.
            if (usePasswordCheck)
            {
                Log.Debug("checking Admin response and deviating the execution");
                object setGuestUser;
                pipeline.Parameters.TryGetValue("useGuestUser", out setGuestUser);
                object useNullUrl;
                pipeline.Parameters.TryGetValue("useNullUrl", out useNullUrl);
                object useNoAuth;
                pipeline.Parameters.TryGetValue("useNoAuth", out useNoAuth);
                object OAuthAdmin;
                pipeline.Parameters.TryGetValue("OAuthAdmin", out OAuthAdmin);
                // Any of these parameters means the request will be sent without the configured
                // admin credentials, so a read may go ahead even when admin login failed. Set
                // operations still fall through to the admin check below.
                if (setGuestUser != null || useNoAuth != null || useNullUrl != null || OAuthAdmin != null)
                {
                    if (pipeline.ConfigItemRequest.XFormType.Equals(RequestOperationType.Get))
                    {
                        Log.Debug("Execute config items which doesnt need admin creds");
                        return;
                    }
                }
                // Only the admin response is checked here; a Failed result throws so no XML or
                // JSON request is sent with admin credentials already known to be wrong. The chain
                // assumes DeviceRequest and its DeviceResponse are present once DeviceResponse is.
                var authResponse = pipeline?.DeviceResponse?.DeviceRequest.DeviceResponse.AuthenticationResponses.AdminResponse;
                if (authResponse.Equals(CredentialAuthenticationResponse.Failed))
                {
                    Log.Error($"Halting execution for address {pipeline.Access.Address} due to invalid AdminCreds");
                    throw new EapUnauthorizedAccessException("Wrong EWS credentials");
                }
            }
        }
        /// <summary>
        /// Get probe match values from a device
        /// </summary>
        /// <param name="pipeline">Current pipeline object</param>
        /// <param name="url">Url to perform http get operation</param>
        /// <param name="port">Port number to connect to device</param>
        /// <param name="scheme">Http scheme</param>
        /// <param name="getTicket">Identifier for specific response</param>
        /// <param name="xpath">Xpath value to find responses</param> 
        /// <param name="contentType">Content type of probe match responses</param> 
        /// <param name="selectorName">Selector name</param>
        /// <param name="selectorValue">Selector Value</param> 
        /// <returns>Probe match response values of a device</returns>
        public Collection<XDocument> GetProbeMatchValue(IPipeline pipeline, string url, int port, string scheme, string getTicket, string xpath, string contentType, string selectorName, string selectorValue)
        {
            var restSetting = new XmlRestSetting(url, xpath);
            restSetting.GetOperation = XmlRestOperationType.HttpGet;
            restSetting.Port = port;
            restSetting.GetTicketId = getTicket;
            restSetting.Scheme = scheme;
            restSetting.ContentTypeHeader = EapHttpContentType.Create(contentType);
            if (!string.IsNullOrEmpty(selectorName))
            {
                restSetting.Selectors.Add("SelectorName", selectorName);
            }
            if (!string.IsNullOrEmpty(selectorValue))
            {
                restSetting.Selectors.Add("SelectorValue", selectorValue);
            }

            var testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            return rest.GetProbeMatchValue(testAddress, restSetting);
        }

        /// <summary>
        /// Gets a node value from a probe match document
        /// </summary>
        /// <param name="document">Probe match Xml document object</param>
        /// <param name="xpath">Xpath value to find a specific node</param> 
        /// <returns>Value of the selected node</returns>
        public string GetNodeValue(XDocument document, string xpath)
        {
            return rest.GetXmlNodeValue(document, xpath);
        }
        #endregion // public
        #endregion // XmlRest

        #region JsonRest
        /// <summary>
        /// Writes the current cache (JsonRest) to persisentance
        /// </summary>
        /// <param name="device">Current device DeviceAddress</param>
        public JsonRestResponse JsonRestWriteBackCache(DeviceAddress device)
        {
            JsonRestResponse response = null;
            try
            {
                response = jsonRest.WriteBackCache(device);
                Log.Debug("JsonRestWriteBackCache complete.");
            }
            catch (JsonRestSettingException ex)
            {
                Log.Error("JsonRestWriteBackCache failed: " + ex);
            }
            return response;
        }

        /// <summary>
        /// Creates an JsonRest setting from communication params
        /// </summary>
        /// <param name="commParams">JsonRest communication params</param>
        /// <returns>An JsonRest setting</returns>
        public JsonRestSetting CreateJsonRestSetting(JsonRestCommunicationParams commParams)
        {
            var restSetting = new JsonRestSetting(commParams.Address.UriPath, ".");

            restSetting.Port = commParams.Address.Port;

            // Set our overridable HTTP header values
            string contentType = null;
            if (commParams.Headers.TryGetValue("Content-type", out contentType))
            {
                restSetting.ContentTypeHeader = EapHttpContentType.Create(contentType);
            }

            // Keep this in sync with the defaults in the class initalizer.
            restSetting.Scheme = commParams.Address.Scheme;

            return restSetting;
        }

        /// <summary>
        /// Frame payload for a put
        /// </summary>
        /// <param name="ticket">Json ticket</param>
        /// <param name="value">Value to put</param>
        /// <param name="jpath">Json path of the value</param>
        /// <param name="pathIndex">Index in the json path</param>
        /// <returns>The framed payload</returns>
        public object FramePayloadForPut(JToken ticket, string value, string jpath, int pathIndex)
        {
            return jsonRest.FramePayloadForPut(ticket, value, jpath, pathIndex);
        }

        /// <summary>
        /// Get an JsonRest value from device.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="restSetting">Json Rest setting</param>
        /// <returns>The retrieved value</returns>
        public string GetJsonRestValue(IPipeline pipeline, JsonRestSetting restSetting)
        {
            restSetting.DeviceCredentials = GetCredentials(pipeline);
            if (pipeline.ConfigItemResponse.Binding == null)
            {
                restSetting.KeepAlive = true;
            }
            else
            {
                restSetting.KeepAlive = DeviceManager.Instance.GetUseHttpKeepAlives(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
                var delay = DeviceManager.Instance.GetRequestDelay(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
                if (delay > 0)
                {
                    restSetting.GetDelay = delay;
                    Log.Debug("  Setting.GetDelay = " + delay);
                }
            }

            DeviceAddress testAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            if (pipeline.ConfigItemRequest != null)
            {
                restSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            }
            // JSON results are passed through the pipeline's PC-connected parser, so proxy-wrapped
            // replies are unwrapped before use.
            return pipeline.ParsePCConnectedDeviceResponse(jsonRest.GetSettingValue(testAddress, restSetting));
        }


        /// <summary>
        /// Get an Json value from device. Pass null for <paramref name="getTicket"/> to skip the GET. If not null, we will use GetRaw.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <param name="selParams">Selection params (use for XPath and selectors)</param>
        /// <param name="options">Http options (use for VerifySet only)</param>
        /// <param name="getTicket">Ticket for caching</param>
        /// <returns>The retrieved value</returns>
        public string GetJsonRestValue(IPipeline pipeline, string url, JsonSelectionParams selParams, HttpRequestOptions options, string getTicket)
        {
            CheckAdminAuthResponse(pipeline);
            JsonRestCommunicationParams commParams = new JsonRestCommunicationParams(pipeline, url);
            var port = commParams.Address.Port; // leave int version for now to minimize the change
            this.ResolveLedmPcConnectedUrl(pipeline, commParams); // For PC-Proxy
            JsonRestSetting restSetting = CreateJsonRestSetting(commParams);

            restSetting.Jpath = selParams.JsonPath;
            if (string.IsNullOrEmpty(getTicket))
            {
                restSetting.GetOperation = JsonRestOperationType.HttpGet;
            }
            else
            {
                restSetting.GetOperation = JsonRestOperationType.HttpGet;
                restSetting.GetTicketId = getTicket;
            }

            if (!string.IsNullOrEmpty(selParams.SelectorName))
            {
                restSetting.Selectors.Add("SelectorName", selParams.SelectorName);
            }
            if (!string.IsNullOrEmpty(selParams.SelectorValue))
            {
                restSetting.Selectors.Add("SelectorValue", selParams.SelectorValue);
            }

            return GetJsonRestValue(pipeline, restSetting);
        }

        /// <summary>
        /// Set an Json value on a device.
        /// </summary>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Path portion of url</param>
        /// <param name="selParams">Selection params (use for XPath and selectors)</param>
        /// <param name="options">Http options (use for VerifySet only)</param>
        /// <param name="getTicket">Ticket for caching get</param>
        /// <param name="setTicket">Ticket for caching set</param>
        /// <param name="value">Value to be set</param>
        public void SetJsonRestValue(IPipeline pipeline, string url, JsonSelectionParams selParams, HttpRequestOptions options, string getTicket, string setTicket, string value)
        {
            CheckAdminAuthResponse(pipeline);
            JsonRestCommunicationParams commParams = new JsonRestCommunicationParams(pipeline, url);
            var port = commParams.Address.Port; // leave int version for now to minimize the change
            this.ResolveLedmPcConnectedUrl(pipeline, commParams); // For PC-Proxy
            JsonRestSetting restSetting = CreateJsonRestSetting(commParams);
            restSetting.Jpath = selParams.JsonPath;
            restSetting.Value = value;
            restSetting.ContentTypeHeader = (restSetting.ContentTypeHeader == null)
                ? EapHttpContentType.Create("application/json")
                : restSetting.ContentTypeHeader;
            restSetting.Cookie = pipeline.ConfigItemResponse;
            // Overwritten by GetCredentials below, which decides the credentials actually sent.
            restSetting.DeviceCredentials = pipeline.Access.Credentials.NetworkLibraryCredentials;
            restSetting.GetOperation = (JsonRestOperationType)Enum.Parse(typeof(JsonRestOperationType), commParams.GetOpType.ToString());
            restSetting.SetOperation = (JsonRestOperationType)Enum.Parse(typeof(JsonRestOperationType), commParams.SetOpType.ToString());

            restSetting.DeviceCredentials = GetCredentials(pipeline);

            if (selParams.JsonPath != null)
            {
                restSetting.SetResponseJPath = selParams.ResponseJsonPath;
            }
            restSetting.AlwaysSet = HttpRequestOptions.HasOptionFlag(options, HttpRequestOptions.OptionFlags.AlwaysSet);
            restSetting.Verify = !HttpRequestOptions.HasOptionFlag(options, HttpRequestOptions.OptionFlags.DisableSetVerify);
            if (selParams.AdditionalHintValues != null)
            {
                restSetting.AdditionalHintValues = selParams.AdditionalHintValues;
            }
            // Remove hints exist only for JSON sets; the XML path has no matching step.
            if (selParams.RemoveHintValues != null)
            {
                restSetting.RemoveHintValues = selParams.RemoveHintValues;
            }
            if (selParams.SelectorName != null && selParams.SelectorValue != null)
            {
                restSetting.Selectors.Add("SelectorName", selParams.SelectorName);
                restSetting.Selectors.Add("SelectorValue", selParams.SelectorValue);
                if (selParams.SelectorVerifyValue != null)
                {
                    restSetting.Selectors.Add("SelectorGetValue", selParams.SelectorVerifyValue);
                }
            }
            restSetting.IgnoreSetExceptions = HttpRequestOptions.HasOptionFlag(options,
                MelteRo.Pipes.HttpRequestOptions.OptionFlags.IgnoreExceptions);
            restSetting.GetTicketId = getTicket;
            restSetting.SetTicketId = setTicket;

            if (pipeline.ConfigItemResponse.Binding == null)
            {
                restSetting.KeepAlive = true;
            }
            else
            {
                restSetting.KeepAlive = DeviceManager.Instance.GetUseHttpKeepAlives(pipeline.ConfigItemResponse.Binding.BoundIdentity, pipeline.DeviceResponse.DeviceRequest.ModelId);
            }

            restSetting.ObfuscatePasswords = pipeline.ConfigItemRequest.ConfigItem.IsPasswordType();
            var deviceAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            jsonRest.SetSettingValue(deviceAddress, restSetting);
        }
        #endregion // JsonRest

        #region Ipp
        internal byte[] GetEngineID(IPipeline pipeline)
        {
            // A bare setting with no OID or credentials is enough here; only timeout and attempts
            // are taken from the pipeline.
            var cmpd = new EapNetworkLib.DeviceAddress
            {
                HostAddress = pipeline.Access.Address
            };

            var ss = new EapNetworkLib.SnmpSetting
            {
                Timeout = pipeline.Options.SnmpTimeout,
                TotalAttempts = pipeline.Options.RetryLimit + 1
            };
            return snmp.GetEngineID(cmpd, ss);
        }
        public string GetPrinterId(IPipeline pipeline)
        {
            var deviceAddress = new DeviceAddress { HostAddress = pipeline.Access.Address };
            return ipp.GetPrinterId(deviceAddress);
        }
        #endregion // Ipp

        
    }
}
