/*
 * Collects usage from a device through its HTTPS web-service interface and writes the answers into
 * the usage-collection result XML. GetUsage first queries identification and firmware data to fill
 * the model number and firmware fields, and a failure there is tolerated. It then adds the asset
 * identity elements and fetches identification, information, usage and supplies, storing each raw
 * as CDATA under one result element. Every request goes through GetJediTicket to an XmlRestManager
 * that callers can inject. The three queried-value fields carry results from the first step to
 * AddDeviceInfo, so that step must run first.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Protocols
{
    public class WsBucket : IUsageProtocol
    {
        public NetLibDeviceCredentials Credentials { get; set; }

        private readonly DeviceAddress _deviceAddress;
        private readonly string _deviceGuid;
        /// <summary>
        /// Delay handed to each REST request; values of zero or below are sent as 0.
        /// </summary>
        private readonly int _getDelay;
        private readonly bool _useHttpKeepAlives;
        /// <summary>
        /// Performs every HTTP request; callers can pass their own through the constructor,
        /// otherwise one is built with a null client factory.
        /// </summary>
        private readonly IXmlRestManager restManager;

        /// <summary>
        /// Start empty and stay empty when the identification or firmware query fails, so
        /// AddDeviceInfo then writes empty elements.
        /// </summary>
        private string _queriedModelNumber = "";
        private string _queriedFwVersion = "";
        private string _queriedFwDateCode = "";
        public WsBucket(UsageDeviceAccess deviceAccess, Identity deviceIdentity, IXmlRestManager xmlRestManager = null)
        {
            Credentials = deviceAccess.Credentials;
            _deviceAddress = deviceAccess.Address;
            _deviceGuid = deviceAccess.DeviceGuid;
            _getDelay = deviceAccess.GetDelay;
            ReqModelName = string.Empty;
            ReqSerialNumber = string.Empty;
            _useHttpKeepAlives = deviceAccess.UseHttpKeepAlives;
            DeviceSerialNumber = deviceIdentity.SerialNumber;
            ModelName = deviceIdentity.DeviceModel;
            restManager = xmlRestManager ?? new XmlRestManager((IEapWebClientFactory)null);
        }

        public string ReqModelName { get; set; }
        public string ReqSerialNumber { get; set; }
        public string ModelName { get; private set; }
        public string DeviceSerialNumber { get; private set; }

        /// <summary>
        /// Builds the asset element and a result element, then runs four queries in order:
        /// identification, information, usage and supplies. A failure in any of the four is logged
        /// and rethrown, and the result element is then never attached. The asset is appended to
        /// the document root only after all four succeed, and only when the document has a root.
        /// </summary>
        public void GetUsage(XmlDocument results, XmlElement assetXmlElement)
        {
            var resultXmlElement = results.DocumentElement;
            var resultElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);

            // Errors here are only logged, so collection goes on with empty model number and
            // firmware values.
            try
            {
                GetDeviceIdentificationInfo();
            }
            catch (Exception ex)
            {
                EapLog.EapMpsBillingLog.Warn("src=UsageCollection model=" + ModelName + " serial=" + DeviceSerialNumber + " address=" + _deviceAddress?.HostAddress +
                    " message=Error retrieving model number, firmware version or firmware date code from device, exception=" + ex.Message);
            }
            
            var serialNumberElement = DocumentHelper.AddElementNode(assetXmlElement, ApplianceDefs.kSERIAL_NUMBER_ELEMENT, results);
            serialNumberElement.InnerText = DeviceSerialNumber;
            assetXmlElement.AppendChild(serialNumberElement);

            var assetIdElement = DocumentHelper.AddElementNode(assetXmlElement, ApplianceDefs.kASSET_ID_ELEMENT, results);
            assetIdElement.InnerText = string.IsNullOrEmpty(_deviceGuid) ? ApplianceDefs.kBOGUS_DATA : _deviceGuid;
            assetXmlElement.AppendChild(assetIdElement);

            var collectProtocolType = DocumentHelper.AddTextNode(assetXmlElement, ApplianceDefs.kCOLLECT_PROTOCOL_ELEMENT, "", results);
            collectProtocolType.SetAttribute(ApplianceDefs.kCOLLECT_PROTOCOL_TYPE_ATTR, ApplianceDefs.kWS);

            // The reported serial number is the configured serial from the device identity, not a
            // value read from the device.
            var retrievedSerialElement = DocumentHelper.AddElementNode(assetXmlElement, ApplianceDefs.kREPORTED_SERIAL_NUMBER, results);
            retrievedSerialElement.InnerText = DeviceSerialNumber;
            assetXmlElement.AppendChild(retrievedSerialElement);

            AddDeviceInfo(assetXmlElement, results);

            var wsUsageElement = DocumentHelper.AddElementNode(resultElement, ApplianceDefs.kWS_USAGE_ELEMENT, results);
            try
            {
                // This sends the identification request a second time; the first response was used
                // only to read the model number.
                var deviceIdentificationData = GetDeviceIdentification();
                DocumentHelper.AddCdataNode(wsUsageElement, ApplianceDefs.kWS_DEVICE_IDENTIFICATION_DATA_ELEMENT, deviceIdentificationData, results);
            }
            catch (Exception ex)
            {
                EapLog.EapMpsBillingLog.Error("src=WsBucket, method=GetUsage, address=" + _deviceAddress?.HostAddress + ", message=GetDeviceIdentification error, exception=" + ex.Message);
                throw;
            }

            try
            {
                var deviceInformation = GetDeviceInformation();
                DocumentHelper.AddCdataNode(wsUsageElement, ApplianceDefs.kWS_DEVICE_INFORMATION_DATA_ELEMENT, deviceInformation, results);
            }
            catch (Exception ex)
            {
                EapLog.EapMpsBillingLog.Error("src=WsBucket, method=GetUsage, address=" + _deviceAddress?.HostAddress + ", message=GetDeviceInformation error, exception=" + ex.Message);
                throw;
            }

            try
            {
                var deviceUsage = GetDeviceUsage();
                DocumentHelper.AddCdataNode(wsUsageElement, ApplianceDefs.kWS_DEVICE_USAGE_DATA_ELEMENT, deviceUsage, results);
            }
            catch (Exception ex)
            {
                EapLog.EapMpsBillingLog.Error("src=WsBucket, method=GetUsage, address=" + _deviceAddress?.HostAddress + ", message=GetDeviceUsage error, exception=" + ex.Message);
                throw;
            }

            try
            {
                var supplies = GetSupplies();
                DocumentHelper.AddCdataNode(wsUsageElement, ApplianceDefs.kWS_DEVICE_SUPPLIES_DATA_ELEMENT, supplies, results);
            }
            catch (Exception ex)
            {
                EapLog.EapMpsBillingLog.Error("src=WsBucket, method=GetUsage, address=" + _deviceAddress?.HostAddress + ", message=GetSupplies error, exception=" + ex.Message);
                throw;
            }

            resultElement.AppendChild(wsUsageElement);
            assetXmlElement.AppendChild(resultElement);
            resultXmlElement?.AppendChild(assetXmlElement);
        }

        /// <summary>
        /// Fetches and parses the identification response for the model number, then the firmware
        /// response for version and date code. A response that fails to parse throws out of this
        /// method, so a bad identification response also skips the firmware query.
        /// </summary>
        private void GetDeviceIdentificationInfo()
        {
            var wsData = GetDeviceIdentification();
            var doc = GetDocFromString(wsData);

            if (doc != null)
            {
                _queriedModelNumber = GetModelNumberFromDoc(doc);
            }

            var wsFimData = GetFirmwareIntegrationManager();
            var wsFimDoc = GetDocFromString(wsFimData);

            if (wsFimDoc != null)
            {
                _queriedFwVersion = GetFwVersionFromDoc(wsFimDoc);
                _queriedFwDateCode = GetFwDateCodeFromDoc(wsFimDoc);
            }
        }

        /// <summary>
        /// Takes the first Revision element found by a namespace-independent XPath and returns a
        /// readable placeholder when there is none. InnerXml includes any child markup as well as
        /// text.
        /// </summary>
        private string GetFwVersionFromDoc(XmlDocument doc)
        {
            var fw = DocumentHelper.GetFirstElementsByXPath(WsDefs.kWS_XPATH_FW_REVISION, doc);

            if (fw == null)
            {
                return "Unknown - firmware version missing";
            }

            return fw.InnerXml;
        }

        private string GetFwDateCodeFromDoc(XmlDocument doc)
        {
            var fwDateCode = DocumentHelper.GetFirstElementsByXPath(WsDefs.kWS_XPATH_FW_DATECODE, doc);

            if (fwDateCode == null)
            {
                return "Unknown - firmware version date code missing";
            }

            return fwDateCode.InnerXml;
        }

        private string GetFirmwareIntegrationManager()
        {
            var urlString = (_deviceAddress?.AddressFamily == AddressFamily.InterNetworkV6
                ? (WsDefs.kWS_DEFAULT_PROTOCOL + "://[" + _deviceAddress?.HostAddress + "]:" + WsDefs.kWS_DEFAULT_PORT + "/fim")
                : (WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress?.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/fim"));
            return GetJediTicket(WsDefs.kWS_FIM_SERVICE_URN, urlString, WsDefs.kWS_PACKAGER_FIM_SERVICE);
        }

        /// <summary>
        /// Identification and information share the systemconfiguration path and differ only in URN
        /// and packager id.
        /// </summary>
        private string GetDeviceIdentification()
        {
            var urlString = (_deviceAddress?.AddressFamily == AddressFamily.InterNetworkV6
                ? (WsDefs.kWS_DEFAULT_PROTOCOL + "://[" + _deviceAddress?.HostAddress + "]:" + WsDefs.kWS_DEFAULT_PORT + "/systemconfiguration")
                : (WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress?.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/systemconfiguration"));
            return GetJediTicket(WsDefs.kWS_DEVICE_IDENTIFICATION_URN, urlString, WsDefs.kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_IDENTIFICATION_SERVICE);
        }

        private string GetDeviceInformation()
        {
            var urlString = (_deviceAddress?.AddressFamily == AddressFamily.InterNetworkV6
                ? (WsDefs.kWS_DEFAULT_PROTOCOL + "://[" + _deviceAddress?.HostAddress + "]:" + WsDefs.kWS_DEFAULT_PORT + "/systemconfiguration")
                : (WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress?.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/systemconfiguration"));
            return GetJediTicket(WsDefs.kWS_DEVICE_INFORMATION_URN, urlString, WsDefs.kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_INFORMATION_SERVICE);
        }

        private string GetSupplies()
        {
            var urlString = (_deviceAddress?.AddressFamily == AddressFamily.InterNetworkV6
                ? (WsDefs.kWS_DEFAULT_PROTOCOL + "://[" + _deviceAddress?.HostAddress + "]:" + WsDefs.kWS_DEFAULT_PORT + "/supplies")
                : (WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress?.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/supplies"));
            return GetJediTicket(WsDefs.kWS_SUPPLIES_URN, urlString, WsDefs.kWS_PACKAGER_SUPPLIES_SERVICE);
        }

        private string GetDeviceUsage()
        {
            var urlString = (_deviceAddress?.AddressFamily == AddressFamily.InterNetworkV6
                ? (WsDefs.kWS_DEFAULT_PROTOCOL + "://[" + _deviceAddress?.HostAddress + "]:" + WsDefs.kWS_DEFAULT_PORT + "/deviceusage")
                : (WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress?.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/deviceusage"));
            return GetJediTicket(WsDefs.kWS_DEVICE_USAGE_URN, urlString, WsDefs.kWS_PACKAGER_DEVICE_USAGE_SERVICE);
        }

        /// <summary>
        /// Any parse error is logged and rethrown as EapMpsBillingDeviceQueryGeneralException
        /// carrying only the original message.
        /// </summary>
        private XmlDocument GetDocFromString(string data)
        {
            try
            {
                return DocumentHelper.LoadNonValidated(data);
            }
            catch (Exception ex)
            {
                EapLog.EapMpsBillingLog.Error("src=WsBucket, method=GetDocFromString, address=" + _deviceAddress?.HostAddress + ", exception=" + ex.Message);
                throw new EapMpsBillingDeviceQueryGeneralException(ex.Message);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace the network call. The arguments are reordered on the
        /// way, and the packager id becomes HttpRequest's ticket id.
        /// </summary>
        public virtual string GetJediTicket(string urn, string url, string packagerId)
        {
            return HttpRequest(url, urn, packagerId);
        }

        /// <summary>
        /// Only the path of the given URL is used. The host comes from the stored device address
        /// passed to the rest manager, and scheme and port are set here, so the URL's host and port
        /// appear only in the debug log.
        /// </summary>
        private string HttpRequest(string url, string urn, string ticketId)
        {
            var addr = new UriBuilder(url);

            // The nested DeviceCredentials initializer sets members on the object the setting
            // already holds. OAuth token and TLS options come from Credentials, and user name and
            // password come from WsDefs. SubjectAlternativeNames becomes a new list, which is
            // empty when none are given.
            var setting = new XmlRestSetting(addr.Path, WsDefs.kTICKET_XPATH, ticketId, urn)
            {
                Port = 7627,
                Scheme = Uri.UriSchemeHttps,
                GetOperation = XmlRestOperationType.HttpGet,
                DeviceCredentials =
                {
                    OAuthToken = Credentials.OAuthToken,
                    AdminUserName = WsDefs.kWS_DEFAULT_USERNAME,
                    AdminPassword = WsDefs.kWS_DEFAULT_PASSWORD,
                    RequireValidTLSCertificate = Credentials.RequireValidTLSCertificate,
                    SubjectAlternativeNames = Credentials.SubjectAlternativeNames==null? new List<string>():new List<string>(Credentials.SubjectAlternativeNames)
                },
                Verify = false,
                ContentTypeHeader = EapHttpContentType.Create(EapHttpContentType.SupportedMediaType.TextXml,EapHttpContentType.SupportedCharset.Utf8),
                KeepAlive = _useHttpKeepAlives,
                GetDelay = _getDelay > 0 ? _getDelay : 0
            };

            EapLog.EapMpsBillingLog.Debug("src=WsBucket, method=GetDocFromString, address=" + _deviceAddress?.HostAddress + ", message=Attempting HttpRequest, url=" + url + ", ticket=" + ticketId);
            return restManager.GetSettingValue(_deviceAddress, setting);
        }

        /// <summary>
        /// Unlike the SNMP path, all three queried fields are always written, even when empty.
        /// </summary>
        private void AddDeviceInfo(XmlElement assetXmlElement, XmlDocument doc)
        {
            DocumentHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, ModelName, doc);

            // Add model number, firmware version and firmware date code
            DocumentHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NUMBER_ELEMENT, _queriedModelNumber, doc);
            DocumentHelper.AddTextNode(assetXmlElement, ApplianceDefs.kFIRMWARE_VERSION_ELEMENT, _queriedFwVersion, doc);
            DocumentHelper.AddTextNode(assetXmlElement, ApplianceDefs.kFIRMWARE_DATECODE_ELEMENT, _queriedFwDateCode, doc);
        }

        /// <summary>
        /// Looks up the element by its qualified name with the dd prefix, so the model number is
        /// found only when the response uses that prefix. A missing element yields an empty string.
        /// </summary>
        private string GetModelNumberFromDoc(XmlDocument wsDeviceIndentification)
        {
            return DocumentHelper.GetFirstElementsByTagName("dd:ProductNumber", wsDeviceIndentification)?.InnerXml ?? string.Empty;
        }
    }
}
