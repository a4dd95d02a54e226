/*
 * Collects usage data from a device over HTTPS and writes it into an XML results document supplied
 * by the caller. GetUsage first reads DiscoveryTreeSetDeviceAddress, which fetches the discovery
 * tree and then the product configuration to fill the serial, model and firmware fields that later
 * calls read. GetResourceUri finds each further resource in the discovery tree, and HttpGetRequest
 * fetches it. Handled failures become an error element on the asset, and unexpected exceptions are
 * logged and rethrown. In every handled outcome the asset element is appended to the results root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EapNetworkLib;
using MPSBilling.Core;
using MPSBilling.Printers;
using MPSBilling.Printers.Common;

namespace MPSBilling.Protocols
{
    /// <summary>
    /// Keeps device state between calls. The identity fields are filled as a side effect of reading
    /// DiscoveryTreeSetDeviceAddress, so AddDeviceInfo and the serial elements show whatever the
    /// latest query managed to set.
    /// </summary>
    public class LedmBucket : IUsageProtocol
    {
        private static readonly ApplianceLogger Log = new ApplianceLogger(typeof (LedmBucket));
        private readonly DocumentHelper _dHelper = new DocumentHelper();
        private readonly DeviceAddress _deviceAddress;
        private readonly string _deviceGuid;
        private readonly int _getDelay;
        private readonly bool _useHttpKeepAlives;
        private readonly IApplianceHelper _appHelper;
        /// <summary>
        /// These start empty and stay empty for any value GetDeviceInfo did not reach before a
        /// failure, so AddDeviceInfo can write empty model number and firmware elements.
        /// </summary>
        private string _queriedModelNumber = "";
        private string _queriedFwVersion = "";
        private string _queriedFwDateCode = "";

        /// <summary>
        /// Copies address, GUID, delay and keep-alive choice out of deviceAccess, which is
        /// dereferenced and so must not be null. The serial starts as a placeholder, so a device
        /// whose query fails reports that text rather than an empty value.
        /// </summary>
        public LedmBucket(IApplianceHelper appHelper, UsageDeviceAccess deviceAccess)
        {
            DeviceSerialNumber = "Invalid Serial Number";
            ModelName = "";
            ReqSerialNumber = string.Empty;
            ReqModelName = string.Empty;
            _appHelper = appHelper;
            Credentials = deviceAccess.Credentials;
            _deviceAddress = deviceAccess.Address;
            _deviceGuid = deviceAccess.DeviceGuid;
            _getDelay = deviceAccess.GetDelay;
            _useHttpKeepAlives = deviceAccess.UseHttpKeepAlives;
        }

        public NetLibDeviceCredentials Credentials { get; set; }

        /// <summary>
        /// Caller-supplied model name. The error paths write it as the model name, since no queried
        /// name may exist by then.
        /// </summary>
        public string ReqModelName { get; set; }

        public string ReqSerialNumber { get; set; }

        public string ModelName { get; private set; }

        public string DeviceSerialNumber { get; private set; }

        /// <summary>
        /// Every read makes network requests: a discovery tree GET, then a product configuration
        /// GET through GetDeviceInfo, so GetUsage reads it once. With no device address it returns
        /// null without any request, and GetUsage then skips the usage section.
        /// </summary>
        private XmlDocument DiscoveryTreeSetDeviceAddress
        {
            get
            {
                XmlDocument doc = null;
                if (_deviceAddress != null)
                {
                    try
                    {
                        var xmlResults = HttpGetRequest(LedmDefs.KLedmDiscoveryTree);
                        // GetDocFromString turns any parse failure into
                        // DeviceQueryGeneralException, which GetUsage reports as an asset error.
                        doc = GetDocFromString(xmlResults);
                        if (doc != null)
                        {
                            try
                            {
                                // GetDeviceInfo catches and only logs its own exceptions, so on
                                // failure the device fields keep their earlier values and the
                                // discovery document is still returned.
                                GetDeviceInfo(doc);
                            }
                            catch (DeviceSerialMismatchException)
                            {
                                string errCode = ErrorDefs.BuildErrorStr("3", "2",
                                    ApplianceDefs.kMINOR_ERROR_DEVQUERY,
                                    ApplianceDefs.kLOCAL_ERROR_ASSET_SN_MISMATCH);

                                string verbage = ApplianceDefs.kLOCAL_ERROR_ASSET_SN_MISMATCH;
                                throw new DeviceQueryGeneralException(errCode + " " + verbage);
                            }
                            catch (System.IO.IOException)
                            {
                                string errCode = ErrorDefs.BuildErrorStr("3", "2",
                                    ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_IP);
                                string verbage = ApplianceDefs.kLOCAL_ERROR_DEF_UNKNOWN_IP;
                                throw new DeviceQueryGeneralException(errCode + " " + verbage);
                            }
                        }
                    }
                    catch (System.IO.IOException)
                    {
                        // A transport failure on the discovery request is reported as an
                        // unknown-address error.
                        string errCode = ErrorDefs.BuildErrorStr("3", "2",
                            ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_IP);
                        string verbage = ApplianceDefs.kLOCAL_ERROR_DEF_UNKNOWN_IP;
                        throw new DeviceQueryGeneralException(errCode + " " + verbage);
                    }
                }
                return doc;
            }
        }

        /// <summary>
        /// Writes one asset result into results. Identity elements come first; then, if a discovery
        /// document was obtained, a usage element holding four raw device documents as CDATA.
        /// </summary>
        public void GetUsage(XmlDocument results, XmlElement assetXmlElement)
        {
            XmlDocument doc;
            var docHelper = new DocumentHelper();

            var root = results.DocumentElement;
            var resultXmlElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);

            try
            {
                // Must run before the serial element is written, because reading this property is
                // what fills DeviceSerialNumber.
                doc = DiscoveryTreeSetDeviceAddress;

                var serialXmlElement = docHelper.AddElementNode(assetXmlElement, ApplianceDefs.kSERIAL_NUMBER_ELEMENT,
                    results);
                serialXmlElement.InnerText = DeviceSerialNumber;
                assetXmlElement.AppendChild(serialXmlElement);

                var assetIdXmlElement = docHelper.AddElementNode(assetXmlElement, ApplianceDefs.kASSET_ID_ELEMENT,
                    results);
                // A null or empty device GUID is replaced by the bogus-data marker instead of
                // being left blank.
                assetIdXmlElement.InnerText = string.IsNullOrEmpty(_deviceGuid) ? ApplianceDefs.kBOGUS_DATA : _deviceGuid;
                assetXmlElement.AppendChild(assetIdXmlElement);

                docHelper.AddTextNode(assetXmlElement, ApplianceDefs.kCOLLECT_PROTOCOL_ELEMENT, "", results)
                    .SetAttribute(ApplianceDefs.kCOLLECT_PROTOCOL_TYPE_ATTR, ApplianceDefs.kLEDM);
            }
            catch (UriFormatException)
            {
                // Each handled error adds a model element from ReqModelName and an error element,
                // then attaches the asset to the root and returns, so no usage data is written.
                string errCode = ErrorDefs.BuildErrorStr("3", "2", ApplianceDefs.kMINOR_ERROR_DEVQUERY,
                    ApplianceDefs.kLOCAL_ERROR_MALFORMED_URL);
                string verbage = ApplianceDefs.kLOCAL_ERROR_DEF_MALFORMED_URL;
                _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, ReqModelName, results);
                _appHelper.AddAssetErrorElement(resultXmlElement, errCode, verbage, results);
                assetXmlElement.AppendChild(resultXmlElement);
                root.AppendChild(assetXmlElement);
                Log.Log("sending an error");
                return;
            }
            catch (DeviceSerialMismatchException serialExcept)
            {
                // A serial mismatch still reports the serial the device gave and the queried
                // device details alongside the error.
                _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kREPORTED_SERIAL_NUMBER, serialExcept.QueriedSerialNumber, results);
                AddDeviceInfo(assetXmlElement, results);

                string errCode = serialExcept.Code;
                string verbage = serialExcept.Verbage;
                _appHelper.AddAssetErrorElement(resultXmlElement, errCode, verbage, results);
                assetXmlElement.AppendChild(resultXmlElement);
                root.AppendChild(assetXmlElement);
                Log.Log("sending an error");
                return;
            }
            catch (DeviceQueryGeneralException excepVerbage)
            {
                string errCode = excepVerbage.Code;
                string verbage = excepVerbage.Verbage;
                _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, ReqModelName, results);
                _appHelper.AddAssetErrorElement(resultXmlElement, errCode, verbage, results);
                assetXmlElement.AppendChild(resultXmlElement);
                root.AppendChild(assetXmlElement);
                Log.Log("sending an error");
                return;
            }
            catch (Exception ex)
            {
                // Anything unexpected is logged and rethrown, and assetXmlElement is not attached
                // to the results root.
                EapLog.EapMPSBillingLog.Error("LedmBucket - getLedmUsage Unexpected error:  " + ex.Message);
                throw;
            }

            // A null document means no device address was set. The asset then receives a result
            // element with no usage data.
            if (doc != null)
            {
                try
                {
                    _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kREPORTED_SERIAL_NUMBER, DeviceSerialNumber,
                        results);

                    AddDeviceInfo(assetXmlElement, results);

                    // Four requests in this order, each resource located through the discovery
                    // tree. Product configuration is requested here separately from the request
                    // GetDeviceInfo made.
                    string productUsageXml = GetProductUsage(doc);
                    string consumableConfig = GetConsumableConfig(doc);
                    string productConfig = GetProductConfig(doc);
                    string productStatus = GetProductStatus(doc);

                    // Only a non-null configuration is filtered; a null one is passed on
                    // unchanged.
                    if (productConfig != null)
                    {
                        // The text is parsed once as an XmlDocument for the namespace-qualified
                        // checks and copied into an XDocument, from which the matching elements
                        // are removed.
                        XmlDocument pc = new XmlDocument();
                        pc.LoadXml(productConfig);
                        System.Xml.Linq.XDocument xdpc = new System.Xml.Linq.XDocument();
                        using (XmlNodeReader nodeReader = new XmlNodeReader(pc))
                        {
                            xdpc = System.Xml.Linq.XDocument.Load(nodeReader);
                        }
                        XmlNamespaceManager nm = new XmlNamespaceManager(pc.NameTable);
                        nm.AddNamespace("ns1", "http://www.w3.org/1999/XSL/Transform");
                        nm.AddNamespace("prdcfgdyn", "http://www.hp.com/schemas/imaging/con/ledm/productconfigdyn/2007/11/05");
                        nm.AddNamespace("prdcfgdyn2", "http://www.hp.com/schemas/imaging/con/ledm/productconfigdyn/2009/03/16");
                        // The checks look only at fixed paths under the root, but each removal
                        // below drops every descendant with that local name in any namespace. Once
                        // a check succeeds, a same-named element elsewhere in the document is
                        // removed as well.
                        var emailAlert = pc.SelectSingleNode("/prdcfgdyn2:ProductConfigDyn/prdcfgdyn:EmailAlerts", nm);
                        var devInfo = pc.SelectSingleNode("/prdcfgdyn2:ProductConfigDyn/prdcfgdyn2:ProductSettings/prdcfgdyn:DeviceInformation", nm);
                        var wlan = pc.SelectSingleNode("/prdcfgdyn2:ProductConfigDyn/prdcfgdyn2:ProductSettings/prdcfgdyn:EWS", nm);

                        if (emailAlert != null)
                        {
                            xdpc.Descendants().Where(c => c.Name.LocalName.Equals("EmailAlerts")).Remove();
                        }
                        if (devInfo != null)
                        {
                            xdpc.Descendants().Where(c => c.Name.LocalName.Equals("DeviceInformation")).Remove();
                        }
                        if (wlan != null)
                        {
                            xdpc.Descendants().Where(c => c.Name.LocalName.Equals("EWS")).Remove();
                        }
                        // The filtered text replaces the raw configuration. XDocument.ToString
                        // leaves out any XML declaration.
                        productConfig = xdpc.ToString();
                    }

                    // Documents are nested as CDATA in the order configuration, status,
                    // consumables, usage, which differs from the order they were fetched.
                    var ledmUsageElement = _dHelper.AddElementNode(resultXmlElement,
                        ApplianceDefs.kLEDM_USAGE_ELEMENT,
                        results);

                    // add all the documents
                    _dHelper.AddCdataNode(ledmUsageElement, ApplianceDefs.kLEDM_PRODUCT_CONFIG_DATA_ELEMENT,
                        productConfig, results);
                    _dHelper.AddCdataNode(ledmUsageElement, ApplianceDefs.kLEDM_PRODUCT_STATUS_DATA_ELEMENT,
                        productStatus, results);
                    _dHelper.AddCdataNode(ledmUsageElement, ApplianceDefs.kLEDM_CONSUMABLE_CONFIG_DATA_ELEMENT,
                        consumableConfig, results);
                    _dHelper.AddCdataNode(ledmUsageElement, ApplianceDefs.kLEDM_PRODUCT_USAGE_DATA_ELEMENT,
                        productUsageXml, results);
                }
                catch (UriFormatException)
                {
                    string errCode = ErrorDefs.BuildErrorStr("3",
                        "2", ApplianceDefs.kMINOR_ERROR_DEVQUERY,
                        ApplianceDefs.kLOCAL_ERROR_MALFORMED_URL);
                    string verbage = ApplianceDefs.kLOCAL_ERROR_DEF_MALFORMED_URL;
                    // Errors here keep the reported serial and device details already added to the
                    // asset, then add a model element from ReqModelName and the error.
                    _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, ReqModelName, results);
                    _appHelper.AddAssetErrorElement(resultXmlElement, errCode, verbage, results);
                    assetXmlElement.AppendChild(resultXmlElement);
                    root.AppendChild(assetXmlElement);
                    Log.Log("sending an error");
                    return;
                }
                catch (System.IO.IOException)
                {
                    // An IOException from any of the four fetches is reported as an
                    // unknown-address error.
                    string errCode = ErrorDefs.BuildErrorStr("3","2", 
                        ApplianceDefs.kMINOR_ERROR_DEVQUERY,ApplianceDefs.kLOCAL_ERROR_UNKNOWN_IP);
                    string verbage = ApplianceDefs.kLOCAL_ERROR_DEF_UNKNOWN_IP;
                    _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, ReqModelName, results);
                    _appHelper.AddAssetErrorElement(resultXmlElement, errCode, verbage, results);
                    assetXmlElement.AppendChild(resultXmlElement);
                    root.AppendChild(assetXmlElement);
                    Log.Log("sending an error");
                    return;
                }
                catch (Exception ex)
                {
                    EapLog.EapMPSBillingLog.Error("LedmBucket - getLedmUsage Unexpected error:  " + ex.Message);
                    throw;
                }
            }
            // Normal completion, including the no-address case, attaches the result and the asset
            // here.
            assetXmlElement.AppendChild(resultXmlElement);
            root.AppendChild(assetXmlElement);
        }

        /// <summary>
        /// Builds an HTTPS GET on port 443 for urlPath. Without stored credentials, a new default
        /// credentials object is sent.
        /// </summary>
        private string HttpGetRequest(string urlPath)
        {
            var setting = new XmlRestSetting(urlPath, "/")
            {
                Port = 443,
                Scheme = Uri.UriSchemeHttps,
                GetOperation = XmlRestOperationType.Read,
                DeviceCredentials = Credentials ?? new NetLibDeviceCredentials(),
                Verify = false
            };

            setting.Headers.Add("Content-Type", "text/xml; charset=utf-8");
            setting.KeepAlive = _useHttpKeepAlives;

            // A zero or negative delay is passed on as 0.
            if (_getDelay > 0)
            {
                setting.GetDelay = _getDelay;
            }
            else
            {
                setting.GetDelay = 0;
            }
            var xml = new XmlRestManager();

            EapLog.EapMPSBillingLog.Debug("ledmbucket attempting httpRequest to " + _deviceAddress + " for resource " +
                                          urlPath);

            return xml.GetSettingValue(_deviceAddress, setting);
        }

        private XmlDocument GetDocFromString(string data)
        {
            try
            {
                // Any failure here, including empty or malformed text, is rethrown as
                // DeviceQueryGeneralException carrying the original message.
                return _dHelper.LoadNonValidated(data);
            }
            catch (Exception ex)
            {
                Log.Log("getDocFromString - didn't work: " + _deviceAddress);
                string errCode = ErrorDefs.BuildErrorStr("3", "2",
                    ApplianceDefs.kMINOR_ERROR_DEVQUERY,
                    ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
                string verbage = ApplianceDefs.kLOCAL_ERROR_DEF_UNKNOWN;
                throw new DeviceQueryGeneralException(errCode + " " + verbage + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Fills DeviceSerialNumber, ModelName and the three queried fields, in that order, from
        /// one product configuration fetch. Any failure is logged and swallowed, so fields after
        /// the failing step keep their earlier values.
        /// </summary>
        private void GetDeviceInfo(XmlDocument discoveryDoc)
        {
            try
            {
                var xmlResults = HttpGetRequest(GetResourceUri(discoveryDoc, LedmDefs.KLedmProductConfigDyn));
                XmlDocument doc = _dHelper.LoadNonValidated(xmlResults);
                DeviceSerialNumber = GetSerialNumberFromDoc(doc);
                ModelName = GetModelNameFromDoc(doc);

                _queriedModelNumber = GetModelNumberFromDoc(doc);
                _queriedFwVersion = GetFwVersionFromDoc(doc);
                _queriedFwDateCode = GetFwDateCodeFromDoc(doc);
            }
            catch (Exception)
            {
                Log.Log("getProductConfig - didn't work");
            }
        }

        private void AddDeviceInfo(XmlElement assetXmlElement, XmlDocument results)
        {
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, ModelName, results);
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NUMBER_ELEMENT, _queriedModelNumber, results);
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kFIRMWARE_VERSION_ELEMENT, _queriedFwVersion, results);
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT, _queriedFwDateCode, results);
        }

        /// <summary>
        /// Each of these four returns the raw response text for one resource type found in the
        /// discovery tree.
        /// </summary>
        private string GetProductUsage(
            XmlDocument discoveryDoc)
        {
            return HttpGetRequest(GetResourceUri(discoveryDoc, LedmDefs.KLedmProductUsageDyn));
        }

        private string GetConsumableConfig(XmlDocument discoveryDoc)
        {
            return HttpGetRequest(GetResourceUri(discoveryDoc, LedmDefs.KLedmConsumableConfigDyn));
        }

        private string GetProductConfig(XmlDocument discoveryDoc)
        {
            return HttpGetRequest(GetResourceUri(discoveryDoc, LedmDefs.KLedmProductConfigDyn));
        }

        private string GetProductStatus(XmlDocument discoveryDoc)
        {
            return HttpGetRequest(GetResourceUri(discoveryDoc, LedmDefs.KLedmProductStatusDyn));
        }

        /// <summary>
        /// A missing tag yields a readable placeholder instead of null. InnerXml returns child
        /// markup as text, so escaped characters stay escaped.
        /// </summary>
        private string GetSerialNumberFromDoc(XmlDocument doc)
        {
            var serial = _dHelper.GetFirstElementsByTagName(LedmDefs.KLedmSerialNr, doc);
            if (serial == null)
            {
                return "Unknown - serial number missing";
            }
            return serial.InnerXml;
        }

        private string GetModelNameFromDoc(XmlDocument doc)
        {
            var model = _dHelper.GetFirstElementsByTagName(LedmDefs.KLedmBaseModelName, doc);
            if (model == null)
            {
                return "Unknown - model name missing";
            }
            return model.InnerXml;
        }

        private string GetModelNumberFromDoc(XmlDocument doc)
        {
            var modelNumber = _dHelper.GetFirstElementsByTagName(LedmDefs.KLedmModelNumber, doc);
            if (modelNumber == null)
            {
                return "Unknown - model number missing";
            }
            return modelNumber.InnerXml;
        }

        /// <summary>
        /// Falls back to the firmware date when no revision exists, in which case version and date
        /// code hold the same text.
        /// </summary>
        private string GetFwVersionFromDoc(XmlDocument doc)
        {
            var fwVersion = _dHelper.GetFirstElementsByXPath(LedmDefs.KLedmXpathFwRevision, doc);
            if (fwVersion == null)
            {
                fwVersion = _dHelper.GetFirstElementsByXPath(LedmDefs.KLedmXpathFwDate, doc);
                if (fwVersion == null)
                {
                    return "Unknown - firmware version missing";
                }
            }
            return fwVersion.InnerXml;
        }

        private string GetFwDateCodeFromDoc(XmlDocument doc)
        {
            var dateCode = _dHelper.GetFirstElementsByXPath(LedmDefs.KLedmXpathFwDate, doc);
            if (dateCode == null)
            {
                return "Unknown - firmware date code missing";
            }
            return dateCode.InnerXml;
        }

        /// <summary>
        /// Returns the ResourceURI text from the first SupportedTree whose ResourceType matches
        /// tag, or an empty string when no tree lists that type.
        /// </summary>
        private static string GetResourceUri(XmlDocument doc, string tag)
        {
            string uri = string.Empty;
            var supTrees = doc.GetElementsByTagName(LedmDefs.KLedmSupportedTree);
            foreach (XmlNode supTree in supTrees)
            {
                foreach (XmlNode child in supTree.ChildNodes)
                {
                    // The type text is compared ignoring case, so ledm:hpLedmProductUsageDyn
                    // matches LEDM:HPLEDMPRODUCTUSAGEDYN. Element names must match exactly, prefix
                    // included.
                    if (child.Name.Equals(LedmDefs.KLedmResourceType) &&
                        child.InnerXml.ToUpperInvariant().Equals(tag.ToUpperInvariant()))
                    {
                        // The URI comes from the same SupportedTree as the matching type, and its
                        // first ResourceURI child is used.
                        foreach (XmlNode c in supTree.ChildNodes)
                        {
                            if (c.Name.Equals(LedmDefs.KLedmResourceUri))
                            {
                                return c.InnerXml;
                            }
                        }
                    }
                }
            }
            // This empty path is what HttpGetRequest receives when the type is not listed.
            return uri;
        }
    }
}
