using System;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    ///    "OJ Pro" "7720" "8720" "Officejet Pro K550" "Officejet Pro K850" "X476" "X576" "X551" "HP Officejet 7610" 
    ///    "x451" "x551" "x555" "x585" "x476dn" "x970" "x570" "HP Officejet Pro 8610" "HP Officejet Pro 8615" "HP Officejet Pro 8625"
    ///    "HP Officejet Pro X451dw" "HP PageWide Pro 452dw" "HP PageWide Pro 452dh" "HP OfficeJet Pro X476dn" "HP OfficeJet Pro X576dw"
    ///    "HP OfficeJet Pro X476dn MFP" "HP OfficeJet Pro X576dw MFP" "HP PageWide Pro 772dn" "HP PageWide Pro 772dw" "HP OfficeJet Pro X970dn MFP"
    ///    "HP OfficeJet Pro X970dw MFP" "HP OfficeJet Pro X970dn" "HP OfficeJet Pro X970dw" "HP OfficeJet Pro X570dw MFP" "HP OfficeJet Pro X570dw" 
    ///    "HP Officejet Pro X451dn" "HP Officejet Pro 8610 AiO" "HP Officejet Pro 8610" "HP OnnetJet Pro 8615" "HP Officejet Pro 8615" "HP Officejet Pro 8610"
    ///    "HP Officejet Pro 8620" "HP Officejet Pro 8125" "HP Officejet 7510 AiO" "HP Officejet 7610" "HP OfficeJet Pro 8630" "HP OfficeJet Pro 8630"
    ///    "HP Officejet Pro 8610 AiO" "HP Officejet Pro 8615 AiO", HP Officejet 7510, HP Officejet 7610, HP Officejet 7612
    /// </summary>
    public class DeviceBucket_49 : SolvoZo
    {
        /// <summary>
        /// Only the base constructor runs here, so OidsListToQuery gets no entries from this class
        /// at construction time.
        /// </summary>
        public DeviceBucket_49(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        ///    Retrieves a printer's page counts.
        ///    The total page count is supplied as "0", with the TrackedInfo attribute element identifying
        ///    the image count as the SOURCE of the page count.
        /// </summary>
		protected internal override void DoPageCountQueries()
		{
			// This runs once per instance. Later calls leave the existing PageCountsPile untouched
			// until PageCountsQueried is reset.
			if ( !PageCountsQueried )
			{
				PageCountsPile = new Pile();
                TrackedInfo		pileElement; 

				// This is the single all-prints total entry. No engine, duplex or color counter is
				// queried for this bucket.
				pileElement = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
													ApplianceDefs.kATTR_ALL,
													ApplianceDefs.kATTR_TOTAL);

                TrackedInfo totalPageCounter = new TrackedInfo();
                // The total is always the literal "0", never a value read from the device.
                // Consumers must follow the source attribute set below to find the real figure.
                totalPageCounter.Value = "0";
                // This attribute marks the image count as the source of the page count, which is
                // why the zero above is not an actual reading.
                totalPageCounter.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_IMAGECOUNT);

                // The counter is attached under the total page count element of the all-prints
                // entry, so only one pile element is ever added.
                pileElement.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, totalPageCounter);
				PageCountsPile.addElement(pileElement);
				
				PageCountsQueried = true;
            }
		}

		/// <summary>
		/// Retreives a printer's toner infos
		///		ie, pain level, toner levels, estimated mono/color job impressions, serial numbers, model numbers...
		/// </summary>
		/// 
		protected internal override void DoTonerInfoQueries()
		{
			// As with page counts, the cartridge set is built only once, and later calls keep the
			// pile from the first run.
			if ( !TonerInfosQueried )
			{
				// There are six cartridge slots. The two light colors are included alongside the
				// usual four, so the pile can hold up to six entries.
				TonerInfoPile = new Pile();
                TrackedInfo blackCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                TrackedInfo lightCyanCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_LIGHT_CYAN);
                TrackedInfo lightMagentaCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_LIGHT_MAGENTA);

                // Each flag is set to true before any query runs, so every cartridge entry is
                // added to the pile even when neither query returns data. That means the pile
                // always ends up with six entries.
                bool addBlackCart = false;
                try
                {
                    addBlackCart = true;
                    // Each query has its own catch so a missing ink level does not stop the
                    // verification info lookup for the same cartridge.
                    try
                    {
                        this.queryInkLevel(blackCart,
                                SnmpDefs.kOID_DJ5500_BLACK_INK_LEVEL,
                                "kOID_DJ5500_BLACK_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        // The index passed here must match the position in bucketLevelOidsToQuery
                        // and the "1".."6" list in PopulateListWithSnmpGetOids: 1 black, 2 cyan, 3
                        // magenta, 4 yellow, 5 light cyan, 6 light magenta.
                        this.RetrieveCartridgeVerificationInfo(blackCart, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                bool addCyanCart = false;
                try
                {
                    addCyanCart = true;
                    try
                    {
                        this.queryInkLevel(cyanCart,
                                SnmpDefs.kOID_DJ5500_CYAN_INK_LEVEL,
                                "kOID_DJ5500_CYAN_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.RetrieveCartridgeVerificationInfo(cyanCart, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool addMagentaCart = false;
                try
                {
                    addMagentaCart = true;
                    try
                    {
                        this.queryInkLevel(magentaCart,
                                SnmpDefs.kOID_DJ5500_MAGENTA_INK_LEVEL,
                                "kOID_DJ5500_MAGENTA_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.RetrieveCartridgeVerificationInfo(magentaCart, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool addYellowCart = false;
                try
                {
                    addYellowCart = true;
                    try
                    {
                        this.queryInkLevel(yellowCart,
                                SnmpDefs.kOID_DJ5500_YELLOW_INK_LEVEL,
                                "kOID_DJ5500_YELLOW_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.RetrieveCartridgeVerificationInfo(yellowCart, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool addLightCyanCart = false;
                try
                {
                    addLightCyanCart = true;
                    try
                    {
                        this.queryInkLevel(lightCyanCart,
                                SnmpDefs.kOID_DJ5500_LIGHT_CYAN_INK_LEVEL,
                                "kOID_DJ5500_LIGHT_CYAN_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.RetrieveCartridgeVerificationInfo(lightCyanCart, "5");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool addLightMagentaCart = false;
                try
                {
                    addLightMagentaCart = true;
                    try
                    {
                        this.queryInkLevel(lightMagentaCart,
                                SnmpDefs.kOID_DJ5500_LIGHT_MAGENTA_INK_LEVEL,
                                "kOID_DJ5500_LIGHT_MAGENTA_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.RetrieveCartridgeVerificationInfo(lightMagentaCart, "6");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Entries are added in slot order, black first through light magenta, after all
                // queries have run. Consumers that read by position see that fixed order.
                if (addBlackCart)
                {
                    TonerInfoPile.addElement(blackCart);
                }

                if (addCyanCart)
                {
                    TonerInfoPile.addElement(cyanCart);
                }

                if (addMagentaCart)
                {
                    TonerInfoPile.addElement(magentaCart);
                }

                if (addYellowCart)
                {
                    TonerInfoPile.addElement(yellowCart);
                }

                if (addLightCyanCart)
                {
                    TonerInfoPile.addElement(lightCyanCart);
                }

                if (addLightMagentaCart)
                {
                    TonerInfoPile.addElement(lightMagentaCart);
                }
				
				TonerInfosQueried = true;
			}
        }

        /// <summary>
        /// The order of this array is black, cyan, magenta, yellow, light cyan, light magenta. It
        /// matches the cartridge indices used for verification info.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_DJ5500_BLACK_INK_LEVEL,
            SnmpDefs.kOID_DJ5500_CYAN_INK_LEVEL,
            SnmpDefs.kOID_DJ5500_MAGENTA_INK_LEVEL,
            SnmpDefs.kOID_DJ5500_YELLOW_INK_LEVEL,
            SnmpDefs.kOID_DJ5500_LIGHT_CYAN_INK_LEVEL,
            SnmpDefs.kOID_DJ5500_LIGHT_MAGENTA_INK_LEVEL
        };

        /// <summary>
        /// This method registers the six ink level OIDs as plain gets, then the verification info
        /// OIDs for indices 1 to 6. Adding a slot means extending both the array and this list.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("5"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("6"));
        }

    }
}
