/*
 * Gathers printer usage over SNMP for one asset and writes it into an XML results document.
 * GetUsage asks the appliance helper for a device built from the stored access data, queries its
 * composite OIDs, and hands off to getSNMP_Usage. That method lets the helper build the asset
 * elements, stops if the helper's HadAnError flag is set, reads the device's usage properties, and
 * then fills a usage element in a fixed order: toner, consumables, page counts, EIO. Small copy
 * helpers move values and attributes from each IAssetInfo entry into same-named XML nodes,
 * skipping absent ones. The device's SNMP manager is destroyed after every getSNMP_Usage call,
 * whatever the outcome.
 */
using System;
using System.Diagnostics;
using System.Xml;
using EapNetworkLib.EapLog;
using MPSBilling.Core;
using MPSBilling.Printers.Common;

namespace MPSBilling.Protocols
{
    /// <summary>
    /// Usage protocol for SNMP devices; each instance is bound to one UsageDeviceAccess and one
    /// appliance helper passed to the constructor.
    /// </summary>
    public class SnmpBucket : IUsageProtocol
    {
        #region "fields"
        /// <summary>
        /// Builds devices and asset elements and records errors. Its HadAnError flag is read after
        /// asset elements are built, so this state is shared across calls.
        /// </summary>
        private readonly IApplianceHelper _applianceHelper;
        /// <summary>
        /// Supplies the model name, bucket id and other access data used to create the device.
        /// </summary>
        private readonly UsageDeviceAccess _deviceAccess;
        #endregion

        /// <summary>
        /// Stores both dependencies as given; neither is checked for null here, so a null would
        /// only surface when GetUsage runs.
        /// </summary>
        public SnmpBucket(IApplianceHelper applianceHelper, UsageDeviceAccess deviceAccess)
        {
            this._applianceHelper = applianceHelper;
            this._deviceAccess = deviceAccess;
        }

        /// <summary>
        /// Appends exactly one result element to assetElement on the paths shown. When the helper
        /// returns no device, that is the element created here, added as it stands. Otherwise
        /// getSNMP_Usage builds and appends its own element, except when HadAnError stops it early.
        /// </summary>
        public void GetUsage(XmlDocument results, XmlElement assetElement)
        {
            var resultElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);
            // The model name is trimmed before lookup, so trailing spaces in the access data do
            // not change which device is created.
            var device = this._applianceHelper.CreateValidSnmpDevice(this._deviceAccess, this._deviceAccess.ModelName.Trim(), this._deviceAccess.BucketId, resultElement, results);
            if (device != null)
            {
                // Runs before getSNMP_Usage so the composite OID values are queried before any
                // usage property is read.
                device.QueryCompositeSnmpOidsValues();
                this.getSNMP_Usage(this._deviceAccess, results, assetElement, device);
            }
            else
            {
                // No device means no SNMP session to close, so getSNMP_Usage and its cleanup are
                // skipped.
                assetElement.AppendChild(resultElement);
            }
        }


        /// <summary>
        /// Writes the usage section under a new result element and attaches it to assetElement
        /// unless the asset elements could not be built. Errors are recorded in the result element, and the SNMP session
        /// is closed in every case.
        /// </summary>
        private void getSNMP_Usage(UsageDeviceAccess deviceAccess, XmlDocument results, XmlElement assetElement, IDevice device)
        {
            EapMPSBillingLog.Debug("UsageCollector - Entering getSNMP_Usage");
            var sw = Stopwatch.StartNew();
            // A fresh result element, separate from the one GetUsage gave the device helper; only
            // this one carries the usage data.
            var resultElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);
            try
            {

                // Builds the asset elements for the device; it must come first because its error
                // flag decides whether collection goes on.
                this._applianceHelper.CreateAssetElements_SetDeviceInfo_SNMP(deviceAccess, results, assetElement, resultElement, device);
                // Returning here leaves resultElement unattached, but the finally block still
                // destroys the SNMP manager and logs the elapsed time.
                if (this._applianceHelper.HadAnError) return;
                try
                {
                    // Reads the usage properties before any XML is generated; the Generate methods
                    // below then read the separate *Pile properties.
                    DoUsageCollection(device);

                    // The usage element is attached to resultElement before it is filled, so
                    // sections generated before a failure are still in the result element the
                    // catch blocks attach.
                    var usageElement = results.CreateElement(ApplianceDefs.kUSAGE_ELEMENT);
                    resultElement.AppendChild(usageElement);
                    GenerateTonerXml(device, results, usageElement);
                    GenerateConsumablesXml(device, results, usageElement);
                    GeneratePageCountsXml(device, results, usageElement);
                    GenerateEioInfoXml(device, results, usageElement);

                    // Appended only after every section was generated. If any step throws, this
                    // line is skipped and the error element is written into resultElement, which
                    // the catch blocks then attach to the asset.
                    assetElement.AppendChild(resultElement);
                }
                catch (UsageCollectionException e)
                {
                    EapMPSBillingLog.Error("UsageCollector - getSNMP_Usage Unexpected error:  " + e.Message);
                    // Collection failures that carry their own code and text are recorded with
                    // those values rather than a generic code.
                    this._applianceHelper.AddAssetErrorElement(resultElement, e.Code, e.Verbage, results);
                    assetElement.AppendChild(resultElement);
                }
                catch (Exception e)
                {
                    EapMPSBillingLog.Error("UsageCollector - getSNMP_Usage Unexpected error:  " + e.Message);
                    // Any other exception gets a code built from fixed parts plus the
                    // usage-collection and unknown-exception constants.
                    var errorCodeStr = ErrorDefs.BuildErrorStr("4", "2", ApplianceDefs.kMINOR_ERROR_USAGECOLL, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
                    // The text holds the full exception string followed by its stack trace, so the
                    // message and call path end up in the output XML.
                    this._applianceHelper.AddAssetErrorElement(resultElement, errorCodeStr, "Exception: " + e + " STACK-TRACE: " + e.StackTrace, results);
                    assetElement.AppendChild(resultElement);
                }
            }
            finally
            {
                // The null guard lets this cleanup run even if a caller passes no device.
                if (device != null) device.DestroySnmpMgr();
                sw.Stop();
                EapMPSBillingLog.DebugFormat("UsageCollector - Exiting getSNMP_Usage, elapsed time -> {0}", sw.Elapsed);
            }
        }

        /// <summary>
        /// Writes one toner element per entry in TonerInfoPile. The color attribute and each listed
        /// child are copied only when the entry has them.
        /// </summary>
        private static void GenerateTonerXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            var toners = usageDev.TonerInfoPile;
            // Resets the pile's cursor before walking it, so the loop starts at the first entry.
            toners.resetIterator();
            while (toners.hasMoreElements())
            {
                var toner = toners.nextElement();
                var tonerInfo = results.CreateElement(ApplianceDefs.kTONERINFOS_ELEMENT);
                usageElement.AppendChild(tonerInfo);
                TransferAttribute(toner, tonerInfo, ApplianceDefs.kTONERCOLOR_ATTRIBUTE);

                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERLEVELSECONDARY_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERLEVELTERTIARY_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERCOVERAGE_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATESECONDARY_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATETERTIARY_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kCARTRIDGE_AUTHENTICATION_ELEMENT);

                // This validation supply data element is always appended, even when none of the
                // seven fields below exist; in that case it stays empty.
                var consumableStatus = results.CreateElement(ApplianceDefs.kCARTRIDGE_VALIDATION_SUPPLY_DATA_ELEMENT);
                tonerInfo.AppendChild(consumableStatus);

                CreateElementAndTransferValue(toner, results, consumableStatus, ApplianceDefs.kCONSUMABLE_STATUS_CARTRIDGE_MODEL_ELEMENT);
                CreateElementAndTransferValue(toner, results, consumableStatus, ApplianceDefs.kCONSUMABLE_STATUS_TOTAL_CAPACITY_ELEMENT);
                CreateElementAndTransferValue(toner, results, consumableStatus, ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DATE_ELEMENT);
                CreateElementAndTransferValue(toner, results, consumableStatus, ApplianceDefs.kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner, results, consumableStatus, ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE_ELEMENT);
                CreateElementAndTransferValue(toner, results, consumableStatus, ApplianceDefs.kCONSUMABLE_CURRENT_STATE_ELEMENT);
                CreateElementAndTransferValue(toner, results, consumableStatus, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT);
            }
        }



        /// <summary>
        /// Writes one EIO element per entry in EioInfoPile with slot, type, model name and
        /// manufacturer info, each only when present.
        /// </summary>
        private static void GenerateEioInfoXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            var eios = usageDev.EioInfoPile;
            eios.resetIterator();
            while (eios.hasMoreElements())
            {
                var eio = eios.nextElement();
                var eioInfo = results.CreateElement(ApplianceDefs.kEIOINFO_ELEMENT);
                usageElement.AppendChild(eioInfo);

                CreateElementAndTransferValue(eio, results, eioInfo, ApplianceDefs.kEIO_SLOT_ELEMENT);
                CreateElementAndTransferValue(eio, results, eioInfo, ApplianceDefs.kEIO_TYPE_ELEMENT);
                CreateElementAndTransferValue(eio, results, eioInfo, ApplianceDefs.kEIO_MODEL_NAME_ELEMENT);
                CreateElementAndTransferValue(eio, results, eioInfo, ApplianceDefs.kEIO_MANUF_INFO_ELEMENT);
            }
        }

        /// <summary>
        /// Writes one consumable element per entry in ConsumablesPile, with the maintenance kit
        /// type attribute and three optional children.
        /// </summary>
        private static void GenerateConsumablesXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            // An ArgumentNullException here would be caught by the general Exception handler in
            // getSNMP_Usage and reported with the unknown-exception code.
            if (usageElement == null) throw new ArgumentNullException("usageElement");

            var consumables = usageDev.ConsumablesPile;
            consumables.resetIterator();
            while (consumables.hasMoreElements())
            {
                var consumable = consumables.nextElement();
                var consumableInfo = results.CreateElement(ApplianceDefs.kCONSUMABLE_ELEMENT);
                usageElement.AppendChild(consumableInfo);
                TransferAttribute(consumable, consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_TYPE_ATTRIBUTE);

                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT);
                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT);
            }
        }

        /// <summary>
        /// Writes one page count element per entry in PageCountsPile, tagged with output, marking
        /// and media type attributes when the entry has them.
        /// </summary>
        private static void GeneratePageCountsXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            var counts = usageDev.PageCountsPile;
            counts.resetIterator();
            while (counts.hasMoreElements())
            {
                var count = counts.nextElement();
                var pageInfo = results.CreateElement(ApplianceDefs.kPAGECOUNTS_ELEMENT);
                usageElement.AppendChild(pageInfo);
                TransferAttribute(count, pageInfo, ApplianceDefs.kHARDCOPYOUTPUTTYPE_ATTRIBUTE);
                TransferAttribute(count, pageInfo, ApplianceDefs.kMARKINGTYPE_ATTRIBUTE);
                TransferAttribute(count, pageInfo, ApplianceDefs.kMEDIATYPE_ATTRIBUTE);

                // Total page count gets separate handling because it carries a count-source
                // attribute besides its value, which the generic helper would drop.
                var pageCount = count.getElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
                if (pageCount != null)
                {
                    var pageTotalCount = results.CreateElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
                    pageInfo.AppendChild(pageTotalCount);
                    TransferAttribute(pageCount, pageTotalCount, ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE);
                    TransferValue(pageCount, pageTotalCount);
                }
                // The remaining counters go through the generic helper, so each appears only if
                // the entry has it; for example, an entry with duplex but no simplex counts yields
                // only the duplex children.
                CreateElementAndTransferValue(count, results, pageInfo, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(count, results, pageInfo, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(count, results, pageInfo, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(count, results, pageInfo, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(count, results, pageInfo, ApplianceDefs.kSIMPLEXUNIT_ELEMENT);
                CreateElementAndTransferValue(count, results, pageInfo, ApplianceDefs.kDUPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(count, results, pageInfo, ApplianceDefs.kDUPLEXUNIT_ELEMENT);
                CreateElementAndTransferValue(count, results, pageInfo, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT);
            }
        }

        /// <summary>
        /// Looks up elementName on the entry and, if present, appends a child with the same name
        /// under the given parent and copies its value; if absent, nothing is added. The parameter
        /// named consumableInfo is used for every kind of parent.
        /// </summary>
        private static void CreateElementAndTransferValue(IAssetInfo assetInfo, XmlDocument results, XmlNode consumableInfo, string elementName)
        {
            var data = assetInfo.getElement(elementName);
            if (data != null)
            {
                var pcElementTotal = results.CreateElement(elementName);
                consumableInfo.AppendChild(pcElementTotal);
                TransferValue(data, pcElementTotal);
            }
        }

        /// <summary>
        /// Copies the attribute only when the entry returns a non-null value, so a missing
        /// attribute stays absent instead of becoming an empty string.
        /// </summary>
        private static void TransferAttribute(IAssetInfo trackedInfo, XmlElement xmlElement, string attribute)
        {
            var attr = trackedInfo.getAttribute(attribute);
            if (attr != null)
            {
                xmlElement.SetAttribute(attribute, attr);
            }
        }

        /// <summary>
        /// A null value leaves the node's text unset, so an element created for a present but
        /// valueless field appears empty in the output.
        /// </summary>
        private static void TransferValue(IAssetInfo trackedInfo, XmlNode xmlElement)
        {
            var val = trackedInfo.Value;
            if (val != null)
            {
                xmlElement.InnerText = val;
            }
        }

        /// <summary>
        /// Each usage property is read in turn, with a debug log after each. The results go to
        /// locals that are never used, so any effect comes only from the property getters. The logs
        /// show which read was last reached if one hangs or throws.
        /// </summary>
        private static void DoUsageCollection(IDevice usageDev)
        {
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - start - Getting TonerInfos next");
            var tonerInfos = usageDev.TonerInfos;
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - after  TonerInfos");
            var consumables = usageDev.Consumables;
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - after  Consumables");
            var pageCounts = usageDev.PageCounts;
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - after  PageCounts");
            var eioInfo = usageDev.EioInfo;
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - done collectiong data");
        }
    }
}
