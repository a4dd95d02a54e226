/*
 * Gathers billing data from one device over SNMP, using query helpers inherited from SolvoZo, and
 * stores it as TrackedInfo records in Pile collections: page counts, four toner cartridges,
 * transfer and fuser consumables, and EIO hardware information. Each Do*Queries method runs its
 * queries once per instance: a Queried flag guards it, it creates a fresh pile, fills the records
 * and then sets the flag. The constructor builds the paper-size table that the page count queries
 * read and registers the trap-table toner OIDs in OidsListToQuery. A query with nothing to report
 * throws EapMpsBillingNoDataAddedException, which is caught around each query so that the queries
 * after it still run.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using System.Collections;
    using System.Collections.Generic;
    using EapNetworkLib;
    using Common;
    using Core;
    using Protocols;

    /// <summary>
    /// This class provides the OIDs and methods specific to this device bucket
    /// that are not already encapsulated in SolvoZo.
    /// </summary>
    public class DeviceBucket_15 : SolvoZo
    {
        /// <summary>
        /// Paper-size table built once in the constructor by BuildPaperSizeArray and later handed
        /// to queryAllPaperSizePageCounts; being readonly, only the constructor can set it.
        /// </summary>
        private readonly string[][] paperSizes;
        
        /// <summary>
        /// Constructor for the DeviceBucket_15 class
        /// </summary>
        /// <param name="credentials">Login credential for a device</param>
        /// <param name="deviceAddress">IP address or host name for a device</param>
        public DeviceBucket_15(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Paper-size constants that are passed, in this order, to BuildPaperSizeArray together
            // with the base class's MonoPaperSizeOids.
            string[] paperSizeTypes = new string[] 
                               { 
                                    ApplianceDefs.kATTR_LETTER_2,
                                    ApplianceDefs.kATTR_LEGAL_3,
                                    ApplianceDefs.kATTR_A4_26,
                                    ApplianceDefs.kATTR_EXEC_1,
                                    ApplianceDefs.kATTR_11X17_11,
                                    ApplianceDefs.kATTR_A3_27,
                                    ApplianceDefs.kATTR_COM10_81,
                                    ApplianceDefs.kATTR_MONARCH_80,
                                    ApplianceDefs.kATTR_INTC5_91,
                                    ApplianceDefs.kATTR_INTDL_90,
                                    ApplianceDefs.kATTR_JISB4_46,
                                    ApplianceDefs.kATTR_JISB5_45,
                                    ApplianceDefs.kATTR_INTB5_100,
                                    ApplianceDefs.kATTR_CUSTOM_101,
                                    ApplianceDefs.kATTR_JPOSTD_72,
                                    ApplianceDefs.kATTR_A5_25,
                                    ApplianceDefs.kATTR_8K_19,
                                    ApplianceDefs.kATTR_16K_17,
                                    ApplianceDefs.kATTR_JEXEC_18,
                                    ApplianceDefs.kATTR_LETTER_R_258,
                                    ApplianceDefs.kATTR_A4_R_282,
                                    ApplianceDefs.kATTR_85X13_10,
                                    ApplianceDefs.kATTR_55X85_15,
                                    ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                                    ApplianceDefs.kATTR_ISORA3_39,
                                    ApplianceDefs.kATTR_ISOB5_65,
                                    ApplianceDefs.kATTR_UNKNOWN_32767
                           };
            // Must be assigned here, because DoPageCountQueries reads paperSizes whenever the disk
            // total counter is supported.
            paperSizes = BuildPaperSizeArray(paperSizeTypes, MonoPaperSizeOids, 6);

            //Populating List with OIDs to be queried for with SNMP
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// This method calls into the protocol methods that gather the page count information
        /// and then stores it in a data structure.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // After the first call the flag is set, so later calls do nothing and PageCountsPile
            // keeps the results of that first run.
            if (!PageCountsQueried)
            {
                // A new pile on every real run, so no records from an earlier instance state are
                // mixed in.
                PageCountsPile = new Pile();

                // Total print count record; both branches below fill this same record before it is
                // added to the pile.
                TrackedInfo pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // DiskTotalPageCountSupported comes from the base class and chooses the source of
                // the total: the disk total counter with per-size and mono duplex counts when
                // true, or the engine counter with the duplex count otherwise.
                if (DiskTotalPageCountSupported == true)
                {
                    queryDiskTotalPageCount(pageCount);
                    // The pile itself is passed rather than pageCount, so any per-size records go
                    // straight into PageCountsPile, ahead of the total record added below.
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                    // Adds its counts to the same total record that queryDiskTotalPageCount just
                    // filled.
                    queryMonoDimplexPageCounts(pageCount);  
                }
                else
                {           
                    // engine query
                    QueryEnginePageCount(pageCount);
                    // Fallback path: only used when the disk total counter is not supported, and
                    // it fills the same total record as the other branch.
                    queryDuplexPageCount(pageCount);
                }
                
                // Added after either branch, so in the pile the total follows any per-size records
                // and comes before the color record.
                PageCountsPile.addElement(pageCount);
                

                // The variable is reused for a second, color record; the total record is already
                // in the pile, so replacing the reference does not affect it.
                pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR,
                   ApplianceDefs.kATTR_TOTAL);
               // The color count has no supported-counter check and is queried the same way on
               // both paths.
               queryColorPageCount(pageCount);
               PageCountsPile.addElement(pageCount);


                // Set only after both records are in the pile, so the guard above marks a
                // completed run.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// This method calls into the protocol methods that gather the printer toner
        /// level information and then stores it in a data structure.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Same run-once guard as the page counts; TonerInfoPile is rebuilt only on the first
            // call.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                // One record per color; black, cyan, magenta and yellow correspond to supply rows
                // 1 to 4, a numbering repeated in the OID suffixes, the verification calls and the
                // conditionals keys below.
                TrackedInfo blackConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Black Toner
                bool foundBlack = false;
                // Each color block runs five queries, each in its own try, so missing data for one
                // item (for example a serial number) does not skip the rest.
                try
                {
                    foundBlack = true;
                    try
                    {
                        blackConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                        // Reads the current and maximum toner level OIDs into the black record.
                        queryToner_Ink_Levels(blackConsumableInfo,
                            SnmpDefs.kOID_BLACK_TONER_LEVEL,               
                            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        // The string argument names the OID being read; it is passed next to the
                        // OID itself.
                        queryConsumStatManufactDate(blackConsumableInfo,
                            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, 
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        // The model number comes from the supplies description column, with row
                        // suffix "1" chosen for black.
                        QueryConsumableModelNumber(blackConsumableInfo,
                             SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",  
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                            "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    
                    try
                    {
                        queryConsumStatCartSerialNum(blackConsumableInfo,
                            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, 
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    
                    try
                    {
                    	// The "1" argument is the black supply row, matching the "1" suffix used
                    	// for the model number.
                    	RetrieveCartridgeVerificationInfo(blackConsumableInfo, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                                      
                }                                       
                catch (EapMpsBillingNoDataAddedException) { }

                // Cyan Toner
                bool foundCyan = false;
                try
                {
                    foundCyan = true;
                    try
                    {
                        // Cyan repeats the black pattern with its own OIDs and supply row 2.
                        cyanConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                        queryToner_Ink_Levels(cyanConsumableInfo, 
                            SnmpDefs.kOID_CYAN_TONER_LEVEL,               
                            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);                  
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatManufactDate(cyanConsumableInfo,
                            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, 
                       ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        // Row suffix "2" selects the cyan entry in the supplies description
                        // column.
                        QueryConsumableModelNumber(cyanConsumableInfo,
                         SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",  
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                            "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatCartSerialNum(cyanConsumableInfo,
                            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, 
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    
                	try
                	{
                    	// "2" is the cyan supply row, the same as the model number suffix above.
                    	RetrieveCartridgeVerificationInfo(cyanConsumableInfo, "2");
                	}
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // Magenta Toner
                bool foundMagenta = false;
                try
                {
                    foundMagenta = true;
                    try
                    {
                        // Magenta repeats the pattern with its own OIDs and supply row 3.
                        magentaConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                        queryToner_Ink_Levels(magentaConsumableInfo, 
                            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,               
                            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatManufactDate(magentaConsumableInfo,
                            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, 
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        // Row suffix "3" selects the magenta entry in the supplies description
                        // column.
                        QueryConsumableModelNumber(magentaConsumableInfo,
                         SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",  
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                            "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatCartSerialNum(magentaConsumableInfo,
                            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, 
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    
                	try
                	{
						// "3" is the magenta supply row, matching the model number suffix.
						RetrieveCartridgeVerificationInfo(magentaConsumableInfo, "3");
					}

                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // Yellow Toner
                bool foundYellow = false;
                try
                {
                    foundYellow = true;
                    try
                    {
                        // Yellow repeats the pattern with its own OIDs and supply row 4.
                        yellowConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                        queryToner_Ink_Levels(yellowConsumableInfo, 
                            SnmpDefs.kOID_YELLOW_TONER_LEVEL,               
                            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatManufactDate(yellowConsumableInfo,
                            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, 
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        // Row suffix "4" selects the yellow entry in the supplies description
                        // column.
                        QueryConsumableModelNumber(yellowConsumableInfo,
                         SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",  
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                            "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatCartSerialNum(yellowConsumableInfo,
                            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, 
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                 
                    try
                    {
						// "4" is the yellow supply row, matching the model number suffix.
						RetrieveCartridgeVerificationInfo(yellowConsumableInfo, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                }
                catch (EapMpsBillingNoDataAddedException) { }

                 // Built after the per-color blocks because those blocks replace each record
                 // variable with a new object; building the lists earlier would hand the
                 // trap-table query the records from the start of the method, not the ones that
                 // are later added to the pile.
                 Hashtable conditionals = Hashtable.Synchronized(new Hashtable());
                    // Each list holds exactly one record, hence the initial capacity of 1.
                    ArrayList blackColors = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanColors = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaColors = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowColors = ArrayList.Synchronized(new ArrayList(1));

                    blackColors.Add(blackConsumableInfo);
                    cyanColors.Add(cyanConsumableInfo);
                    magentaColors.Add(magentaConsumableInfo);
                    yellowColors.Add(yellowConsumableInfo);

                    // Keys "1" to "4" are the same supply row numbers as the OID suffixes, so each
                    // color's list is found under its own row.
                    conditionals["1"] = blackColors;
                    conditionals["2"] = cyanColors;
                    conditionals["3"] = magentaColors;
                    conditionals["4"] = yellowColors;
                
				try
				{
					// Reads the trap table for the two alert codes passed and writes the results
					// into the records held in conditionals, which are the same objects added to
					// the pile below.
					queryTrapTable_Toner(conditionals, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
				}
                catch (EapMpsBillingNoDataAddedException) { }
				
                
                // A color is added when its found flag is set, or otherwise when the trap-table
                // query gave its record a control panel state element.
                if (foundBlack)
                    TonerInfoPile.addElement(blackConsumableInfo);
                else if (blackConsumableInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(blackConsumableInfo);

                if (foundCyan)
                    TonerInfoPile.addElement(cyanConsumableInfo);
                else if (cyanConsumableInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)  != null)
                    TonerInfoPile.addElement(cyanConsumableInfo);

                if (foundMagenta)
                    TonerInfoPile.addElement(magentaConsumableInfo);
                else if (magentaConsumableInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(magentaConsumableInfo);

                if (foundYellow)
                    TonerInfoPile.addElement(yellowConsumableInfo);
                else if (yellowConsumableInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(yellowConsumableInfo);
                
                // Set only once every color has been added to TonerInfoPile.
                TonerInfosQueried = true;
            }
        }


        /// <summary>
        /// This method calls into the protocol methods that gather the printer consumable status
        /// and then stores it in a data structure.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // Run-once guard for consumables; ConsumablesPile is rebuilt only on the first call.
            if (!ConsumablesQueried)
            {
                // Starts empty, so if both blocks below fail, the pile stays empty while the
                // queried flag is still set.
                ConsumablesPile = new Pile();
                TrackedInfo consumableInfo;

                //Check if PrtMarkerSuppliesTable has info for Transfer unit
                try
                {
                    // Transfer unit is supply row 5; unlike the toner blocks, one try covers all
                    // the steps, so a failing model query also skips the level query.
                    consumableInfo = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                    QueryConsumableModelNumber(consumableInfo,
                     SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",  
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // Reads level and maximum capacity for row 5; the two strings name those OIDs.
                    queryMaintenanceKitsCheckForNeg2(consumableInfo, 
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", 
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                        "kOID_PRTMARKERSUPPLIESLEVEL5",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    // Reached only when both queries succeed, so a transfer unit with missing data
                    // is left out of the pile.
                    ConsumablesPile.addElement(consumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                //Check if PrtMarkerSuppliesTable has info for FUSER unit
                try
                {
                    // Fuser is supply row 6 and follows the same all-or-nothing pattern as the
                    // transfer unit.
                    consumableInfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                    QueryConsumableModelNumber(consumableInfo,
                     SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",  
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    // Row 6 level and maximum capacity, with their OID names.
                    queryMaintenanceKitsCheckForNeg2(consumableInfo, 
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", 
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
                        "kOID_PRTMARKERSUPPLIESLEVEL6",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    // Reached only when both fuser queries succeed.
                    ConsumablesPile.addElement(consumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // Set even when neither consumable was added.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// This method calls into the protocol methods that gather the external hardware
        /// information and then stores it in a data structure.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            // Run-once guard for the EIO hardware information.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                // queryEioInfo fills the pile passed to it directly.
                queryEioInfo(EioInfoPile);
                // Set after the single query returns, so the next call keeps this pile.
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// This method populates the OIDs list
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
			// Called once, from the constructor; AddRange appends, so a second call would add the
			// same OIDs again.
			OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }

        
    }
}
