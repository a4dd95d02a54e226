using System;
using System.Collections;
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    //DataBucket_Canon_3001_2004
    //Relationship: Template pattern
    //http://en.wikipedia.org/wiki/Template_pattern
    public class DeviceBucket_3001 : CanonTemplate
    {
        //  
        //  Constructor
        //  

        /// <summary>
        ///     Creates a new instance of the DeviceBucket_3001 class.
        /// </summary>
        /// <param name="credentials">Has community string PUBLIC</param>
        /// <param name="deviceAddress"></param>
        public DeviceBucket_3001( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress )
            : base( credentials, deviceAddress )
        {
            // This registers the trap-table OIDs for both the toner and the waste toner bottle
            // queries.
            PopulateListWithSnmpTableGetOids();
        }

        //
        // Queries
        //
        // PageCounts
        // Entity_Total_Impression_Count

        protected internal override void DoPageCountQueries()
        {
            if( PageCountsQueried )
            {
                return;
            }

            PageCountsPile = new Pile();

            // Monochrome Printing
            var monoPageCount = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                ApplianceDefs.kATTR_TOTAL );
            // The engine and duplex counts go into the same mono element before it is added to the
            // pile.
            QueryCanonEnginePageCount( monoPageCount );
            QueryCanonDuplexPageCount( monoPageCount );
            PageCountsPile.addElement( monoPageCount );

            // Canon Specific Queries

            // Black Pages
            QueryCanonBlackPageCounts( PageCountsPile );

            // Copys
            QueryCanonCopyTotal( PageCountsPile );

            // The Canon counters below add their own elements straight to the pile, so their order
            // decides the order of the pile.
            QueryCanonScanTotal( PageCountsPile );

            // Send Sent in fax, RX recieved in fac, InFax are re-created
            QueryCanonInFaxCounts( PageCountsPile );

            PageCountsQueried = true;
        }

        //
        // Toner Info 
        // Black
        //
        protected internal override void DoTonerInfoQueries()
        {
            if( TonerInfosQueried )
            {
                return;
            }

            TonerInfoPile = new Pile();

            // Create Black Toner Information TrackedInfo element
            var blackToner = CreateTonerInfo( ApplianceDefs.kATTR_BLACK );

            // Query Black Toner Values.
            var bQuerySuccessFul = false;
            // This stays an empty string when the level query throws, which still passes the null
            // check below. Null only comes from a missing level element.
            var canonResponse = "";
            try
            {
                bQuerySuccessFul = true;
                try
                {
                    queryToner_Ink_Levels( blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL,
                        SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL );
                    // The raw level text is compared with kCANON_ZERO below to decide whether the
                    // cartridge is reported by level.
                    canonResponse = blackToner.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                }
                catch( EapMpsBillingNoDataAddedException ) { }

                try
                {
                    QueryConsumableModelNumber( blackToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", // Index Value for BLACK.
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1" );
                }
                catch( EapMpsBillingNoDataAddedException ) { }
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            //Query ControlPanelState from trap table
            try
            {
                // Query Values.
                var trapTable = Hashtable.Synchronized( new Hashtable() );
                var blackArray = ArrayList.Synchronized( new ArrayList( 1 ) );
                blackArray.Add( blackToner );
                // Black is keyed by kALERT_BLACK here, not by a supplies index string as in the
                // HP-family bucket.
                trapTable[SnmpDefs.kALERT_BLACK] = blackArray;
                QueryCanonTrapTableToner( trapTable );
            }
            catch( EapMpsBillingNoDataAddedException ) { }

            // The comparison ignores case. A level equal to kCANON_ZERO, or a missing level
            // element, falls back to the control-panel-state check.
            if( bQuerySuccessFul && canonResponse != null && !canonResponse.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant() ))
            {
                TonerInfoPile.addElement( blackToner );
            }
            else if( blackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null )
            {
                TonerInfoPile.addElement( blackToner );
            }

            TonerInfosQueried = true;
        }

        /// <summary>
        ///     Canon Supports Collection Unit > eEAP_MPS_BILLING_ATTRIB_COLLECTION_UNIT; it is called Maintenance Kit
        ///     Canon Does NOT support: FUSER, TRANSFER_KIT, or PAPER_TRAY
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if( ConsumablesQueried )
            {
                return;
            }

            ConsumablesPile = new Pile();
            // The flag stays false only if the trap-table read throws, and in that case the
            // collection unit is left out.
            var bQuerySuccessFul = false;

            //Query Waste Toner Bottle from control panel. 
            // An out or low condition is reported as such; any other state is reported as OK.
            var MaintenanceKit = CreateConsumable( ApplianceDefs.kATTR_COLLECTION_UNIT );
            try
            {
                var ControlPanelStateValue = queryCanonTrapTable_Waste_Toner_Bottle();
                // Only OUT and LOW are written as a control panel state. Null or any other value
                // is reported as OK, with no control panel element.
                if( ControlPanelStateValue != null &&
                    ( ControlPanelStateValue.Equals( SnmpDefs.kALERT_OUT ) || ControlPanelStateValue.Equals( SnmpDefs.kALERT_LOW ) ) )
                {
                    AddTextInfo( MaintenanceKit, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, ControlPanelStateValue );
                    AddTextInfo( MaintenanceKit, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, ControlPanelStateValue );
                    bQuerySuccessFul = true;
                }
                else
                {
                    AddTextInfo( MaintenanceKit, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK ); 
                    bQuerySuccessFul = true;
                }
            }
            catch( Exception ){ }

            // Every exception type is caught above, so a failed read leaves the pile empty and
            // does not throw.
            if( bQuerySuccessFul )
            {
                ConsumablesPile.addElement( MaintenanceKit );
            }

            // This is set regardless of the outcome, so a failed read is not retried on this
            // instance.
            ConsumablesQueried = true;
        }

        #region Local Methods
        
        //
        // Populates OidsListToQuery with SNMP OperationType.TABLE-GET operations (modeled from QueryCanonTrapTableToner method)
        //
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange( RetrieveOids.QueryCanonTrapTableTonerOids );

            OidsListToQuery.AddRange( RetrieveOids.QueryCanonTrapTableWasteTonerBottleOids );
        }

        #endregion

    }
}
