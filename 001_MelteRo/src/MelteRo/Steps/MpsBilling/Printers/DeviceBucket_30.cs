/*
 * Gathers SNMP billing data from a four-colour printer, implementing the three query hooks that
 * the SolvoZo base class calls: page counts, toner information and consumables. Each hook runs at
 * most once per instance: it checks its Queried flag, fills a fresh Pile with results, and sets
 * the flag only at the end, so an exception that escapes leaves the flag false and the next call
 * starts over. The toner hook first queries level, manufacture date, model and serial for each
 * colour, then passes all four objects through a trap-table lookup that adds alert state, and only
 * then adds them to the pile. The constructor adds the trap-table OIDs to the shared
 * OidsListToQuery list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    //Relationship: Template pattern
    //http://en.wikipedia.org/wiki/Template_pattern
    public class DeviceBucket_30 : SolvoZo
    {
        #region Static objects

        /// <summary>
        /// Groups OIDs in the same order the queries below use: five per colour (level, max level,
        /// manufacture date, supplies description, serial), with description indices 1 to 4 for
        /// black, cyan, magenta and yellow, followed by level, max capacity and description for
        /// supply indices 5 (transfer kit) and 6 (fuser).
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6"
        };

        #endregion

        #region Constructor

        /// <summary>
        ///     Creates a new instance of the DeviceBucket_30 class.
        /// </summary>
        /// <param name="credentials">Has community string PUBLIC</param>
        /// <param name="deviceAddress"></param>
        public DeviceBucket_30( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress )
            : base( credentials, deviceAddress )
        {
            // Runs after the base constructor, so it relies on OidsListToQuery already being
            // non-null; only the trap-table OIDs are registered here.
            PopulateListWithSnmpTableGetOids();
        }

        #endregion

        #region Queries

        //
        // PageCounts
        //
        // Entity_Total_Impression_Count

        protected internal override void DoPageCountQueries()
        {
            // Makes repeat calls do nothing once the counts are stored, so the device is not
            // queried twice for the same instance.
            if( !PageCountsQueried )
            {
                // Replaces any earlier pile, so a retry after a failed attempt does not keep
                // half-filled entries.
                PageCountsPile = new Pile();

                // Mono Printing
                var monoPageCount = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL );
                // Not wrapped in a try, so any exception from this query leaves PageCountsQueried
                // false and the colour count is never attempted.
                QueryEnginePageCount( monoPageCount );
                PageCountsPile.addElement( monoPageCount );

                // Color Printing
                var colorPageCount = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL );
                // Uses the same print/total attributes as the mono entry but with the colour
                // scope, so the two entries differ only in that second attribute.
                queryColorPageCount( colorPageCount );
                PageCountsPile.addElement( colorPageCount );

                // Set only after both counts are in the pile; an earlier exception keeps the
                // method retryable.
                PageCountsQueried = true;
            }
        }

        //
        // TonerInfo  
        // Black/Cyan/Magenta/Yellow
        //

        protected internal override void DoTonerInfoQueries()
        {
            // Once a pass has completed, the existing TonerInfoPile is kept and no SNMP traffic is
            // sent.
            if( TonerInfosQueried )
            {
                return;
            }

            // Created before any query so the adds at the end always target a pile owned by this
            // pass.
            TonerInfoPile = new Pile();

            // Create Black TrackedInfo element and values
            var blackToner = CreateTonerInfo( ApplianceDefs.kATTR_BLACK );

            // Create Cyan TrackedInfo element and values
            var cyanToner = CreateTonerInfo( ApplianceDefs.kATTR_CYAN );

            // Create Magenta TrackedInfo element and values
            var magentaToner = CreateTonerInfo( ApplianceDefs.kATTR_MAGENTA );

            // Create Yellow TrackedInfo element and values
            var yellowToner = CreateTonerInfo( ApplianceDefs.kATTR_YELLOW );

            // Query Black Element
            var bBlackQuery = false;
            // Each field query below has its own catch, so a colour with no manufacture date still
            // gets its serial number tried; only EapMpsBillingNoDataAddedException is absorbed,
            // and any other exception type leaves the method.
            try
            {
                bBlackQuery = true;
                try
                {
                    // Passes the current-level and maximum-level OIDs as a pair, so both values
                    // come from the same colour.
                    queryToner_Ink_Levels( blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL,
                        SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    queryConsumStatManufactDate( blackToner, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    // Supplies description index 1 is black; the same index is the key "1" in the
                    // trap table below.
                    QueryConsumableModelNumber( blackToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", // Index Value for BLACK.
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    queryConsumStatCartSerialNum( blackToner, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            // Query Cyan Element.
            var bCyanQuery = false;
            // Cyan repeats the black sequence with cyan OIDs and supplies description index 2.
            try
            {
                bCyanQuery = true;
                try
                {
                    queryToner_Ink_Levels( cyanToner, SnmpDefs.kOID_CYAN_TONER_LEVEL,
                        SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    queryConsumStatManufactDate( cyanToner, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    QueryConsumableModelNumber( cyanToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", // Index Value for Cyan.
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    queryConsumStatCartSerialNum( cyanToner, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            // Query Magenta Element.
            var bMagentaQuery = false;
            // Magenta repeats the sequence with supplies description index 3.
            try
            {
                bMagentaQuery = true;
                try
                {
                    queryToner_Ink_Levels( magentaToner, SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                        SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    queryConsumStatManufactDate( magentaToner, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    QueryConsumableModelNumber( magentaToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", // Index Value for Magenta.
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    queryConsumStatCartSerialNum( magentaToner, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            // Query Yellow Element
            var bYellowQuery = false;
            // Yellow repeats the sequence with supplies description index 4.
            try
            {
                bYellowQuery = true;
                try
                {
                    queryToner_Ink_Levels( yellowToner, SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                        SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    queryConsumStatManufactDate( yellowToner, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    QueryConsumableModelNumber( yellowToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", // Index Value for Yellow.
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    queryConsumStatCartSerialNum( yellowToner, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            //Query ControlPanelState from trap table
            try
            {
                // Query Values.
                var trapTable = Hashtable.Synchronized( new Hashtable() );

                // Each colour gets a one-element list so the trap-table pass receives a list of
                // targets for each index key.
                var blackArray = ArrayList.Synchronized( new ArrayList( 1 ) );
                var cyanArray = ArrayList.Synchronized( new ArrayList( 1 ) );
                var magentaArray = ArrayList.Synchronized( new ArrayList( 1 ) );
                var yellowArray = ArrayList.Synchronized( new ArrayList( 1 ) );

                blackArray.Add( blackToner );
                cyanArray.Add( cyanToner );
                magentaArray.Add( magentaToner );
                yellowArray.Add( yellowToner );

                // Keys "1" to "4" match the supplies description indices used above, so an alert
                // row for index 2 lands on cyanToner; a row whose index is not among these keys
                // has no target here.
                trapTable["1"] = blackArray;
                trapTable["2"] = cyanArray;
                trapTable["3"] = magentaArray;
                trapTable["4"] = yellowArray;

                // Runs after the per-colour queries and before the pile is filled, so the
                // control-panel state checked below is already present when the add decisions are
                // made.
                queryTrapTable_Toner( trapTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13 );
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            // A colour is added when its query block was entered, or otherwise when the trap-table
            // pass gave it a control-panel state element; each colour is added at most once, in
            // the order black, cyan, magenta, yellow.
            if( bBlackQuery )
            {
                TonerInfoPile.addElement( blackToner );
            }
            else if( blackToner.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) != null )
            {
                TonerInfoPile.addElement( blackToner );
            }

            if( bCyanQuery )
            {
                TonerInfoPile.addElement( cyanToner );
            }
            else if( cyanToner.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) != null )
            {
                TonerInfoPile.addElement( cyanToner );
            }

            if( bMagentaQuery )
            {
                TonerInfoPile.addElement( magentaToner );
            }
            else if( magentaToner.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) != null )
            {
                TonerInfoPile.addElement( magentaToner );
            }

            if( bYellowQuery )
            {
                TonerInfoPile.addElement( yellowToner );
            }
            else if( yellowToner.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) != null )
            {
                TonerInfoPile.addElement( yellowToner );
            }

            // Reached only if every exception thrown above was EapMpsBillingNoDataAddedException,
            // because no other exception type is caught.
            TonerInfosQueried = true;
        }

        //
        // ConsumableInfo
        // Transfer_Kit
        // Fuser
        //
        protected internal override void DoConsumableQueries()
        {
            // Same run-once guard as the other hooks; a completed pass keeps its ConsumablesPile.
            if( ConsumablesQueried )
            {
                return;
            }

            // Consumables go into their own pile, separate from the toner objects.
            ConsumablesPile = new Pile();

            // Query Transfer Kit
            try
            {
                // The transfer kit is added only if both its queries finish; if either throws
                // EapMpsBillingNoDataAddedException, the catch skips the add and the kit is left
                // out of the pile.
                var transferKit = CreateConsumable( ApplianceDefs.kATTR_TRANSFER );

                // Supply index 5 is the transfer kit here: the description, level and max-capacity
                // OIDs all use the suffix "5", matching the end of bucketLevelOidsToQuery.
                QueryConsumableModelNumber( transferKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", // Index Value for TransferKit. 5
                    ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5" );

                queryMaintenanceKitsCheckForNeg2( transferKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                    SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5",
                    "kOID_PRTMARKERSUPPLIESMAXCAPACITY5" );

                ConsumablesPile.addElement( transferKit );
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            // Query Fuser
            try
            {
                // The fuser follows the transfer-kit pattern with supply index 6: it is added only
                // when both of its queries return without throwing.
                var maintenanceKit = CreateConsumable( ApplianceDefs.kATTR_FUSER );

                QueryConsumableModelNumber( maintenanceKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", // Index Value for FUSER. 6
                    ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6" );

                queryMaintenanceKitsCheckForNeg2( maintenanceKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                    SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6",
                    "kOID_PRTMARKERSUPPLIESMAXCAPACITY6" );

                ConsumablesPile.addElement( maintenanceKit );
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            // Set even when neither consumable was added, so a device that reports neither is not
            // queried again.
            ConsumablesQueried = true;
        }

        #endregion

        #region Local Methods
        
        //
        // Populates OidsListToQuery with SNMP GET operations (modeled from QueryEngPageCount method)
        //
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(
                bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x))
                );

            OidsListToQuery.AddRange( RetrieveOids.QueryEnginePageCountOids );

            OidsListToQuery.AddRange( RetrieveOids.QueryColorPageCountOids );
        }

        //
        // Populates OidsListToQuery with SNMP OperationType.TABLE-GET operations (modeled from QueryTrapTableToner method)
        //
        private void PopulateListWithSnmpTableGetOids()
        {
            // Registers the table-get OIDs used by the trap-table toner query, adding to whatever
            // entries the list already holds.
            OidsListToQuery.AddRange( RetrieveOids.QueryTrapTableToner );
        }

        #endregion
    }
}
