using System;
using System.Collections;
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    // this Bucket contains Toner, Waste Toner and PageCount
    /// <summary>
    /// The Class to handle ImageRunner Device Bucket for Toner Waste Toner and PageCount
    /// </summary>
    public class DeviceBucket_3003 : CanonTemplate
    {
        #region Public Methods and Operators

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="credentials">The credentials of the device</param>
        /// <param name="deviceAddress">The address of the device</param>
        public DeviceBucket_3003(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(
                credentials,
                deviceAddress)
        {
            // Adds the bucket-3003 toner trap-table OIDs and the shared waste-toner bottle OIDs.
            // They must be in the list before the query methods that read them run.
            PopulateListWithSnmpTableGetOids();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The overriden method to get MFP page counts
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Queried once per instance. This model has no colour page count query, so only
            // engine, duplex, mono, copy, scan and fax counts are collected.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                var printEntryPileElement = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // Print Engine Total Count
                QueryCanonEnginePageCount(printEntryPileElement);

                // Print Duplex Total Count
                QueryCanonDuplexPageCount(printEntryPileElement);

                PageCountsPile.addElement(printEntryPileElement);

                // Get Monochrome Print Page Counts
                QueryCanonBlackPageCounts(PageCountsPile);

                // Get Copy Total
                QueryCanonCopyTotal(PageCountsPile);

                // Get Scan Total
                QueryCanonScanTotal(PageCountsPile);

                // Get Fax Total
                QueryCanonInFaxCounts(PageCountsPile);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// The overrided method to get the toner information of ImageRunners. It will fill a pile properly following
        /// standard Toner/Ink information
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Black only. TonerInfoPile is built on the first call and reused afterwards.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                TrackedInfo blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                
                bool flag = false;
                string blackTonerLevel = "";

                try
                {
                    flag = true;
                    try
                    {
                        // Query the black toner level
                        queryToner_Ink_Levels(
                            blackTonerInfo,
                            SnmpDefs.kOID_BLACK_TONER_LEVEL,
                            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);

                        blackTonerLevel = blackTonerInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(blackTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                try
                {
                    Hashtable returnHash = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackArrayList = ArrayList.Synchronized(new ArrayList(1));
                    blackArrayList.Add(blackTonerInfo);

                    // The key here is SnmpDefs.kALERT_BLACK, not "1" as in the four-colour bucket,
                    // and it is read by the bucket-3003 trap query.
                    returnHash[SnmpDefs.kALERT_BLACK] = blackArrayList;

                    queryCanonTrapTable_Toner_Bucket3003(returnHash);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Unlike bucket 3002, only null is rejected here. An empty level (left as "" when
                // the level query throws) passes the check, so black is added whenever the
                // kCANON_ZERO comparison does not match.
                if (flag && blackTonerLevel != null && !blackTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
                {
                    TonerInfoPile.addElement(blackTonerInfo);
                }
                else
                {
                    if (blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(blackTonerInfo);
                    }
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// The overrided method to get the Consumable/Inventory information of ImageRunners. It will fill a pile properly following
        /// standard Consumable/Inventory information
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // Runs once per instance. Any exception from the bottle query leaves ConsumablesPile
            // empty but still marks it as queried.
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                bool wasteTonerFlag = false;

                TrackedInfo wasteTonerInfo = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
                // This will get the Waste Toner Information using SNMP TRAP Table
                try
                {
                    var maintenanceKit = queryCanonTrapTable_Waste_Toner_Bottle();
                    // OUT and LOW carry their state through to the control-panel element. Anything
                    // else, including null, is reported as OK with no control-panel state.
                    if (maintenanceKit != null && (maintenanceKit.Equals(SnmpDefs.kALERT_OUT) || maintenanceKit.Equals(SnmpDefs.kALERT_LOW)))
                    {
                        AddTextInfo(wasteTonerInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, maintenanceKit);
                        AddTextInfo(wasteTonerInfo, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, maintenanceKit);
                        wasteTonerFlag = true;
                    }
                    else
                    {
                        // this is done to ensure the server do not error
                        AddTextInfo(wasteTonerInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                        wasteTonerFlag = true;
                    }
                }
                catch (System.Exception exception)
                {
                }

                if (wasteTonerFlag)
                {
                    ConsumablesPile.addElement(wasteTonerInfo);
                }

                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Extends the OIDs list to query
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableTonerBucket3003Oids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableWasteTonerBottleOids);
        }
        #endregion
    }
}
