namespace McoTranslation.CustomProcessors.GetCdmUrl
{
    using MelteRo;
    using EapNetworkLib;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// Implements processor to get CDM URL.
    /// </summary>
    public class GetCdmUrlRequestProcessor
    {
        /// <summary>
        /// Log object for logging messages.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        internal const string ServicesDiscovery = "servicesDiscovery";

        internal const string CdmServicesDiscoveryUrl = "/cdm/servicesDiscovery";

        /// <summary>
        /// Method to get the CDM URL of the corresponding Service path from service discovery. 
        /// </summary>
        /// <param name="mcoRequest">Request object containing the request from device</param>
        /// <param name="serviceUrlPath">string representing service path</param>
        /// <returns> string representing CDM URL</returns>
        internal static string GetCdmUrl(McoDeviceRequest mcoRequest, string serviceUrlPath)
        {
            Log.Debug("Started processing GetCdmUrlRequestProcessor");
            var serviceUri = String.Empty;
            var serviceType = String.Empty;
            var serviceGun = String.Empty;
            var hrefToken = String.Empty;
            var HrefUrl = String.Empty;
            var hrefTemplateUrl = string.Empty;
            JsonRestManager restManager = new JsonRestManager();
            JsonRestSetting serviceDiscoverySetting = new JsonRestSetting(CdmServicesDiscoveryUrl, "$");
            serviceDiscoverySetting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
            DeviceAddress deviceAddress = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };

            // The service path is expected as "uri.rel", for example "system.configuration" gives
            // service "system" and link rel "configuration". A path without a dot makes the index
            // 1 lookup throw outside the try block.
            serviceUri = serviceUrlPath.Split('.')[0];
            serviceType = serviceUrlPath.Split('.')[1];

            try
            {
                DeviceAddress devAddress = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };

                // The discovery document is cached per host address, so only the first request for
                // a device fetches it; later requests reuse the saved copy until it is cleared
                // elsewhere.
                JToken cdmRelsDump = EapDeviceManager.Instance.GetSavedData(EapDeviceManager.GetCompositeKey(devAddress.HostAddress, GetCdmUrlRequestProcessor.ServicesDiscovery)) as JToken;
                if (null == cdmRelsDump)
                {
                    cdmRelsDump = (JToken)restManager.GetSettingValue(deviceAddress, serviceDiscoverySetting);
                    if (null != cdmRelsDump)
                    {
                        // Only a non-null response is cached, so a failed fetch is retried on the
                        // next request.
                        EapDeviceManager.Instance.SetPersistedData(EapDeviceManager.GetCompositeKey(devAddress.HostAddress, GetCdmUrlRequestProcessor.ServicesDiscovery), cdmRelsDump, null);
                    }
                }

                // The JSONPath filter matches any service whose name ends in ".version." plus
                // digits, so several versions of one service can match and are resolved below by
                // picking the highest.
                serviceGun = string.Format("services[?(@.serviceGun =~ /^com.hp.cdm.service.{0}.version.\\d+$/)]", serviceUri);
                hrefToken = string.Format("links[?(@.rel == '{0}')].href", serviceType);
                hrefTemplateUrl = string.Format("links[?(@.rel == '{0}')].hrefTemplate", serviceType);
                // A missing or empty discovery document means no service can be resolved, so the
                // request is reported as not supported rather than failing later on a null parse.
                if (String.IsNullOrEmpty(cdmRelsDump != null ? cdmRelsDump.ToString() : null))
                {
                    Log.Debug("Not supported as the supported service is not present in servicesDiscovery URL");
                    throw new EapItemNotSupportedException();
                }

                // Parsing as a JObject requires the document root to be an object; anything else
                // raises a JsonException, which is reported as NotSupported.
                var sdJtokenParse = (JToken)JObject.Parse(cdmRelsDump.ToString());

                IEnumerable<JToken> jTokens = sdJtokenParse.SelectTokens(serviceGun);

                List<JToken> cdmJsonNodes = jTokens?.ToList();

                // No matching service means the device lacks it, reported as NotSupported.
                if (cdmJsonNodes.Count < 1)
                {
                    Log.InfoFormat("{0}: Couldn't find ServiceGun '{1}' from ServicesDiscovery",
                        nameof(GetCdmUrlRequestProcessor), serviceGun);

                    throw new EapItemNotSupportedException();
                }

                if (cdmJsonNodes.Count == 1)
                {
                    string href123 = (string)cdmJsonNodes[0].SelectToken(hrefToken);
                    // A link may carry a fixed href or only an hrefTemplate; the template is used
                    // when href is absent or empty. If neither exists the result is null.
                    HrefUrl = !string.IsNullOrEmpty(href123) ? href123 : (string)cdmJsonNodes[0].SelectToken(hrefTemplateUrl);
                }
                else
                {
                    // find the node with max version
                    Version maxVersion = new Version(0, 0, 0, 0);

                    // Only a strictly greater version replaces the current pick, so when two nodes
                    // share the highest version the first one found wins. A single-part value such
                    // as "2" is read as a major version; a node with a missing or unreadable
                    // version is skipped.
                    foreach (var cdmJsonNode in cdmJsonNodes)
                    {
                        string versionText = cdmJsonNode.SelectToken("version")?.ToString();
                        Version tokenVersion;
                        int major;
                        if (!Version.TryParse(versionText, out tokenVersion))
                        {
                            if (!int.TryParse(versionText, out major) || major < 0)
                                continue;
                            tokenVersion = new Version(major, 0);
                        }
                        if (maxVersion.CompareTo(tokenVersion) < 0)
                        {
                            maxVersion = tokenVersion;
                            string href = (string)cdmJsonNode.SelectToken(hrefToken);
                            HrefUrl = !string.IsNullOrEmpty(href) ? href : (string)cdmJsonNode.SelectToken(hrefTemplateUrl);

                        }
                    }
                }

                return HrefUrl;
            }
            catch (JsonException)
            {
                Log.Info("Caught exception in GetCdmUrlRequestProcessor, returning NotSupported");
                throw new EapItemNotSupportedException();
            }
        }

        /// <summary>
        /// Method to get values from device.
        /// </summary>
        /// <param name="url">The url to be read from the device.</param>
        /// <param name="mcoRequest">The MCO request from which the device address and device credentials should
        /// be extracted to be used for the get operation.</param>
        /// <returns>Returns the values received as response in the body.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Intended to throw reserved exceptions.")]
        internal static string GetValuesFromDevice(string url, McoDeviceRequest mcoRequest)
        {
            try
            {
                JsonRestManager restManager = new JsonRestManager();
                JsonRestSetting setting = new JsonRestSetting(url, "$");
                setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
                DeviceAddress deviceAddress = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };

                if (mcoRequest.DeviceInformation.PcConnectedAccess != null)
                {
                    // For PC-connected devices the request goes through a proxy port and the path
                    // gets a leading prefix segment, for example "/abc/cdm/x" from prefix "abc"
                    // and url "/cdm/x". The url is concatenated into the format string, so a brace
                    // in it would break string.Format.
                    url = string.Format("/{0}" + url, mcoRequest.DeviceInformation.PcConnectedAccess.LedmPrefixUUID);
                    int proxyPort = mcoRequest.DeviceInformation.PcConnectedAccess.LedmProxyPort;
                    setting.Port = proxyPort;
                    setting.UriPath = url;
                }


                string response = restManager.GetSettingValue(deviceAddress, setting);

                return response;
            }
            catch (EapUnauthorizedAccessException exception)
            {
                string errorMessage = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                errorMessage = (null != exception.InnerException) ? errorMessage + " InnerException= " + exception.InnerException.Message : errorMessage;
                Log.Error("The details of the error occured for GetValuesFromDevice : " + errorMessage);
                // An authorization failure that wraps a web protocol error is rethrown as a plain
                // authorization exception with a fixed message, dropping the inner details that
                // were logged above.
                if (null != exception.InnerException && (exception.InnerException is EapWebProtocolException) && exception.InnerException as EapWebProtocolException != null)
                {
                    throw new EapUnauthorizedAccessException("Http Authorization Failed");
                }
                else
                {
                    // Rethrowing the caught object this way resets its stack trace.
                    throw exception;
                }

            }
            catch (Exception)
            {
                Log.Info("Caught exception in GetValuesFromDevice method in GetCdmUrlRequestProcessor");
                throw;
            }
        }

        /// <summary>
        /// Method to set values to device.
        /// </summary>
        /// <param name="url">The url to be set to the device.</param>
        /// <param name="mcoRequest">The MCO request from which the device address and device credentials should
        /// be extracted to be used for the set operation.</param>
        /// <param name="value">Value to be set to the device</param>
        /// <param name="type">The Operation type for the value to be set</param>
        /// <param name="verifySet">The Boolean value to be set for the verification of the set operation</param>
        /// <param name="setTicketId">ticket id for setting ledm device resource</param>
        /// <returns>Returns the values received as response in the body.</returns>
        internal static JsonRestResponse SetValuesToDevice(string url, McoDeviceRequest mcoRequest, string value, JsonRestOperationType type, bool verifySet, string setTicketId = null)
        {
            try
            {
                JsonRestManager restManager = new JsonRestManager();
                JsonRestSetting setting = new JsonRestSetting(url, "$");
                setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
                setting.Value = value;
                setting.SetOperation = type;
                setting.Verify = verifySet;
                setting.SetTicketId = setTicketId;

                DeviceAddress deviceAddress = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };
                if (mcoRequest.DeviceInformation.PcConnectedAccess != null)
                {
                    // Same proxy routing as for reads; it must be applied before the set call so
                    // the write goes to the proxy port.
                    url = string.Format("/{0}" + url, mcoRequest.DeviceInformation.PcConnectedAccess.LedmPrefixUUID);
                    int proxyPort = mcoRequest.DeviceInformation.PcConnectedAccess.LedmProxyPort;
                    setting.Port = proxyPort;
                    setting.UriPath = url;
                }

                restManager.SetSettingValue(deviceAddress, setting);
                // Settings are queued by SetSettingValue and only sent to the device by the
                // write-back, whose response is returned to the caller.
                return restManager.WriteBackCache(deviceAddress);
            }
            catch (Exception exception)
            {
                Log.Info("Caught exception in GetValuesFromDevice method in GetCdmUrlRequestProcessor, exception " + exception.Message);
                // Every failure is logged and rethrown; rethrowing the caught object resets its
                // stack trace.
                throw exception;
            }
        }
    }
}
