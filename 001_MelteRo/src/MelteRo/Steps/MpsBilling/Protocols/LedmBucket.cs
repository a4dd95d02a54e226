/*
 * Collects a printer's usage data over LEDM by fetching the device's discovery tree, finding
 * resource URIs in it, and downloading each listed resource. GetUsage writes identity fields into
 * the asset element and builds a result element with CDATA copies of product configuration,
 * product status, consumable configuration, product usage and optional maintenance settings. The
 * scheme that succeeded for the discovery tree (https, or http after a connection failure) is
 * reused for every later request. A missing required resource throws an exception that logs itself
 * on creation. A failure to read the optional model and firmware details only logs a warning.
 */
namespace MelteRo.Steps.MpsBilling.Protocols {
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Xml;
   using System.Xml.Linq;
   using MelteRo.Steps.MpsBilling.Core;
   using MelteRo.Steps.MpsBilling.Printers.Common;
   using EapNetworkLib;
   using EapXmlRepository;
   using static EapNetworkLib.EapLog;

   /// <summary>
   /// One instance serves one device, whose address, identity and access settings are fixed at
   /// construction. The three queried fields are overwritten by each GetUsage call.
   /// </summary>
   public class LedmBucket : IUsageProtocol {
      private readonly DeviceAddress deviceAddress;
      private readonly string deviceGuid;
      private readonly int getDelay;
      private readonly string modelName;
      private readonly string serialNumber;
      private readonly IXmlRestManager restManager;
      private readonly bool useHttpKeepAlives;
      /// <summary>
      /// Set only by AddOptionalDeviceInfo and stay empty strings until GetUsage reaches that step.
      /// </summary>
      private string queriedModelNumber = "";
      private string queriedFwVersion = "";
      private string queriedFwDateCode = "";

      public LedmBucket(UsageDeviceAccess deviceAccess, Identity deviceIdentity, IXmlRestManager xmlRestManager = null) {
         deviceAddress = deviceAccess.Address;
         deviceGuid = deviceAccess.DeviceGuid;
         getDelay = deviceAccess.GetDelay;
         modelName = deviceIdentity.DeviceModel;
         // A caller may supply its own REST manager; otherwise a new XmlRestManager is built with
         // a null argument.
         restManager = xmlRestManager ?? new XmlRestManager(null);
         serialNumber = deviceIdentity.SerialNumber;
         useHttpKeepAlives = deviceAccess.UseHttpKeepAlives;
      }

      /// <summary>
      /// The discovery tree must be fetched first, because every later resource path and the scheme
      /// come from it. Any required fetch that fails throws out of this method, so returnElement is
      /// never appended and assetXmlElement is not attached to the results root.
      /// </summary>
      public void GetUsage(XmlDocument results, XmlElement assetXmlElement) {
         XmlElement destinationNode = results.DocumentElement;
         // Created detached and filled with the LEDM data below; it is appended to the asset
         // element only after all fetches succeed.
         XmlElement returnElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);

         // Add serial number and device GUID for this printer - this is the key to proper
         // bucketization.
         XmlElement serialNumberElement = DocumentHelper.AddElementNode(assetXmlElement,
            ApplianceDefs.kSERIAL_NUMBER_ELEMENT, results);
         serialNumberElement.InnerText = serialNumber;
         assetXmlElement.AppendChild(serialNumberElement);

         XmlElement assetIdNode = DocumentHelper.AddElementNode(assetXmlElement, ApplianceDefs.kASSET_ID_ELEMENT, results);
         // A null or empty GUID becomes kBOGUS_DATA, so the asset id element never has empty text.
         assetIdNode.InnerText = string.IsNullOrEmpty(deviceGuid) ? ApplianceDefs.kBOGUS_DATA : deviceGuid;
         assetXmlElement.AppendChild(assetIdNode);

         // Add fields we have now
         DocumentHelper.AddTextNode(assetXmlElement, ApplianceDefs.kREPORTED_SERIAL_NUMBER, serialNumber, results);
         DocumentHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, modelName, results);
         // The element's text stays empty; the protocol is identified by the type attribute set to
         // kLEDM.
         var datagatherXmlElement = DocumentHelper.AddTextNode(assetXmlElement, ApplianceDefs.kCOLLECT_PROTOCOL_ELEMENT, "", results);
         datagatherXmlElement.SetAttribute(ApplianceDefs.kCOLLECT_PROTOCOL_TYPE_ATTR, ApplianceDefs.kLEDM);

         string schemeUsed;
         // schemeUsed comes back as "https" or "http" and is passed to each later fetch, so those
         // requests do not repeat the https-then-http fallback.
         XmlDocument discoveryTree = GetDiscoveryTree(out schemeUsed);

         // First get to one of the resources we actually need - the ProductUsage resource.
         XmlElement ledmResultsNode = DocumentHelper.AddElementNode(returnElement, ApplianceDefs.kLEDM_USAGE_ELEMENT, results);

         string productConfigData = GetProductConfig(discoveryTree, schemeUsed);
         DocumentHelper.AddCdataNode(ledmResultsNode, ApplianceDefs.kLEDM_PRODUCT_CONFIG_DATA_ELEMENT, productConfigData, results);

         string productStatusData = GetProductStatus(discoveryTree, schemeUsed);
         DocumentHelper.AddCdataNode(ledmResultsNode, ApplianceDefs.kLEDM_PRODUCT_STATUS_DATA_ELEMENT, productStatusData, results);

         // Another resource to fetch.
         string consumableConfigData = GetConsumableConfig(discoveryTree, schemeUsed);
         DocumentHelper.AddCdataNode(ledmResultsNode, ApplianceDefs.kLEDM_CONSUMABLE_CONFIG_DATA_ELEMENT, consumableConfigData, results);

         string productUsageData = GetProductUsage(discoveryTree, schemeUsed);
         DocumentHelper.AddCdataNode(ledmResultsNode, ApplianceDefs.kLEDM_PRODUCT_USAGE_DATA_ELEMENT,
            productUsageData, results);

         // Check to see if we have or have to fetch maintenance manifest data.
         string maintenanceData = GetOptionalMaintenaceManifest(discoveryTree, schemeUsed);
         // Empty when the discovery tree does not list the maintenance manifest at the expected
         // path, in which case no maintenance element is written.
         if (!string.IsNullOrEmpty(maintenanceData)) {
            DocumentHelper.AddCdataNode(ledmResultsNode, ApplianceDefs.kLEDM_MAINTENANCE_SETTINGS_DATA_ELEMENT, maintenanceData, results);
         }

         // Parses the product configuration after sections were stripped from it; any failure here
         // is only logged and GetUsage continues.
         AddOptionalDeviceInfo(productConfigData, assetXmlElement, results);

         assetXmlElement.AppendChild(returnElement);
         // With no root element in results, the finished asset element is left unattached to it
         // and only the caller's reference holds it.
         if (destinationNode == null) {
            return;
         }

         destinationNode.AppendChild(assetXmlElement);
      }

      /// <summary>
      /// The three values are assigned in order, so an exception partway leaves earlier fields
      /// updated and later ones unchanged. The Get*FromDoc helpers catch their own errors and
      /// return fallback text, so the catch here mainly covers parsing and node creation.
      /// </summary>
      private void AddOptionalDeviceInfo(string productConfigData, XmlElement assetElement, XmlDocument results) {
         try {
            XmlDocument productConfigDoc = DocumentHelper.LoadNonValidated(productConfigData);
            queriedModelNumber = GetModelNumberFromDoc(productConfigDoc);
            queriedFwVersion = GetFwVersionFromDoc(productConfigDoc);
            queriedFwDateCode = GetFwDateCodeFromDoc(productConfigDoc);
            DocumentHelper.AddTextNode(assetElement, ApplianceDefs.kMODEL_NUMBER_ELEMENT, queriedModelNumber, results);
            DocumentHelper.AddTextNode(assetElement, ApplianceDefs.kFIRMWARE_VERSION_ELEMENT, queriedFwVersion, results);
            DocumentHelper.AddTextNode(assetElement, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT, queriedFwDateCode, results);
         } catch (Exception e) {
            var message = "src=LedmBucket, method=GetDeviceInfo, " +
                        $"address ={deviceAddress?.HostAddress}, " +
                        $"message=Did not retrieve optional model number, firmware version, or firmware date code from the device discovery data. Exception=" +
                        $"{e.Message}";
            EapMpsBillingLog.Warn(message);
         }
      }

      /// <param name="schemeUsed">Outgoing - scheme used to get data.</param>
      private XmlDocument GetDiscoveryTree(out string schemeUsed) {
         // See if we can get there directly without HTTPS failing twice. If we start
         // to have a lot more of the fleet being HTTP-only, change this to try HTTP
         // first...
         var rawResult = HttpGetRequest(@"/DevMgmt/DiscoveryTree.xml", out schemeUsed);
         // Null means neither the https nor the http attempt produced data, and nothing can be
         // located without the tree.
         if (rawResult == null) {
            throw new TracedEapInternalServiceErrorException(EapMpsBillingLog,
               TraceInternalErrorMessage("Device failed to return data from HTTP request.") ?? "");
         }

         XmlDocument doc = GetDocFromString(rawResult);
         // Null here covers both an empty response and XML that failed to load.
         if (doc == null) {
            throw new TracedEapInternalServiceErrorException(EapMpsBillingLog,
               TraceInternalErrorMessage("Device returned unexpected data\n{discoveryData}") ?? "");
         }

         return doc;
      }

      /// <summary>
      /// HTTPS call to file system relative (not absolute) URL path.
      /// </summary>
      /// <param name="urlPath">Relative filesystem path starting with and including "/"</param>
      /// <param name="schemeUsed">Outgoing. Scheme used to access the data.</param>
      /// <returns>string of XML retrieved or null on error</returns>
      private string HttpGetRequest(string urlPath, out string schemeUsed) {
         EapMpsBillingLog.Debug($"src=LedmBucket, method=HttpGetRequest, address={deviceAddress?.HostAddress}, " +
                  $"resource={urlPath}");

         // https is tried first. Only EapConnectionException and EapConnectionRefusedException
         // lead to one retry over http, and other exceptions propagate. schemeUsed becomes "http"
         // only after the http call returns; if that call throws, the exception escapes.
         schemeUsed = "https";
         string results;
         try {
            results = HttpGetRequest(urlPath, schemeUsed);
         } catch (EapConnectionException) {
            results = HttpGetRequest(urlPath, "http");
            schemeUsed = "http";
         } catch (EapConnectionRefusedException) {
            results = HttpGetRequest(urlPath, "http");
            schemeUsed = "http";
         }

         return results;
      }

      private string HttpGetRequest(string urlPath, string scheme) {
         // A null scheme defaults to https.
         scheme = scheme ?? "https";
         var xmlRestSetting = GetSettingWithScheme(urlPath, scheme);
         return restManager.GetSettingValue(deviceAddress, xmlRestSetting);
      }

      /// <summary>
      /// Only the exact string "https" selects port 443 and the https scheme; any other value,
      /// including "HTTPS", maps to port 80 and http. The request carries null admin credentials.
      /// </summary>
      private XmlRestSetting GetSettingWithScheme(string urlPath, string scheme) {
         return new XmlRestSetting(urlPath, @"/") {
            Port = scheme == @"https" ? 443 : 80,
            Scheme = scheme == @"https" ? Uri.UriSchemeHttps : Uri.UriSchemeHttp,
            GetOperation = XmlRestOperationType.HttpGet,
            DeviceCredentials = new NetLibDeviceCredentials() {
               AdminUserName = null,
               AdminPassword = null
            },
            Verify = false,
            ContentTypeHeader = EapHttpContentType.Create(
               EapHttpContentType.SupportedMediaType.ApplicationXml,
               EapHttpContentType.SupportedCharset.Utf8),
            KeepAlive = useHttpKeepAlives,
            GetDelay = getDelay > 0 ? getDelay : 0
         };
      }

      // Creates XML based in input data.
      // Logs and returns null on encountering XML exceptions.
      private XmlDocument GetDocFromString(string data) {
         XmlDocument doc = null;
         // An empty string is treated the same as null: logged as an error and returned as null
         // instead of a document.
         if (string.IsNullOrEmpty(data)) {
            EapMpsBillingLog.Error($"src=LedmBucket, method=GetDocFromString, address={deviceAddress?.HostAddress}, " +
                     $"message=The Data string parameter must not be null.");
            return null;
         }

         // Only XmlException is caught and turned into a null result; any other exception from
         // loading propagates.
         try {
            doc = DocumentHelper.LoadNonValidated(data);
         } catch (XmlException e) {
            EapMpsBillingLog.Error($"src=LedmBucket, method=GetDocFromString, address={deviceAddress?.HostAddress}, " +
                     $"message=XML Document load failure, exception={e.Message}");
         }

         return doc;
      }

      private string GetProductUsage(XmlDocument discoveryDoc, string schemeToUse) {
         // GetResourceUri returns an empty string when the type is not listed, and that empty path
         // is still requested. Only a null response is treated as failure.
         var productUsageLocation = GetResourceUri(discoveryDoc, "ledm:hpLedmProductUsageDyn");
         var productUsageData = HttpGetRequest(productUsageLocation, schemeToUse);
         if (productUsageData == null) {
            throw new TracedEapInternalServiceErrorException(EapMpsBillingLog,
               TraceInternalErrorMessage("Device failed to return required product usage data.") ?? "");
         }

         return productUsageData;
      }

      private string GetConsumableConfig(XmlDocument discoveryDoc, string schemeToUse) {
         var consumableConfigDataLocation = GetResourceUri(discoveryDoc, "ledm:hpLedmConsumableConfigDyn");
         var consumableConfigData = HttpGetRequest(consumableConfigDataLocation, schemeToUse);
         if (consumableConfigData == null) {
            throw new TracedEapInternalServiceErrorException(EapMpsBillingLog,
               TraceInternalErrorMessage("Device failed to return required consumables data.") ?? "");
         }

         return consumableConfigData;
      }

      private string GetProductConfig(XmlDocument discoveryDoc, string schemeToUse) {
         var productConfigDataLocation = GetResourceUri(discoveryDoc, "ledm:hpLedmProductConfigDyn");
         var productConfigData = HttpGetRequest(productConfigDataLocation, schemeToUse);
         // Three sections are removed before storing: EmailAlerts, DeviceInformation and EWS. Each
         // is detected through a namespace-qualified path, but removal matches by local name
         // anywhere in the document. For example, finding one EmailAlerts under the root removes
         // every element named EmailAlerts regardless of namespace or depth.
         if (productConfigData != null) {
            // The data is held twice: the XmlDocument is used for namespace-aware XPath checks,
            // and the XDocument copy is edited and serialized.
            var doc = EapXDocument.CreateXmlDocument(productConfigData);
            XDocument xDoc;
            using (var c = new XmlNodeReader(doc)) {
               xDoc = XDocument.Load(c);
            }

            // The prefixes bind to the two productconfigdyn namespace versions; the XPaths expect
            // the 2009 namespace on ProductConfigDyn and ProductSettings and the 2007 namespace on
            // the removed children.
            var ns = new XmlNamespaceManager(doc?.NameTable);
            ns.AddNamespace("ns1", @"http://www.w3.org/1999/XSL/Transform");
            ns.AddNamespace("prdcfgdyn", @"http://www.hp.com/schemas/imaging/con/ledm/productconfigdyn/2007/11/05");
            ns.AddNamespace("prdcfgdyn2", @"http://www.hp.com/schemas/imaging/con/ledm/productconfigdyn/2009/03/16");

            XmlNode emailAlerts = doc?.SelectSingleNode(@"/prdcfgdyn2:ProductConfigDyn/prdcfgdyn:EmailAlerts", ns);
            XmlNode deviceInfo =
               doc?.SelectSingleNode(@"/prdcfgdyn2:ProductConfigDyn/prdcfgdyn2:ProductSettings/prdcfgdyn:DeviceInformation", ns);
            XmlNode ews = doc?.SelectSingleNode(@"/prdcfgdyn2:ProductConfigDyn/prdcfgdyn2:ProductSettings/prdcfgdyn:EWS", ns);
            if (emailAlerts != null) {
               xDoc.Descendants().Where(c => c.Name.LocalName.Equals(@"EmailAlerts")).Remove();
            }

            if (deviceInfo != null) {
               xDoc.Descendants().Where(c => c.Name.LocalName.Equals(@"DeviceInformation")).Remove();
            }

            if (ews != null) {
               xDoc.Descendants().Where(c => c.Name.LocalName.Equals(@"EWS")).Remove();
            }

            // XDocument.ToString() returns the edited tree without an XML declaration, and this
            // string replaces what the device sent.
            productConfigData = xDoc.ToString();
            return productConfigData;
         }

         throw new TracedEapInternalServiceErrorException(EapMpsBillingLog,
            TraceInternalErrorMessage("Device failed to return required product configuration data.") ?? "");
      }

      /// <summary>
      /// Returns an empty string unless the discovery tree lists the manifest exactly at
      /// "/Maintenance/MaintenanceManifest.xml" (case-sensitive). When it does,
      /// "/Maintenance/Settings" is fetched instead of the manifest itself, and a null result
      /// throws.
      /// </summary>
      private string GetOptionalMaintenaceManifest(XmlDocument discoveryDoc, string schemeToUse) {
         string strMaintenanceManifestData = "";
         string maintenanceManifestLocation = GetResourceUri(discoveryDoc, "ledm:hpMaintenanceManifest");
         if (!maintenanceManifestLocation.Equals("/Maintenance/MaintenanceManifest.xml")) {
            return strMaintenanceManifestData;
         }

         strMaintenanceManifestData = HttpGetRequest("/Maintenance/Settings", schemeToUse);
         if (strMaintenanceManifestData == null) {
            throw new TracedEapInternalServiceErrorException(EapMpsBillingLog,
               TraceInternalErrorMessage("Device failed to return maintenance data even though the device claimed it had some.") ?? "");
         }

         return strMaintenanceManifestData;
      }

      private string GetProductStatus(XmlDocument discoveryDoc, string schemeToUse) {
         var productStatusLocation = GetResourceUri(discoveryDoc, "ledm:hpLedmProductStatusDyn");
         var productStatusData = HttpGetRequest(productStatusLocation, schemeToUse);
         if (productStatusData == null) {
            throw new TracedEapInternalServiceErrorException(EapMpsBillingLog,
               TraceInternalErrorMessage("Device failed to return required product status data.") ?? "");
         }

         return productStatusData;
      }

      /// <summary>
      /// Matches elements by the prefixed name dd:ProductNumber, so the same element under another
      /// prefix is not found. A missing element and any exception both yield the same fallback
      /// text.
      /// </summary>
      private static string GetModelNumberFromDoc(XmlDocument doc) {
         try {
            const string ddSchemaDirectoryTagName = @"dd:ProductNumber";
            return DocumentHelper.GetFirstElementsByTagName(ddSchemaDirectoryTagName, doc)?.InnerXml ??
                   "Unknown - model number missing";
         } catch (Exception) {
            // ignored
         }
         return "Unknown - model number missing";
      }

      /// <summary>
      /// When no Revision element exists, the date code is returned instead, so the firmware
      /// version field may hold a date. With neither present, both fields get "Unknown - firmware
      /// version missing".
      /// </summary>
      private static string GetFwVersionFromDoc(XmlDocument doc) {
         try {
            const string ddFwRevTag = @"//*[local-name()='ProductInformation']//*[local-name()='Version']//*[local-name()='Revision']";
            return DocumentHelper.GetFirstElementsByXPath(ddFwRevTag, doc)?.InnerXml ?? GetFwDateCodeFromDoc(doc);
         } catch (Exception) {
            // ignored
         }
         return @"Unknown - firmware version missing";
      }

      private static string GetFwDateCodeFromDoc(XmlDocument doc) {
         try {
            // local-name() makes the match independent of namespace prefixes, unlike the tag-name
            // lookup used for the model number.
            const string ddFwDateTag = @"//*[local-name()='ProductInformation']//*[local-name()='Version']//*[local-name()='Date']";
            return DocumentHelper.GetFirstElementsByXPath(ddFwDateTag, doc)?.InnerXml ?? @"Unknown - firmware version missing";
         } catch (Exception) {
            // ignored
         }
         return @"Unknown - firmware version missing";
      }

      /// <summary>
      /// Finds the URI for a resource type listed in the discovery tree. The type comparison
      /// ignores case, so "ledm:hpLedmProductUsageDyn" matches "LEDM:HPLEDMPRODUCTUSAGEDYN". The
      /// first dd:ResourceURI or ledm:ManifestURI child of the matching entry wins, in document
      /// order. An empty string means the type was not found.
      /// </summary>
      private static string GetResourceUri(XmlDocument doc, string tag) {
         string location = string.Empty;

         // Despite their names, supportedTreeNodeList holds ledm:SupportedIfc elements and
         // supportedIfcNodeList holds ledm:SupportedTree elements. Lookup is by qualified name, so
         // the "ledm" and "dd" prefixes must match exactly.
         XmlNodeList supportedTreeNodeList = doc.GetElementsByTagName(@"ledm:SupportedIfc");
         var supportedIfcNodeList = doc.GetElementsByTagName(@"ledm:SupportedTree");
         // SupportedIfc entries come first, so a type listed in both kinds of entry resolves to
         // the SupportedIfc URI.
         var ifcTreeList = supportedTreeNodeList.Cast<XmlNode>().Concat(supportedIfcNodeList.Cast<XmlNode>()).ToList();

         foreach (XmlNode treeNode in ifcTreeList) {
            foreach (XmlNode node in treeNode.ChildNodes) {
               if (node.Name.Equals(@"dd:ResourceType") && node.InnerXml.ToUpperInvariant().Equals(tag.ToUpperInvariant())) {
                  foreach (XmlNode childNode in treeNode.ChildNodes) {
                     if (childNode.Name.Equals(@"dd:ResourceURI")) {
                        return childNode.InnerXml;
                     } else if (childNode.Name.Equals(@"ledm:ManifestURI")) {
                        return childNode.InnerXml;
                     }
                  }
               }
            }
         }

         return location;
      }


      /// <summary>
      /// Produces the common message text for the self-logging exception, tagging it with the
      /// device address, model, serial number and protocol.
      /// </summary>
      private string TraceInternalErrorMessage(string message) {
         return
            $"address={deviceAddress.HostAddress} model={modelName} serial={serialNumber} " +
            $"item=DeviceUsageCounters protocol=ledm message={message}";
      }

      private class TracedEapInternalServiceErrorException : EapInternalServerErrorException {

         /// <summary>
         /// Logs the message at error level when the exception is constructed, so each throw is
         /// recorded once before the exception propagates.
         /// </summary>
         public TracedEapInternalServiceErrorException(IEapLogger logger, string message) : base(message) {
            logger.Error(message);
         }
      }
   }
}
