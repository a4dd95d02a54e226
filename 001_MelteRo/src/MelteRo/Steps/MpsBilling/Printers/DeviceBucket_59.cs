using System;
using System.Collections;
using System.Threading;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using static MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Collects billing data for one printer family: disk total and paper-size counts, duplex
    /// counts, black toner details with retries, alert-table states and two expansion slots.
    /// </summary>
    public class DeviceBucket_59 : SolvoZo
    {
        readonly String[][] paperSizes;

        public DeviceBucket_59(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress): base(credentials, deviceAddress)
        {
            var names = new String[] {kATTR_LETTER_2, kATTR_LEGAL_3, kATTR_A4_26, kATTR_EXEC_1, kATTR_11X17_11, kATTR_A3_27, kATTR_COM10_81, kATTR_MONARCH_80, kATTR_INTC5_91, kATTR_INTDL_90, kATTR_JISB4_46, kATTR_JISB5_45, kATTR_INTB5_100, kATTR_CUSTOM_101, kATTR_JPOSTS_71, kATTR_JPOSTD_72, kATTR_A5_25, kATTR_8K_19, kATTR_16K_17, kATTR_JEXEC_18, kATTR_LETTER_R_258, kATTR_A4_R_282, kATTR_A6_24, kATTR_JISB6_44, kATTR_85X13_10, kATTR_55X85_15, kATTR_TABLOID_EXTRA_120, kATTR_ISORA3_39, kATTR_8K_270X390_33, kATTR_16K_195X270_34, kATTR_8K_260X368_35, kATTR_16K_184X260_89, kATTR_ISOB5_65, kATTR_UNKNOWN_32767};
            // Each paper-size name is paired with the mono paper-size OIDs; the resulting array is
            // read only by the page count query.
            paperSizes = BuildPaperSizeArray(names, MonoPaperSizeOids, 6);
            // Runs in the constructor so the alert-table OIDs are registered before any query
            // method is called.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// The abstract implementation of this method retrieves the following
        /// page count data for printing:
        ///   -Total engine impression[TaskPages] count
        ///   -Monochrome, Total Mono Impressions
        ///   -Monochrome paper size page counts[MonoPaper]
        ///
        /// Retrieve the following page counts that are unique to this bucket/device:
        /// -Automatic Duplex Unit Paper Sheets Processed for the TotalImpressionsMono counter
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Guarded so repeated calls reuse the existing pile instead of querying the device
            // again.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo pageCountInfoElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pageCountInfoElement);
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                // Duplex counts go into the same total element as the disk count, so this must run
                // before that element is added to the pile.
                queryMonoDimplexPageCounts(pageCountInfoElement);
                PageCountsPile.addElement(pageCountInfoElement);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// The abstract implementation of this method retrieves the following
        /// toner information data for printing, using the following SnmpGet
        /// operations:
        ///   -Black toner level
        /// In addition, this class retrieves the following black toner information:
        ///   -Black Cartridge Manufacture Date
        ///   -Model Number
        ///   -Black Cartridge Serial Number
        ///   -Cartridge verification information
        ///   -Toner alert states from the alert table
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // The fixed 15 second wait runs before the first toner query, and only on the first
            // call because of this guard.
            if (!TonerInfosQueried)
            {
                ThreadManager.Sleep(15000, "phase=item execution, step=wait for wakeup during usage toner info collection");
                //Create a Pile object to hold the TrackedInfo object that
                //will be returned to DeviceInformation.cs
                TonerInfoPile = new Pile();
                TrackedInfo blackTonerInfoElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                bool blackIsMissing = false;
                try
                {
                    // Set to true before any query, so the black element is added to the pile even
                    // if a query below throws.
                    blackIsMissing = true;
                    int levelRetrieveAttempts = 0;
                    do
                    {
                        try
                        {
                            queryToner_Ink_Levels(blackTonerInfoElement, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                        }
                        catch (EapMpsBillingNoDataAddedException)
                        {
                            //not connected.  will retry next time
                        }

                        // Any level other than exactly "100", including no level at all, is taken
                        // as final and ends the loop.
                        if (isTonerLevel_100Percent(blackTonerInfoElement) == false)
                        {
                            break;
                        }
                        else
                        {
                            try
                            {
                                // Delays grow by 4 seconds per attempt: 2, 6 and 10 seconds, at
                                // most 18 seconds over three tries.
                                ThreadManager.Sleep(1000 * (levelRetrieveAttempts * 4 + 2), "phase=item execution, step=wait for wakeup during usage toner level collection");
                            }
                            catch (ThreadInterruptedException)
                            {
                            }
                            // After the third attempt a level still reading "100" is kept as it
                            // stands.
                            levelRetrieveAttempts++;
                        }
                    } while (levelRetrieveAttempts < 3);

                    // Each cartridge detail has its own catch, so a missing value does not stop
                    // the queries that follow.
                    try
                    {
                        queryConsumStatManufactDate(blackTonerInfoElement, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(blackTonerInfoElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(blackTonerInfoElement, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(blackTonerInfoElement, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // no black
                }

                try
                {
                    //All standard queries were performed, ready to do two-step queries
                    Hashtable blackIndexTable = Hashtable.Synchronized(new Hashtable());
                    // Row index "1" ties the black element to alert-table rows with that index.
                    ArrayList blackArrayList = ArrayList.Synchronized(new ArrayList(1));
                    blackArrayList.Add(blackTonerInfoElement);
                    blackIndexTable["1"] = blackArrayList;

                    //query 2-step alert table
                    queryTrapTable_Toner(blackIndexTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);

                    //do the black alert check logic
                    string tonerLevel = getTonerLevelValue(blackTonerInfoElement);
                    // A LOW or OUT control panel state fills in the toner level only when no
                    // numeric level was read.
                    if (IsControlPanelStateElementSet(blackTonerInfoElement))
                    {
                        if (tonerLevel == null)
                        {
                            string tonerControlPanelState = getControlPanelStateValue(blackTonerInfoElement);
                            AddTextInfo(blackTonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, tonerControlPanelState);
                        }
                    }
                    else
                    {
                        // With no alert state and no level, the level is recorded as OK.
                        if (tonerLevel == null)
                        {
                            AddTextInfo(blackTonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
                            blackIsMissing = true;
                        }
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // no black
                }

                // Because of the earlier assignment this flag is always true here, so the black
                // element is always added.
                if (blackIsMissing)
                {
                    //Gather supply count element to be added to a Pile
                    //and then place inside of the TonerInfoPile...
                    TonerInfoPile.addElement(blackTonerInfoElement);
                }
                else if (blackTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(blackTonerInfoElement);
                }

                TonerInfosQueried = true;
            }
        }



        private string getControlPanelStateValue(TrackedInfo blackTonerInfoElement)
        {
            // Returns null when the element is absent, which callers treat as "not set".
            return blackTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)?._value;
        }

        private string getTonerLevelValue(TrackedInfo blackTonerInfoElement)
        {
            return blackTonerInfoElement.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?._value;
        }

        private bool IsControlPanelStateElementSet(TrackedInfo blackTonerInfoElement)
        {
            string tonerControlPanelState = getControlPanelStateValue(blackTonerInfoElement);
            if (tonerControlPanelState != null)
            {
                // Case-insensitive match, so a device reporting "low" or "Out" still counts as an
                // alert state.
                if (tonerControlPanelState.ToUpperInvariant().Equals(SnmpDefs.kALERT_OUT.ToUpperInvariant()) ||
                    tonerControlPanelState.ToUpperInvariant().Equals(SnmpDefs.kALERT_LOW.ToUpperInvariant()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Used only to decide whether to retry the level read.
        /// </summary>
        private bool isTonerLevel_100Percent(TrackedInfo blackTonerInfoElement)
        {
            string tonerLevel = getTonerLevelValue(blackTonerInfoElement);
            if (tonerLevel != null && tonerLevel.ToUpperInvariant().Equals("100".ToUpperInvariant()))
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Query EIO information from SolvoZo
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                // Only slots 1 and 4 are queried; other slot numbers are never read for this
                // family.
                queryEioInfo(EioInfoPile, SnmpDefs.kEIO_SLOT_NUMBER_1);
                queryEioInfo(EioInfoPile, SnmpDefs.kEIO_SLOT_NUMBER_4);
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Populate, and combine duplicates within, a list of SNMP GET OIDS to be Queried/GET and added as supply/parts/consumables in SUMA Metadata file.
        /// </summary>
        void PopulateListWithSnmpTableGetOids()
        {
            // Adds the toner alert table OIDs used by the two-step query in DoTonerInfoQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
