/*
 * Collects page counts, four-colour toner data and waste-toner status from a Canon device, using
 * query helpers inherited from CanonTemplate, and stores each group in its own Pile. Each
 * Do*Queries method checks its own Queried flag, builds a fresh Pile, fills it and then sets the
 * flag, so repeat calls reuse the first result. The constructor adds the trap-table OIDs to the
 * shared OidsListToQuery so the toner and waste-toner trap-table lookups have their values to
 * read. Missing data is signalled by EapMpsBillingNoDataAddedException, which is caught per step
 * so one failed query doesn't stop the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    // this Bucket contains Toner, Waste Toner, PageCount
    /// <summary>
    /// The class to handle ImageRunner Device Bucket for Toner, Waste Toner and PageCount
    /// </summary>
    public class DeviceBucket_3002 : CanonTemplate
    {
        #region Public Methods and Operators

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="credentials">The credentials of the device</param>
        /// <param name="deviceAddress">The address of the device</param>
        public DeviceBucket_3002(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(
                credentials,
                deviceAddress)
        {
            // Runs after the base constructor, which has set up the inherited OidsListToQuery that
            // this call extends.
            PopulateListWithSnmpTableGetOids();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The overriden method to get MFP page counts
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // The flag is set only at the end, so if any query throws, the next call starts again
            // with a new Pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // This print/all/total element holds the engine and duplex counts, so both queries
                // must run before it is added to the pile.
                var printEntryPileElement = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // Print Engine Total Count
                QueryCanonEnginePageCount(printEntryPileElement);

                // Print Duplex Total Count
                QueryCanonDuplexPageCount(printEntryPileElement);

                // The remaining queries receive the pile itself and add their own elements, after
                // the print total.
                PageCountsPile.addElement(printEntryPileElement);

                // Get Monochrome Print Page Counts
                QueryCanonBlackPageCounts(PageCountsPile);

                // Get Color Print Page Counts
                QueryCanonColorPageCounts(PageCountsPile);

                // Get Copy Total
                QueryCanonCopyTotal(PageCountsPile);

                // Get Scan Total
                QueryCanonScanTotal(PageCountsPile);

                // Get Fax Total
                QueryCanonInFaxCounts(PageCountsPile);

                // Marks the page counts as cached so later calls return without querying the
                // device again.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// The overriden method to get the toner information of ImageRunners. It will fill a pile properly following
        /// standard Toner/Ink information
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Same caching rule as page counts: the flag is set only once the whole toner pass
            // finishes.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // Each colour gets its own record, which is filled in the order level, then model
                // number, then trap-table status.
                TrackedInfo blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // The levels start empty, so a colour whose level query adds nothing stays empty
                // here. Because of the null-conditional reads below, a level can also be null when
                // the record has no level element.
                string blackTonerLevel = "";
                string cyanTonerLevel = "";
                string magentaTonerLevel = "";
                string yellowTonerLevel = "";

                bool flag = false;
                try
                {
                    // The black, cyan, magenta and yellow blocks each have the same shape, and
                    // each flag is set before any query runs.
                    flag = true;
                    try
                    {
                        // Query the black toner level
                        queryToner_Ink_Levels(blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);

                        // This reads the level right after the level query, before the trap-table
                        // step. The inclusion test below therefore sees only what
                        // queryToner_Ink_Levels stored.
                        blackTonerLevel = blackTonerInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    // This is a separate try, so the model number is still queried when the level
                    // query threw for lack of data.
                    try
                    {
                        // The supply index suffix is 1 for black, 2 for cyan, 3 for magenta and 4
                        // for yellow. The same numbers key the trap-table hash below.
                        QueryConsumableModelNumber(blackTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool flag1 = false;
                try
                {
                    flag1 = true;
                    try
                    {
                        // Query the cyan toner level
                        queryToner_Ink_Levels(cyanTonerInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);

                        cyanTonerLevel = cyanTonerInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(cyanTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool flag2 = false;
                try
                {
                    flag2 = true;
                    try
                    {
                        // Query the magenta toner level
                        queryToner_Ink_Levels(magentaTonerInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);

                        magentaTonerLevel = magentaTonerInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(magentaTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool flag3 = false;
                try
                {
                    flag3 = true;
                    try
                    {
                        // Query the yellow toner level
                        queryToner_Ink_Levels(yellowTonerInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);

                        yellowTonerLevel = yellowTonerInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(yellowTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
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
                    // Maps each supply index string to a one-element list that holds that colour's
                    // record, in the form QueryCanonTrapTableToner takes.
                    Hashtable returnHash = Hashtable.Synchronized(new Hashtable());

                    ArrayList blackArrayList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanArrayList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaArrayList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowArrayList = ArrayList.Synchronized(new ArrayList(1));

                    blackArrayList.Add(blackTonerInfo);
                    cyanArrayList.Add(cyanTonerInfo);
                    magentaArrayList.Add(magentaTonerInfo);
                    yellowArrayList.Add(yellowTonerInfo);

                    // Key "1" is black, matching the "+1" model-number OID above; "2" to "4"
                    // follow the same order for cyan, magenta and yellow.
                    returnHash["1"] = blackArrayList;
                    returnHash["2"] = cyanArrayList;
                    returnHash["3"] = magentaArrayList;
                    returnHash["4"] = yellowArrayList;

                    // This runs after every level read, so anything it stores can only affect the
                    // control-panel-state checks below, not the level strings.
                    QueryCanonTrapTableToner(returnHash);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // A colour is added when its level is non-empty and differs from kCANON_ZERO,
                // compared case-insensitively. For example, a level read as null or "" goes to the
                // else branch.
                if (flag && !string.IsNullOrEmpty(blackTonerLevel) && !blackTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
                {
                    TonerInfoPile.addElement(blackTonerInfo);
                }
                else
                {
                    // The fallback still reports a colour with no usable level if a control-panel
                    // state element was recorded for it, for instance by the trap-table step.
                    if (blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(blackTonerInfo);
                    }
                }

                if (flag1 && !string.IsNullOrEmpty(cyanTonerLevel) && !cyanTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
                {
                    TonerInfoPile.addElement(cyanTonerInfo);
                }
                else
                {
                    if (cyanTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(cyanTonerInfo);
                    }
                }

                if (flag2 && !string.IsNullOrEmpty(magentaTonerLevel) && !magentaTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
                {
                    TonerInfoPile.addElement(magentaTonerInfo);
                }
                else
                {
                    if (magentaTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(magentaTonerInfo);
                    }
                }

                if (flag3 && !string.IsNullOrEmpty(yellowTonerLevel) && !yellowTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
                {
                    TonerInfoPile.addElement(yellowTonerInfo);
                }
                else
                {
                    if (yellowTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(yellowTonerInfo);
                    }
                }

                // If none of the four colours passes either test, the pile stays empty but is
                // still marked as queried.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// The overriden method to get the Consumable/Inventory information of ImageRunners. It will fill a pile properly following
        /// standard Consumable/Inventory information
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // Caching works the same way as in the other two query methods.
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();
                // Both branches below set this flag, so it stays false only when an exception
                // escapes before the assignment. In that case the collection-unit record is left
                // out.
                bool wasteTonerFlag = false;
                TrackedInfo wasteTonerInfo = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
                // This will get the Waste Toner Information using SNMP TRAP Table
                try
                {
                    // The result is used as an alert string and compared with the SnmpDefs alert
                    // values.
                    var maintenanceKit = queryCanonTrapTable_Waste_Toner_Bottle();
                    // A null result, or any value other than OUT or LOW, goes to the else branch.
                    if (maintenanceKit != null && (maintenanceKit.Equals(SnmpDefs.kALERT_OUT) || maintenanceKit.Equals(SnmpDefs.kALERT_LOW)))
                    {
                        // For OUT or LOW, the alert is stored both as the maintenance-kit value
                        // and as its control-panel state.
                        AddTextInfo(wasteTonerInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, maintenanceKit);
                        AddTextInfo(wasteTonerInfo, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, maintenanceKit);
                        wasteTonerFlag = true;
                    }
                    else
                    {
                        // this is done to ensure the server do not error
                        AddTextInfo(wasteTonerInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                        // In this branch only the maintenance-kit element is set, to kALERT_OK,
                        // and no control-panel state is added.
                        wasteTonerFlag = true;
                    }
                }
                catch (System.Exception exception)
                {
                }

                // The consumables pile gets the collection-unit record only when the block above
                // completed.
                if (wasteTonerFlag)
                {
                    ConsumablesPile.addElement(wasteTonerInfo);
                }

                // This is set even when the record was left out, so a failed read is not retried
                // on later calls.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Extends the OIDs list to query
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            // These are the OIDs read by the toner and waste-toner-bottle trap-table queries,
            // added to the base list that the device is queried for.
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableTonerOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableWasteTonerBottleOids);
        }
        #endregion
    }
}
