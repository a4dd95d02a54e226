/*
 * Collects printer usage data over SNMP and writes it into an XML result document. GetUsage asks
 * the appliance helper for a device and fails with a not-supported exception when none is
 * returned. Otherwise getSNMP_Usage fills in the device info and calls DoUsageCollection. It then
 * copies the device's toner, consumable, page-count and EIO piles into one USAGE element under a
 * RESULT element. The device's SNMP manager is released on every exit path, and the RESULT element
 * is attached to the asset only after every section has been built.
 */
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers;
using MelteRo.Steps.MpsBilling.Printers.Common;
using static EapNetworkLib.EapLog;
using System;
using System.Diagnostics;
using System.Xml;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Protocols
{
    /// <summary>
    /// Usage protocol for one device, fixed at construction by its access details and identity;
    /// each GetUsage call opens and then releases an SNMP session for that device.
    /// </summary>
    public class SnmpBucket : IUsageProtocol
    {
        private readonly IApplianceHelper applianceHelper;
        private readonly UsageDeviceAccess deviceAccess;
        private readonly Identity deviceIdentity;

        /// <summary>
        /// Stores its arguments without checking them; GetUsage depends on all three when it builds
        /// the device.
        /// </summary>
        public SnmpBucket(IApplianceHelper applianceHelper, UsageDeviceAccess deviceAccess, Identity deviceIdentity)
        {
            this.applianceHelper = applianceHelper;
            this.deviceAccess = deviceAccess;
            this.deviceIdentity = deviceIdentity;
        }

        /// <summary>
        /// Adds this device's usage data to assetElement inside results. It throws
        /// EapItemNotSupportedException when the helper cannot produce an SNMP device; exceptions
        /// from the collection itself are logged and rethrown unchanged.
        /// </summary>
        public void GetUsage(XmlDocument results, XmlElement assetElement)
        {
            XmlElement resultElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);
            // A null device is the helper's way of saying this model cannot be collected over
            // SNMP, so it is turned into the exception below rather than passed on.
            IDevice device = applianceHelper.CreateValidSnmpDevice(deviceAccess, deviceIdentity, resultElement, results);
            if (device == null)
            {
                EapMpsBillingLog.Error("src=SnmpBucket, method=GetUsage, address=" + deviceAccess?.Address?.HostAddress + 
                    ", message=Device bucket not supported for " + deviceAccess.ModelName.Trim());
                throw new EapItemNotSupportedException("Usage collection not supported for device");
            }

            // Passes the deviceAccess field as the access argument, so inside getSNMP_Usage the
            // parameter and the field refer to the same object.
            getSNMP_Usage(deviceAccess, results, assetElement, device);
        }

        /// <summary>
        /// The steps run in a fixed order: device info is written first, then the usage properties
        /// are read, then the piles are turned into XML, and the RESULT element is appended last.
        /// Because of this order, a failure partway leaves assetElement without this method's
        /// RESULT element, although the helper call may already have added its own content.
        /// </summary>
        private void getSNMP_Usage(UsageDeviceAccess access, XmlDocument results, XmlElement assetElement, IDevice device)
        {
            EapMpsBillingLog.Debug("src=SnmpBucket, method=getSNMP_Usage, address=" + deviceAccess?.Address?.HostAddress + ", message=Entering getSNMP_Usage");
            // The timer is stopped and logged in the finally block, so the elapsed time is
            // recorded on failures as well.
            Stopwatch sw = Stopwatch.StartNew();
            XmlElement resultElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);
            try
            {
                // Any exception from this call skips the logging catch below but still reaches the
                // finally block.
                applianceHelper.CreateAssetElements_SetDeviceInfo_SNMP(access, deviceIdentity, results, assetElement, resultElement, device);

                try
                {
                    // This runs before the Generate methods because they read the pile properties
                    // that come after these reads.
                    DoUsageCollection(device);

                    // Create info tags for consumable and non-consumable part information
                    XmlElement usageElement = results.CreateElement(ApplianceDefs.kUSAGE_ELEMENT);

                    // Append the newly created child elements to the USAGE xml element
                    resultElement.AppendChild(usageElement);

                    // Toner Elements
                    GenerateTonerXml(device, results, usageElement);

                    // Consumables Elements
                    GenerateConsumablesXml(device, results, usageElement);

                    // Page Count Elements
                    GeneratePageCountsXml(device, results, usageElement);

                    // EIO Info Elements
                    GenerateEioInfoXml(device, results, usageElement);

                    // Append the RESULT element with all our collected data to the return xml
                    assetElement.AppendChild(resultElement);
                }
                catch (Exception e)
                {
                    // Only the message is logged; the bare throw rethrows the original exception
                    // with its stack trace, so callers see the real failure type.
                    EapMpsBillingLog.Error("src=SnmpBucket, method=getSNMP_Usage, address=" + deviceAccess?.Address?.HostAddress + ", exception=" + e.Message);
                    throw;
                }
            }
            finally
            {
                // Releasing the SNMP manager here means it is freed after success, after a helper
                // failure and after a collection failure.
                if (device != null)
                {
                    device.DestroySnmpMgr();
                }

                sw.Stop();
                EapMpsBillingLog.Debug($"src=SnmpBucket, method=getSNMP_Usage, address={deviceAccess?.Address?.HostAddress}, message=Elapsed time {sw.Elapsed}");
            }
        }

        /// <summary>
        /// Builds one TONERINFOS element per toner in the pile, in pile order; an empty pile adds
        /// nothing. Child elements are written only for keys the toner actually has. For a toner
        /// that has only a color attribute and a level, the result is a TONERINFOS element with the
        /// color attribute, one level child and an empty validation-data child.
        /// </summary>
        private static void GenerateTonerXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            Pile toners = usageDev.TonerInfoPile;
            // Rewinds the pile's shared iterator, so the walk starts at the first entry even if
            // the pile was iterated before.
            toners.resetIterator();
            while (toners.hasMoreElements())
            {
                TrackedInfo toner_info = toners.nextElement();
                XmlElement toner_infos = results.CreateElement(ApplianceDefs.kTONERINFOS_ELEMENT);
                usageElement.AppendChild(toner_infos);

                TransferAttribute(toner_info, toner_infos, ApplianceDefs.kTONERCOLOR_ATTRIBUTE);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kTONERLEVEL_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kTONERLEVELSECONDARY_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kTONERLEVELTERTIARY_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kTONERCOVERAGE_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kPRINT_HEAD_MODEL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kTONERCONTROLPANELSTATESECONDARY_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kTONERCONTROLPANELSTATETERTIARY_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, toner_infos, ApplianceDefs.kCARTRIDGE_AUTHENTICATION_ELEMENT);

                // This nested element is appended for every toner even when none of its children
                // are present, so consumers may see it empty.
                XmlElement validation_data = results.CreateElement(ApplianceDefs.kCARTRIDGE_VALIDATION_SUPPLY_DATA_ELEMENT);
                toner_infos.AppendChild(validation_data);

                CreateElementAndTransferValue(toner_info, results, validation_data, ApplianceDefs.kCONSUMABLE_STATUS_CARTRIDGE_MODEL_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, validation_data, ApplianceDefs.kCONSUMABLE_STATUS_TOTAL_CAPACITY_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, validation_data, ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DATE_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, validation_data, ApplianceDefs.kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, validation_data, ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE_ELEMENT);
                CreateElementAndTransferValue(toner_info, results, validation_data, ApplianceDefs.kCONSUMABLE_CURRENT_STATE_ELEMENT);

                // Grouped under the validation data element with the consumable-status fields
                // rather than directly under the toner element.
                CreateElementAndTransferValue(toner_info, results, validation_data, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT);
            }
        }

        /// <summary>
        /// Writes one EIOINFO element per EIO entry with up to four value children; entries with no
        /// matching keys still produce an empty element.
        /// </summary>
        private static void GenerateEioInfoXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            Pile eios = usageDev.EioInfoPile;
            eios.resetIterator();
            while (eios.hasMoreElements())
            {
                TrackedInfo eio_info = eios.nextElement();
                XmlElement eio_infos = results.CreateElement(ApplianceDefs.kEIOINFO_ELEMENT);
                usageElement.AppendChild(eio_infos);

                CreateElementAndTransferValue(eio_info, results, eio_infos, ApplianceDefs.kEIO_SLOT_ELEMENT);
                CreateElementAndTransferValue(eio_info, results, eio_infos, ApplianceDefs.kEIO_TYPE_ELEMENT);
                CreateElementAndTransferValue(eio_info, results, eio_infos, ApplianceDefs.kEIO_MODEL_NAME_ELEMENT);
                CreateElementAndTransferValue(eio_info, results, eio_infos, ApplianceDefs.kEIO_MANUF_INFO_ELEMENT);
            }
        }

        /// <summary>
        /// Writes one CONSUMABLE element per entry; the maintenance kit type is copied as an
        /// attribute, and the other three keys become child elements when present.
        /// </summary>
        private static void GenerateConsumablesXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            Pile consumables = usageDev.ConsumablesPile;
            consumables.resetIterator();
            while (consumables.hasMoreElements())
            {
                TrackedInfo consumable = consumables.nextElement();
                XmlElement consumableInfo = results.CreateElement(ApplianceDefs.kCONSUMABLE_ELEMENT);
                usageElement.AppendChild(consumableInfo);

                TransferAttribute(consumable, consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_TYPE_ATTRIBUTE);
                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT);
                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT);
            }
        }

        /// <summary>
        /// Writes one PAGECOUNTS element per entry, with three identifying attributes followed by
        /// the count elements in a fixed order that sets their order in the output.
        /// </summary>
        private static void GeneratePageCountsXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            Pile pagecounts = usageDev.PageCountsPile;
            pagecounts.resetIterator();
            while (pagecounts.hasMoreElements())
            {
                TrackedInfo pageCount = pagecounts.nextElement();
                XmlElement pagecounts_element = results.CreateElement(ApplianceDefs.kPAGECOUNTS_ELEMENT);
                usageElement.AppendChild(pagecounts_element);

                TransferAttribute(pageCount, pagecounts_element, ApplianceDefs.kHARDCOPYOUTPUTTYPE_ATTRIBUTE);
                TransferAttribute(pageCount, pagecounts_element, ApplianceDefs.kMARKINGTYPE_ATTRIBUTE);
                TransferAttribute(pageCount, pagecounts_element, ApplianceDefs.kMEDIATYPE_ATTRIBUTE);

                // The total page count is handled separately because, unlike the other counts, it
                // carries a page-count-source attribute in addition to its value.
                TrackedInfo totalPageCount = pageCount.getElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
                if (totalPageCount != null)
                {
                    XmlElement pageTotalCount = results.CreateElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
                    pagecounts_element.AppendChild(pageTotalCount);
                    TransferAttribute(totalPageCount, pageTotalCount, ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE);
                    TransferValue(totalPageCount, pageTotalCount);
                }

                CreateElementAndTransferValue(pageCount, results, pagecounts_element, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT);

                CreateElementAndTransferValue(pageCount, results, pagecounts_element, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT);

                CreateElementAndTransferValue(pageCount, results, pagecounts_element, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT);

                CreateElementAndTransferValue(pageCount, results, pagecounts_element, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);

                CreateElementAndTransferValue(pageCount, results, pagecounts_element, ApplianceDefs.kSIMPLEXUNIT_ELEMENT);

                CreateElementAndTransferValue(pageCount, results, pagecounts_element, ApplianceDefs.kDUPLEXCOUNT_ELEMENT);

                CreateElementAndTransferValue(pageCount, results, pagecounts_element, ApplianceDefs.kDUPLEXUNIT_ELEMENT);

                CreateElementAndTransferValue(pageCount, results, pagecounts_element, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT);
            }
        }

        /// <summary>
        /// Uses the same string both as the lookup key and as the XML element name. A missing key
        /// adds nothing, while a key that is present but has a null value adds an empty element.
        /// The consumableInfo parameter can be any parent node; the toner, EIO and page-count
        /// writers also pass their own elements here.
        /// </summary>
        private static void CreateElementAndTransferValue(IAssetInfo assetInfo, XmlDocument results, XmlNode consumableInfo, string elementName)
        {
            TrackedInfo data = assetInfo.getElement(elementName);
            if (data != null)
            {
                XmlElement pcElementTotal = results.CreateElement(elementName);
                consumableInfo.AppendChild(pcElementTotal);
                TransferValue(data, pcElementTotal);
            }
        }

        /// <summary>
        /// Uses the attribute name both as the lookup key and as the XML attribute name; when the
        /// lookup returns null, no attribute is written.
        /// </summary>
        private static void TransferAttribute(IAssetInfo trackedInfo, XmlElement xmlElement, string attribute)
        {
            string attr = trackedInfo.getAttribute(attribute);
            if (attr != null)
            {
                xmlElement.SetAttribute(attribute, attr);
            }
        }

        /// <summary>
        /// A null value leaves the element's existing text untouched, which for a newly created
        /// element means it stays empty.
        /// </summary>
        private static void TransferValue(IAssetInfo trackedInfo, XmlNode xmlElement)
        {
            string val = trackedInfo.Value;
            if (val != null)
            {
                xmlElement.InnerText = val;
            }
        }

        /// <summary>
        /// Each property read is discarded with _ =, so only its side effect on the device matters
        /// here; the debug lines show which read was running if one of them hangs or throws.
        /// </summary>
        private static void DoUsageCollection(IDevice usageDev)
        {
            EapMpsBillingLog.Debug("src=SnmpBucket, method=DoUsageCollection, message=Starting");

            EapMpsBillingLog.Debug("src=SnmpBucket, method=DoUsageCollection, message=Getting TonerInfos");
            // Any exception from a read propagates to getSNMP_Usage, which logs it and rethrows,
            // so the later reads are skipped.
            _ = usageDev.TonerInfos;

            EapMpsBillingLog.Debug("src=SnmpBucket, method=DoUsageCollection, message=Getting Consumables");
            _ = usageDev.Consumables;

            EapMpsBillingLog.Debug("src=SnmpBucket, method=DoUsageCollection, message=Getting PageCounts");
            _ = usageDev.PageCounts;

            EapMpsBillingLog.Debug("src=SnmpBucket, method=DoUsageCollection, message=Getting EioInfo");
            _ = usageDev.EioInfo;

            EapMpsBillingLog.Debug("src=SnmpBucket, method=DoUsageCollection, message=Completed");
        }
    }
}
