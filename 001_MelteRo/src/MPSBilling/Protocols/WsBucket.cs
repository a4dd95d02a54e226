/*
 * Queries one device over HTTPS web services and writes the results into a shared XML results
 * document. GetUsage first calls GetDeviceIdentificationInfo, which fetches the identification and
 * firmware responses and fills the serial, model and firmware fields that AddDeviceInfo later
 * writes out. If that step throws DeviceQueryGeneralException, an asset carrying an error result
 * is appended instead; any other exception is rethrown. On success it writes the asset's identity
 * elements, then fetches four service responses and stores each one as CDATA, skipping any that
 * fail. Every request goes through GetJediTicket and HttpRequest, which send the request through
 * EapNetworkLib's XmlRestManager.
 */
using System;
using System.Xml;
using MPSBilling.Core;
using MPSBilling.Printers;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace MPSBilling.Protocols
{
    /// <summary>
    /// This is the wsbucket class. This class retrieves Web Services usage information.
    /// </summary>
    public class WsBucket : IUsageProtocol
    {
        private static readonly ApplianceLogger Log = new ApplianceLogger(typeof(WsBucket));
        private readonly DocumentHelper _dHelper = new DocumentHelper();

        private readonly DeviceAddress _deviceAddress;
        /// <summary>
        /// These fields start empty and are set only by GetDeviceIdentificationInfo. If that method
        /// fails partway, AddDeviceInfo writes whatever values were reached by then.
        /// </summary>
        private string _queriedModelNumber = "";
        private string _queriedFwVersion = "";
        private string _queriedFwDateCode = "";

        private readonly string _deviceGuid;

        private readonly int _getDelay;
        private bool _useHttpKeepAlives;
        private readonly IApplianceHelper _appHelper;

        /// <summary>
        /// The serial number stays "Invalid Serial Number" until a parsed identification response
        /// replaces it. deviceAccess is dereferenced directly, so it must not be null.
        /// </summary>
        public WsBucket(IApplianceHelper appHelper, UsageDeviceAccess deviceAccess)
        {
            DeviceSerialNumber = "Invalid Serial Number";
            ModelName = "";
            _appHelper = appHelper;
            Credentials = deviceAccess.Credentials;
            _deviceAddress = deviceAccess.Address;
            _deviceGuid = deviceAccess.DeviceGuid;
            _getDelay = deviceAccess.GetDelay;
            ReqModelName = string.Empty;
            ReqSerialNumber = string.Empty;
            _useHttpKeepAlives = (deviceAccess.UseHttpKeepAlives);
        }

        public NetLibDeviceCredentials Credentials { get; set; }

        public string ReqModelName { get; set; }
        public string ReqSerialNumber { get; set; }

        public string ModelName { get; private set; }
        public string DeviceSerialNumber { get; private set; }

        /// <summary>
        /// This populates the wsbucket which contains all the information about the device polled
        /// such as serial numbers, model numbers, firmware, usage and supplies.
        /// </summary>
        public void GetUsage(XmlDocument results, XmlElement assetXmlElement)
        {
            // results must already have a document element, because the finished asset element is
            // appended to it on both the error path and the success path.
            XmlElement resultType = results.DocumentElement;
            XmlElement resultHolder = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);

            try
            {
                // The catch blocks below depend on the order of these steps: a response that
                // cannot be parsed surfaces as DeviceQueryGeneralException from GetDocFromString,
                // which takes the error branch instead of aborting the whole call.
                GetDeviceIdentificationInfo();
            }
            catch (DeviceQueryGeneralException dqE) 
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Error("wsbucket verifyDeviceAddress error:  " + dqE.Message);

                // On this path the asset gets the model and firmware fields set so far, plus an
                // error result, but no serial number or asset ID elements.
                AddDeviceInfo(assetXmlElement, results);
                string errCode = dqE.Code;
                string msg = dqE.Verbage;
                _appHelper.AddAssetErrorElement(resultHolder, errCode, msg, results);

                assetXmlElement.AppendChild(resultHolder);
                resultType.AppendChild(assetXmlElement);
                Log.Log("sending an error");
                return;

            }
            catch (Exception ex)
            {
                EapLog.EapMPSBillingLog.Error("WsBucket - getWsUsage Unexpected error:  " + ex.Message);
                throw;
            }

            XmlElement serialNumberElement = _dHelper.AddElementNode(assetXmlElement, ApplianceDefs.kSERIAL_NUMBER_ELEMENT, results);
            serialNumberElement.InnerText = DeviceSerialNumber;
            assetXmlElement.AppendChild(serialNumberElement);

            // add device guid if supplied
            XmlElement assetIdElement = _dHelper.AddElementNode(assetXmlElement, ApplianceDefs.kASSET_ID_ELEMENT, results);
            // A null or empty device GUID is replaced by ApplianceDefs.kBOGUS_DATA, so the asset
            // ID element is never empty.
            assetIdElement.InnerText = string.IsNullOrEmpty(_deviceGuid) ? ApplianceDefs.kBOGUS_DATA : _deviceGuid;
            assetXmlElement.AppendChild(assetIdElement);

            XmlElement wsAssetElement = _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kCOLLECT_PROTOCOL_ELEMENT, "", results);
            // The protocol element carries its value only in an attribute set to
            // ApplianceDefs.kWS; its text is empty.
            wsAssetElement.SetAttribute(ApplianceDefs.kCOLLECT_PROTOCOL_TYPE_ATTR, ApplianceDefs.kWS);

            // The reported serial number repeats the value parsed from the device.
            XmlElement reportedElement = _dHelper.AddElementNode(assetXmlElement, ApplianceDefs.kREPORTED_SERIAL_NUMBER, results);
            reportedElement.InnerText = DeviceSerialNumber;
            assetXmlElement.AppendChild(reportedElement);

            AddDeviceInfo(assetXmlElement, results);

            // Each of the four blocks below is independent: a failed request is logged at debug
            // level and its CDATA child is left out, while the remaining services are still
            // queried.
            var wsUsageNode = _dHelper.AddElementNode(resultHolder, ApplianceDefs.kWS_USAGE_ELEMENT, results);

            try
            {
                // Identification is requested again here rather than reusing the response fetched
                // by GetDeviceIdentificationInfo.
                var deviceIdentification = GetDeviceIdentification();
                _dHelper.AddCdataNode(wsUsageNode, ApplianceDefs.kWS_DEVICE_IDENTIFICATION_DATA_ELEMENT, deviceIdentification, results);
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Debug("wsbucket getDeviceIdentification error skipping:  " + ex.Message);
            }

            try
            {
                var deviceInfo = GetDeviceInformation();
                _dHelper.AddCdataNode(wsUsageNode, ApplianceDefs.kWS_DEVICE_INFORMATION_DATA_ELEMENT, deviceInfo, results);
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Debug("wsbucket getDeviceInformation error skipping:  " + ex.Message);
            }

            try
            {
                var deviceUsage = GetDeviceUsage();
                _dHelper.AddCdataNode(wsUsageNode, ApplianceDefs.kWS_DEVICE_USAGE_DATA_ELEMENT, deviceUsage, results);
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Debug("wsbucket getDeviceUsage error skipping:  " + ex.Message);
            }

            try
            {
                var supplies = GetSupplies();
                _dHelper.AddCdataNode(wsUsageNode, ApplianceDefs.kWS_DEVICE_SUPPLIES_DATA_ELEMENT, supplies, results);
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Debug("wsbucket getSupplies error skipping:  " + ex.Message);
            }
            
                // resultHolder is attached only after all four services have been tried, so the
                // usage element holds every CDATA child that succeeded.
                resultHolder.AppendChild(wsUsageNode);
            assetXmlElement.AppendChild(resultHolder);
            resultType.AppendChild(assetXmlElement);

        }

        /// <summary>
        /// The serial number, model name and model number come from the identification response.
        /// The firmware version and date code come from the firmware-manager response. A request
        /// failure in either fetch propagates to GetUsage.
        /// </summary>
        private void GetDeviceIdentificationInfo()
        {
            string data = GetDeviceIdentification();
            var doc = GetDocFromString(data);

            if (doc != null)
            {
                DeviceSerialNumber = GetSerialNumberFromDoc(doc);
                ModelName = GetModelNameFromDoc(doc);
                _queriedModelNumber = GetModelNumberFromDoc(doc);
            }

            // The firmware request runs even if the identification document was null, so the
            // firmware fields can be set while the model fields stay empty.
            var fim = GetFirmwareIntegrationManager();
            var fwDoc = GetDocFromString(fim);
            
            if (fwDoc != null) 
            {
                _queriedFwVersion = GetFwVersionFromDoc(fwDoc);
                _queriedFwDateCode = GetFwDateCodeFromDoc(fwDoc);
            } 
        }

        /// <summary>
        /// InnerXml returns the element's content as markup, so escaped characters stay escaped;
        /// for example, a revision containing "&amp;" comes back as "&amp;amp;".
        /// </summary>
        private string GetFwVersionFromDoc(XmlDocument doc)
        {
            XmlElement modelElement = _dHelper.GetFirstElementsByXPath(WsDefs.kWS_XPATH_FW_REVISION, doc);
            if (modelElement == null)
            {
                return "Unknown - firmware version missing";
            }

            return modelElement.InnerXml;
        }

        private string GetFwDateCodeFromDoc(XmlDocument doc)
        {
            XmlElement modelElement = _dHelper.GetFirstElementsByXPath(WsDefs.kWS_XPATH_FW_DATECODE, doc);
            if (modelElement == null)
            {
                return "Unknown - firmware version date code missing";
            }

            return modelElement.InnerXml;
        }

        private string GetFirmwareIntegrationManager()
        {
            var baseUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/fim";
            return GetJediTicket(WsDefs.kWS_FIM_SERVICE_URN, baseUrl, WsDefs.kWS_PACKAGER_FIM_SERVICE);
        }

        private string GetDeviceIdentification()
        {
            var baseUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/systemconfiguration";
            return GetJediTicket(WsDefs.kWS_DEVICE_IDENTIFICATION_URN, baseUrl, WsDefs.kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_IDENTIFICATION_SERVICE);
        }

        private string GetDeviceInformation()
        {
            var baseUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/systemconfiguration";
            return GetJediTicket(WsDefs.kWS_DEVICE_INFORMATION_URN, baseUrl, WsDefs.kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_INFORMATION_SERVICE);
        }

        private string GetSupplies()
        {
            var baseUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/supplies";
            return GetJediTicket(WsDefs.kWS_SUPPLIES_URN, baseUrl, WsDefs.kWS_PACKAGER_SUPPLIES_SERVICE);
        }

        private string GetDeviceUsage()
        {
            var baseUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":" + WsDefs.kWS_DEFAULT_PORT + "/deviceusage";
            return GetJediTicket(WsDefs.kWS_DEVICE_USAGE_URN, baseUrl, WsDefs.kWS_PACKAGER_DEVICE_USAGE_SERVICE);
        }

        /// <summary>
        /// Any parse failure becomes a DeviceQueryGeneralException whose message starts with an
        /// error string built by ErrorDefs.BuildErrorStr and then adds the original exception text,
        /// so callers see a single exception type.
        /// </summary>
        private XmlDocument GetDocFromString(string data)
        {
            try
            {
                return _dHelper.LoadNonValidated(data);
            }
            catch (Exception ex)
            {
                EapLog.EapMPSBillingLog.Error("wsbucket getDocFromString error:  " + ex.Message);
                Log.Log("getDocFromString - didn't work: " + _deviceAddress);
                string errorString = ErrorDefs.BuildErrorStr("3", "2", ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
                string verbage = ApplianceDefs.kLOCAL_ERROR_DEF_UNKNOWN;
                throw new DeviceQueryGeneralException(errorString + " " + verbage + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Every device request in this class passes through this method. Because it is public and
        /// virtual, a subclass can replace how responses are obtained.
        /// </summary>
        public virtual string GetJediTicket(string urn, string url, string packagerId)
        {
            return HttpRequest(url, urn, packagerId);
        }

        private string HttpRequest(string url, string urn, string ticketId)
        {
            var uriBuilder = new UriBuilder(url);

            var setting = new EapNetworkLib.XmlRestSetting(uriBuilder.Path, WsDefs.kTICKET_XPATH, ticketId, urn)
            {
                Port = 7627,
                Scheme = Uri.UriSchemeHttps,
                GetOperation = EapNetworkLib.XmlRestOperationType.GET_REST_DELETE_OPERATION,
                DeviceCredentials =
                {
                    AdminUserName = WsDefs.kWS_DEFAULT_USERNAME,
                    AdminPassword = WsDefs.kWS_DEFAULT_PASSWORD,
                    RequireValidTLSCertificate = Credentials.RequireValidTLSCertificate
                },
                Verify = false
            };
            setting.Headers.Add("Content-Type", "application/soap+xml; charset=utf-8");
            setting.KeepAlive = _useHttpKeepAlives;
            // Negative delays are clamped to zero; for example, -5 becomes 0, while 250 stays 250.
            setting.GetDelay = _getDelay > 0 ? _getDelay : 0;
            var manager = new EapNetworkLib.XmlRestManager();

            EapNetworkLib.EapLog.EapMPSBillingLog.Debug("wsbucket attempting httpRequest to " + url + "  with ticket " + ticketId);
            return manager.GetSettingValue(_deviceAddress, setting);

        }

        /// <summary>
        /// This adds the model name, model number and firmware information to the asset.
        /// </summary>
        private void AddDeviceInfo(XmlElement assetXmlElement, XmlDocument doc)
        {

            // These four text nodes are written on both the success path and the error path of
            // GetUsage, using whatever values the fields hold at that point.
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, ModelName, doc);

            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NUMBER_ELEMENT, _queriedModelNumber, doc);

            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kFIRMWARE_VERSION_ELEMENT, _queriedFwVersion, doc);

            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kFIRMWARE_DATECODE_ELEMENT, _queriedFwDateCode, doc);

        }

        /// <summary>
        /// The lookup uses the literal prefixed name "dd:SerialNumber" rather than a local-name
        /// match like the firmware XPaths. A missing element gives an empty string, which then
        /// replaces the "Invalid Serial Number" default.
        /// </summary>
        private String GetSerialNumberFromDoc(XmlDocument wsDeviceIndentification)
        {
            XmlElement serialNumberElement = _dHelper.GetFirstElementsByTagName("dd:SerialNumber", wsDeviceIndentification);

            if (serialNumberElement == null)
            {
                return string.Empty;
            }

            return serialNumberElement.InnerXml;
        }

        private String GetModelNameFromDoc(XmlDocument wsDeviceIndentification)
        {
            // Same lookup pattern as the serial number, here for "dd:MakeAndModel"; an absent
            // element gives an empty model name.
            XmlElement modelElement = _dHelper.GetFirstElementsByTagName("dd:MakeAndModel", wsDeviceIndentification);
            if (modelElement == null)
            {
                return string.Empty;
            }

            return modelElement.InnerXml;
        }

        private string GetModelNumberFromDoc(XmlDocument wsDeviceIndentification)
        {
            // Reads "dd:ProductNumber", which AddDeviceInfo writes out as the model number
            // element.
            var modelElement = _dHelper.GetFirstElementsByTagName("dd:ProductNumber", wsDeviceIndentification);
            if (modelElement == null)
            {
                return string.Empty;
            }

            return modelElement.InnerXml;
        }
    }
}
