/*
 * Maps printer identifiers to device support bucket names of the form "DeviceBucket_N", either
 * from a numeric bucket number or from a reported model name, and reports whether the result falls
 * in the Canon or Sharp group. A lazily created singleton exposes the two conversion methods,
 * while all lookup data sits in three static dictionaries: an HP table, a Canon table and a Sharp
 * table. These tables are filled once when the class is first used and are only read afterwards.
 * Number conversion builds the name directly from the number and sets the flags from fixed numeric
 * ranges. Model conversion uppercases the name and tries the HP, Canon and Sharp tables in that
 * order, stopping at the first hit. In the tables shown, HP buckets run from 2 to 81, Canon from
 * 3001 to 3003 and Sharp from 4001 to 4002, so both methods set the same flags for the same
 * bucket.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using System;
    using System.Collections.Generic;

    using EapNetworkLib;

    /// <summary>
    ///     Maps device models and bucket numbers to their device support bucket names.
    /// </summary>
    public class DeviceSupportFile
    {
        /// <summary>
        /// Holds the single shared object. It stays null until the Instance getter first runs and
        /// is never reset afterwards, so every later caller receives the same reference. The object
        /// has no fields of its own: both conversion methods read only their arguments and the
        /// static tables, so this instance serves purely as the entry point to those lookups.
        /// Replacing or clearing it would change nothing about the results, because the tables live
        /// on the type and not on the object.
        /// </summary>
        private static DeviceSupportFile instance;

        #region [Singleton Init]

        /// <summary>
        /// Because the constructor is private, only the Instance getter inside this class can
        /// create an object, so outside code must go through Instance rather than new. The body is
        /// empty because there is nothing per instance to set up. The three tables are static field
        /// initializers, which run once when the type is initialized, not each time an object is
        /// built. Any error in them, such as a duplicate key, therefore surfaces on first use of
        /// the type and not here.
        /// </summary>
        private DeviceSupportFile() { }

        #endregion [Singleton Init]

        /// <summary>
        ///     Gets the DeviceSupportFile singleton instance.
        /// </summary>
        /// <value>
        ///     The instance once initialized.
        /// </value>
        public static DeviceSupportFile Instance
        {
            // The null-coalescing assignment creates the object on the first read and stores it in
            // the field, so the same reference is returned on every read after that. For example,
            // the first access to Instance finds the field null, constructs the object, stores it
            // and returns it; a second access finds the field set and returns that stored
            // reference without constructing anything. Callers can therefore cache the returned
            // value or read Instance each time with the same effect.
            get { return instance ?? (instance = new DeviceSupportFile()); }
        }

        /// <summary>
        /// Contains all the HP model -> Bucket mappings.  Used by ConvertModelToBucketName.
        /// </summary>
        internal static readonly Dictionary<string, string> ModelToBuckets = new Dictionary<string, string>
        {
            { "HP MOPIER 240", "DeviceBucket_2" },
            { "HP MOPIER 320", "DeviceBucket_2" },
            { "HP LASERJET 4100 SERIES", "DeviceBucket_3" },
            { "HP LASERJET 4100TN", "DeviceBucket_3" },
            { "HP LASERJET 9000 SERIES", "DeviceBucket_3" },
            { "HP LASERJET 3020", "DeviceBucket_4" },
            { "HP LASERJET 3052", "DeviceBucket_4" },
            { "HP LASERJET 3300/3310/3320", "DeviceBucket_4" },
            { "HP COLOR LASERJET 4500", "DeviceBucket_5" },
            { "HP COLOR LASERJET 8500", "DeviceBucket_5" },
            { "HP COLOR LASERJET 4550", "DeviceBucket_6" },
            { "HP LASERJET 1200", "DeviceBucket_7" },
            { "HP LASERJET 1010", "DeviceBucket_7" },
            { "HP LASERJET 1012", "DeviceBucket_7" },
            { "HP LASERJET 1015", "DeviceBucket_7" },
            { "HP LASERJET 1150", "DeviceBucket_7" },
            { "HP LASERJET 2100 SERIES", "DeviceBucket_7" },
            { "HP LASERJET 6P", "DeviceBucket_7" },
            { "HP LASERJET 1220", "DeviceBucket_8" },
            { "HP LASERJET 3200", "DeviceBucket_8" },
            { "HP LASERJET 3200M", "DeviceBucket_8" },
            { "DESKJET 1220C", "DeviceBucket_9" },
            { "DESKJET 350C", "DeviceBucket_9" },
            { "DESKJET 3820", "DeviceBucket_9" },
            { "DESKJET 690C", "DeviceBucket_9" },
            { "DESKJET 840C", "DeviceBucket_9" },
            { "DESKJET 850C", "DeviceBucket_9" },
            { "DESKJET 895C", "DeviceBucket_9" },
            { "DESKJET 930C", "DeviceBucket_9" },
            { "DESKJET 935C", "DeviceBucket_9" },
            { "DESKJET 950C", "DeviceBucket_9" },
            { "DESKJET 960C", "DeviceBucket_9" },
            { "DESKJET 970C", "DeviceBucket_9" },
            { "DESKJET 980C", "DeviceBucket_9" },
            { "DESKJET 990C", "DeviceBucket_9" },
            { "HP LASERJET 4V", "DeviceBucket_9" },
            { "HP LASERJET 4MV", "DeviceBucket_9" },
            { "OFFICEJET", "DeviceBucket_9" },
            { "OFFICEJET 720", "DeviceBucket_9" },
            { "OFFICEJET G SERIES", "DeviceBucket_9" },
            { "OFFICEJET K SERIES", "DeviceBucket_9" },
            { "OFFICEJET PRO 1170C SERIES", "DeviceBucket_9" },
            { "OFFICEJET PRO 8610", "DeviceBucket_9" },
            { "OFFICEJET PRO 8620", "DeviceBucket_9" },
            { "OFFICEJET PRO 8630", "DeviceBucket_9" },
            { "OFFICEJET R40", "DeviceBucket_9" },
            { "OFFICEJET R60", "DeviceBucket_9" },
            { "OFFICEJET R80", "DeviceBucket_9" },
            { "OFFICEJET R80XI", "DeviceBucket_9" },
            { "OFFICEJET T45", "DeviceBucket_9" },
            { "OFFICEJET V SERIES", "DeviceBucket_9" },
            { "DESKJET 1600C", "DeviceBucket_10" },
            { "DESKJET 1600CM", "DeviceBucket_10" },
            { "HP BUSINESS INKJET 2200", "DeviceBucket_11" },
            { "HP BUSINESS INKJET 2230", "DeviceBucket_11" },
            { "HP BUSINESS INKJET 2250", "DeviceBucket_11" },
            { "HP BUSINESS INKJET 2280", "DeviceBucket_11" },
            { "HP LASERJET CP1025NW", "DeviceBucket_11" },
            { "HP LASERJET 4100 MFP", "DeviceBucket_12" },
            { "HP LASERJET 3015", "DeviceBucket_13" },
            { "HP LASERJET 3030", "DeviceBucket_13" },
            { "HP LASERJET 3050", "DeviceBucket_13" },
            { "HP LASERJET 3055", "DeviceBucket_13" },
            { "HP LASERJET 3330", "DeviceBucket_13" },
            { "HP LASERJET 3380", "DeviceBucket_13" },
            { "HP LASERJET 4050 SERIES", "DeviceBucket_14" },
            { "HP LASERJET 8100 SERIES", "DeviceBucket_14" },
            { "HP LASERJET 8150 SERIES", "DeviceBucket_14" },
            { "HP COLOR LASERJET 4600", "DeviceBucket_15" },
            { "HP COLOR LASERJET 4600N", "DeviceBucket_15" },
            { "HP COLOR LASERJET 4600DN", "DeviceBucket_15" },
            { "HP COLOR LASERJET 4600DTN", "DeviceBucket_15" },
            { "HP COLOR LASERJET 5500", "DeviceBucket_15" },
            { "HP BUSINESS INKJET 3000", "DeviceBucket_16" },
            { "HP COLOR LASERJET 2500", "DeviceBucket_17" },
            { "HP LASERJET 2200", "DeviceBucket_18" },
            { "HP LASERJET 4200", "DeviceBucket_18" },
            { "HP LASERJET 4200L", "DeviceBucket_18" },
            { "HP LASERJET 4200DTN", "DeviceBucket_18" },
            { "HP LASERJET 4200N", "DeviceBucket_18" },
            { "HP LASERJET 4200TN", "DeviceBucket_18" },
            { "HP LASERJET 4300", "DeviceBucket_18" },
            { "HP LASERJET 4300N", "DeviceBucket_18" },
            { "HP LASERJET 4300TN", "DeviceBucket_18" },
            { "HP LASERJET 4300DTN", "DeviceBucket_18" },
            { "HP LASERJET 9040", "DeviceBucket_18" },
            { "HP LASERJET 9050", "DeviceBucket_18" },
            { "HP LASERJET 9050N", "DeviceBucket_18" },
            { "HP LASERJET 4250", "DeviceBucket_18" },
            { "HP LASERJET 4250N", "DeviceBucket_18" },
            { "HP LASERJET 4250TN", "DeviceBucket_18" },
            { "HP LASERJET 4250DTN", "DeviceBucket_18" },
            { "HP LASERJET 4350", "DeviceBucket_18" },
            { "HP LASERJET 4350N", "DeviceBucket_18" },
            { "HP LASERJET 4350TN", "DeviceBucket_18" },
            { "HP LASERJET 4350DTN", "DeviceBucket_18" },
            { "HP LASERJET 5100 SERIES", "DeviceBucket_19" },
            { "HP LASERJET 2300 SERIES", "DeviceBucket_20" },
            { "HP LASERJET 2300L", "DeviceBucket_20" },
            { "HP LASERJET 1160 SERIES", "DeviceBucket_21" },
            { "HP LASERJET 1300", "DeviceBucket_21" },
            { "HP LASERJET 1300N", "DeviceBucket_21" },
            { "HP LASERJET 4000 SERIES", "DeviceBucket_22" },
            { "HP LASERJET 5000 SERIES", "DeviceBucket_22" },
            { "HP LASERJET 8000 SERIES", "DeviceBucket_22" },
            { "HP LASERJET 5", "DeviceBucket_23" },
            { "HP LASERJET 5M", "DeviceBucket_23" },
            { "HP 2000C", "DeviceBucket_24" },
            { "HP 2500C SERIES", "DeviceBucket_24" },
            { "HP BUSINESS INKJET 1200", "DeviceBucket_24" },
            { "OFFICEJET 9100 SERIES", "DeviceBucket_24" },
            { "HP COLOR LASERJET 8550", "DeviceBucket_25" },
            { "HP COLOR LASERJET 9500", "DeviceBucket_26" },
            { "HP COLOR LASERJET 9500N", "DeviceBucket_26" },
            { "HP LASERJET 9055MFP", "DeviceBucket_27" },
            { "HP LASERJET 9065MFP", "DeviceBucket_27" },
            { "HP 9085MFP", "DeviceBucket_28" },
            { "HP COLOR LASERJET 3700", "DeviceBucket_29" },
            { "HP COLOR LASERJET 3500", "DeviceBucket_30" },
            { "HP COLOR LASERJET 3550", "DeviceBucket_30" },
            { "HP BUSINESS INKJET 1000", "DeviceBucket_31" },
            { "HP BUSINESS INKJET 1100", "DeviceBucket_31" },
            { "HP BUSINESS INKJET 2600", "DeviceBucket_32" },
            { "HP COLOR 9850MFP", "DeviceBucket_33" },
            { "HP COLOR LASERJET 4610", "DeviceBucket_34" },
            { "HP COLOR LASERJET 4650", "DeviceBucket_34" },
            { "HP COLOR LASERJET 4700", "DeviceBucket_34" },
            { "HP COLOR LASERJET 4700N", "DeviceBucket_34" },
            { "HP COLOR LASERJET 4700DN", "DeviceBucket_34" },
            { "HP COLOR LASERJET 4700DTN", "DeviceBucket_34" },
            { "HP COLOR LASERJET 5550", "DeviceBucket_34" },
            { "HP COLOR LASERJET 5550N", "DeviceBucket_34" },
            { "HP COLOR LASERJET 5550DN", "DeviceBucket_34" },
            { "HP COLOR LASERJET 5550DTN", "DeviceBucket_34" },
            { "HP COLOR LASERJET CP4005", "DeviceBucket_34" },
            { "HP COLOR LASERJET CP4005N", "DeviceBucket_34" },
            { "HP COLOR LASERJET 2550 SERIES", "DeviceBucket_35" },
            { "HP DESIGNJET 4000", "DeviceBucket_36" },
            { "HP DESIGNJET 4000PS", "DeviceBucket_36" },
            { "HP LASERJET 1320 SERIES", "DeviceBucket_37" },
            { "HP LASERJET 2410", "DeviceBucket_38" },
            { "HP LASERJET 2420", "DeviceBucket_38" },
            { "HP LASERJET 2430", "DeviceBucket_38" },
            { "HP LASERJET 2430DTN", "DeviceBucket_38" },
            { "HP LASERJET 2430N", "DeviceBucket_38" },
            { "HP LASERJET 2430TN", "DeviceBucket_38" },
            { "HP LASERJET P3005", "DeviceBucket_38" },
            { "HP LASERJET P3005N", "DeviceBucket_38" },
            { "HP LASERJET P3005D", "DeviceBucket_38" },
            { "HP LASERJET P3005DN", "DeviceBucket_38" },
            { "HP LASERJET P3005X", "DeviceBucket_38" },
            { "HP LASERJET 4345 MFP", "DeviceBucket_39" },
            { "HP LASERJET 4345X MFP", "DeviceBucket_39" },
            { "HP LASERJET 4345XS MFP", "DeviceBucket_39" },
            { "HP LASERJET M4345 MFP", "DeviceBucket_39" },
            { "HP LASERJET M4345X MFP", "DeviceBucket_39" },
            { "HP LASERJET M4345XS MFP", "DeviceBucket_39" },
            { "HP LASERJET M5025 MFP", "DeviceBucket_39" },
            { "HP LASERJET M5035 MFP", "DeviceBucket_39" },
            { "HP LASERJET M5035X MFP", "DeviceBucket_39" },
            { "HP LASERJET M5035XS MFP", "DeviceBucket_39" },
            { "HP COLOR LASERJET 9500 MFP", "DeviceBucket_40" },
            { "HP LASERJET 9040 MFP", "DeviceBucket_41" },
            { "HP LASERJET 9050 MFP", "DeviceBucket_41" },
            { "HP LASERJET 9000 MFP", "DeviceBucket_42" },
            { "HP LASERJET 9000L MFP", "DeviceBucket_42" },
            { "HP BUSINESS INKJET 2800", "DeviceBucket_43" },
            { "HP BUSINESS INKJET 2300", "DeviceBucket_44" },
            { "HP LASERJET 4240", "DeviceBucket_45" },
            { "DESKJET 1280", "DeviceBucket_46" },
            { "OFFICEJET 7210", "DeviceBucket_46" },
            { "OFFICEJET 7410", "DeviceBucket_46" },
            { "OFFICEJET 7410XI", "DeviceBucket_46" },
            { "HP COLOR LASERJET 2820", "DeviceBucket_47" },
            { "HP COLOR LASERJET 2840", "DeviceBucket_47" },
            { "HP LASERJET 100 COLORMFP M175NW", "DeviceBucket_47" },
            { "HP COLOR LASERJET 4730MFP", "DeviceBucket_48" },
            { "HP COLOR LASERJET CM4730 MFP", "DeviceBucket_48" },
            { "DESIGNJET 5500", "DeviceBucket_49" },
            { "DESIGNJET 5500PS", "DeviceBucket_49" },
            { "DESIGNJET 5100", "DeviceBucket_49" },
            { "HP COLOR LASERJET 3000", "DeviceBucket_50" },
            { "HP COLOR LASERJET 3000N", "DeviceBucket_50" },
            { "HP COLOR LASERJET 3800", "DeviceBucket_50" },
            { "HP COLOR LASERJET CP3505", "DeviceBucket_50" },
            { "HP COLOR LASERJET CP3505N", "DeviceBucket_50" },
            { "HP COLOR LASERJET CP3505DN", "DeviceBucket_50" },
            { "HP COLOR LASERJET CP3505X", "DeviceBucket_50" },
            { "HP COLOR LASERJET 3600", "DeviceBucket_51" },
            { "HP LASERJET 5SI", "DeviceBucket_52" },
            { "HP COLOR LASERJET 1500", "DeviceBucket_53" },
            { "HP DESIGNJET 4500", "DeviceBucket_54" },
            { "HP DESIGNJET 4500MFP", "DeviceBucket_54" },
            { "HP DESIGNJET 4500PS", "DeviceBucket_54" },
            { "DESKJET 5600", "DeviceBucket_55" },
            { "HP COLOR INKJET CP1700", "DeviceBucket_56" },
            { "HP COLOR LASERJET 2605", "DeviceBucket_57" },
            { "HP COLOR LASERJET 2605DN", "DeviceBucket_57" },
            { "HP COLOR LASERJET 2605DTN", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2024", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2024N", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2024DN", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2025", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2025N", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2025DN", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2026", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2026N", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2026DN", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2027", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2027N", "DeviceBucket_57" },
            { "HP COLOR LASERJET CP2027DN", "DeviceBucket_57" },
            { "HP LASERJET 3390", "DeviceBucket_58" },
            { "HP LASERJET M1522N MFP", "DeviceBucket_58" },
            { "HP LASERJET M1522NF MFP", "DeviceBucket_58" },
            { "HP LASERJET M2727NF MFP", "DeviceBucket_58" },
            { "HP LASERJET 5200", "DeviceBucket_59" },
            { "HP LASERJET 5200L", "DeviceBucket_59" },
            { "OFFICEJET PRO K850", "DeviceBucket_60" },
            { "HP OFFICEJET PRO K550", "DeviceBucket_61" },
            { "HP COLOR LASERJET 2700N", "DeviceBucket_62" },
            { "HP COLOR LASERJET CP1515N", "DeviceBucket_62" },
            { "HP COLOR LASERJET CP1518NI", "DeviceBucket_62" },
            { "HP LASERJET CP1525N", "DeviceBucket_62" },
            { "HP LASERJET CP1525NW", "DeviceBucket_62" },
            { "HP COLOR LASERJET CM1017", "DeviceBucket_63" },
            { "HP COLOR LASERJET CM1312CI MFP", "DeviceBucket_63" },
            { "HP COLOR LASERJET CM1312EI MFP", "DeviceBucket_63" },
            { "HP COLOR LASERJET CM1312NFI MFP", "DeviceBucket_63" },
            { "HP COLOR LASERJET CM1312WI MFP", "DeviceBucket_63" },
            { "HP LASERJET CM1415FNW", "DeviceBucket_63" },
            { "HP LASERJET P1505N", "DeviceBucket_64" },
            { "HP LASERJET P2015 SERIES", "DeviceBucket_64" },
            { "HP LASERJET P2035", "DeviceBucket_64" },
            { "HP LASERJET P2035N", "DeviceBucket_64" },
            { "HP LASERJET P2053DN", "DeviceBucket_64" },
            { "HP LASERJET P2053X", "DeviceBucket_64" },
            { "HP LASERJET P2054DN", "DeviceBucket_64" },
            { "HP LASERJET P2054X", "DeviceBucket_64" },
            { "HP LASERJET P2055DN", "DeviceBucket_64" },
            { "HP LASERJET P2055X", "DeviceBucket_64" },
            { "HP LASERJET P2056DN", "DeviceBucket_64" },
            { "HP LASERJET P2056X", "DeviceBucket_64" },
            { "HP LASERJET P2057DN", "DeviceBucket_64" },
            { "HP LASERJET P2057X", "DeviceBucket_64" },
            { "HP LASERJET PROFESSIONAL M1212NF MFP", "DeviceBucket_64" },
            { "HP LASERJET PROFESSIONAL M1217NFW MFP", "DeviceBucket_64" },
            { "HP LASERJET PROFESSIONAL P1606DN", "DeviceBucket_64" },
            { "HP LASERJET M3027 MFP", "DeviceBucket_65" },
            { "HP LASERJET M3035 MFP", "DeviceBucket_65" },
            { "HP LASERJET M3035XS MFP", "DeviceBucket_65" },
            { "HP CM8050 COLOR MFP", "DeviceBucket_66" },
            { "HP CM8060 COLOR MFP", "DeviceBucket_66" },
            { "HP DESIGNJET 4020", "DeviceBucket_67" },
            { "HP DESIGNJET 4020PS", "DeviceBucket_67" },
            { "HP DESIGNJET 4520", "DeviceBucket_67" },
            { "HP DESIGNJET 4520MFP", "DeviceBucket_67" },
            { "HP DESIGNJET 4520PS", "DeviceBucket_67" },
            { "HP DESIGNJET D5800", "DeviceBucket_67" },
            { "HP DESIGNJET D5800PS", "DeviceBucket_67" },
            { "HP DESIGNJET L26500 61IN", "DeviceBucket_67" },
            { "HP DESIGNJET L28500 104IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1100", "DeviceBucket_67" },
            { "HP DESIGNJET T1100 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1100PS 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1100 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1100PS 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1120 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1120PS 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1120 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1120PS 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T1200", "DeviceBucket_67" },
            { "HP DESIGNJET T1200 HD", "DeviceBucket_67" },
            { "HP DESIGNJET T1200 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T1300", "DeviceBucket_67" },
            { "HP DESIGNJET T1300 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T1500", "DeviceBucket_67" },
            { "HP DESIGNJET T1500 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T1530", "DeviceBucket_67" },
            { "HP DESIGNJET T1530 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T1530 POSTSCRIPT ENCRYPTED", "DeviceBucket_67" },
            { "HP DESIGNJET T2300", "DeviceBucket_67" },
            { "HP DESIGNJET T2300 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T2500", "DeviceBucket_67" },
            { "HP DESIGNJET T2500 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T3500", "DeviceBucket_67" },
            { "HP DESIGNJET T3500PS", "DeviceBucket_67" },
            { "HP DESIGNJET T2530", "DeviceBucket_67" },
            { "HP DESIGNJET T2530 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T610 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T610 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T620 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T620 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T770", "DeviceBucket_67" },
            { "HP DESIGNJET T770 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T770 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T770PS 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T7100", "DeviceBucket_67" },
            { "HP DESIGNJET T7100 MONOCHROME", "DeviceBucket_67" },
            { "HP DESIGNJET T7100PS", "DeviceBucket_67" },
            { "HP DESIGNJET T7100PS MONOCHROME", "DeviceBucket_67" },
            { "HP DESIGNJET T7200", "DeviceBucket_67" },
            { "HP DESIGNJET T7200PS", "DeviceBucket_67" },
            { "HP DESIGNJET T790", "DeviceBucket_67" },
            { "HP DESIGNJET T790 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T790 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T790PS 24IN", "DeviceBucket_67" },
            { "HP DESIGNJET T790PS 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T795 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T795", "DeviceBucket_67" },
            { "HP DESIGNJET T795 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T795PS 44IN", "DeviceBucket_67" },
            { "HP DESIGNJET T920", "DeviceBucket_67" },
            { "HP DESIGNJET T920 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T930", "DeviceBucket_67" },
            { "HP DESIGNJET T930 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET T930 POSTSCRIPT ENCRYPTED", "DeviceBucket_67" },
            { "HP DESIGNJET Z2100 24IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z2100 44IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z2600 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET Z2600", "DeviceBucket_67" },
            { "HP DESIGNJET Z3100", "DeviceBucket_67" },
            { "HP DESIGNJET Z3100 24IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z3100 44IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z3100PS 24IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z3100PS 44IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z3200 24IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z3200 44IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z3200PS 24IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z3200PS 44IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z5200", "DeviceBucket_67" },
            { "HP DESIGNJET Z5200 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET Z5400", "DeviceBucket_67" },
            { "HP DESIGNJET Z5400 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET Z5600 POSTSCRIPT", "DeviceBucket_67" },
            { "HP DESIGNJET Z5600", "DeviceBucket_67" },
            { "HP DESIGNJET Z6100", "DeviceBucket_67" },
            { "HP DESIGNJET Z6100PS 42IN", "DeviceBucket_67" },
            { "HP DESIGNJET Z6100PS 60IN", "DeviceBucket_67" },
            { "HP DESIGNJET Z6100 42IN", "DeviceBucket_67" },
            { "HP DESIGNJET Z6100 60IN", "DeviceBucket_67" },
            { "HP DESIGNJET Z6200 42IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z6200PS 42IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z6200 60IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z6200PS 60IN PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z6600", "DeviceBucket_67" },
            { "HP DESIGNJET Z6600PS", "DeviceBucket_67" },
            { "HP DESIGNJET Z6610PS 60IN", "DeviceBucket_67" },
            { "HP DESIGNJET Z6610 60IN", "DeviceBucket_67" },
            { "HP DESIGNJET Z6800", "DeviceBucket_67" },
            { "HP DESIGNJET Z6800 PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z6800PS PHOTO", "DeviceBucket_67" },
            { "HP DESIGNJET Z6810PS 42IN", "DeviceBucket_81" },
            { "HP DESIGNJET Z6810 42IN", "DeviceBucket_81" },
            { "HP DESIGNJET Z6810PS 60IN", "DeviceBucket_81" },
            { "HP DESIGNJET Z6810 60IN", "DeviceBucket_81" },
            { "HP COLOR LASERJET CP6015", "DeviceBucket_68" },
            { "HP COLOR LASERJET CM6030 MFP", "DeviceBucket_69" },
            { "HP COLOR LASERJET CM6030F MFP", "DeviceBucket_69" },
            { "HP COLOR LASERJET CM6040 MFP", "DeviceBucket_69" },
            { "HP COLOR LASERJET CM6040F MFP", "DeviceBucket_69" },
            { "HP LASERJET M9040 MFP", "DeviceBucket_70" },
            { "HP LASERJET M9050 MFP", "DeviceBucket_70" },
            { "HP LASERJET P4015", "DeviceBucket_71" },
            { "HP LASERJET P4015DN", "DeviceBucket_71" },
            { "HP LASERJET P4015N", "DeviceBucket_71" },
            { "HP LASERJET P4015TN", "DeviceBucket_71" },
            { "HP LASERJET P4014", "DeviceBucket_71" },
            { "HP LASERJET P4515", "DeviceBucket_71" },
            { "HP LASERJET P4515N", "DeviceBucket_71" },
            { "HP LASERJET P4515TN", "DeviceBucket_71" },
            { "HP LASERJET P4515X", "DeviceBucket_71" },
            { "OFFICEJET PRO K5400", "DeviceBucket_72" },
            { "OFFICEJET PRO L7580", "DeviceBucket_72" },
            { "OFFICEJET PRO L7590", "DeviceBucket_72" },
            { "OFFICEJET PRO L7680", "DeviceBucket_72" },
            { "OFFICEJET PRO L7780", "DeviceBucket_72" },
            { "HP COLOR LASERJET CM2320CB MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320CBB MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320CI MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320EB MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320EI MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320EBB MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320FXI MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320N MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320NF MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320WB MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320WBB MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CM2320WI MFP", "DeviceBucket_73" },
            { "HP COLOR LASERJET CP3525", "DeviceBucket_74" },
            { "HP COLOR LASERJET CP3525N", "DeviceBucket_74" },
            { "HP COLOR LASERJET CP3525DN", "DeviceBucket_74" },
            { "HP COLOR LASERJET CM3530 MFP", "DeviceBucket_75" },
            { "OFFICEJET 6500 E709A", "DeviceBucket_76" },
            { "OFFICEJET 6500 E709N", "DeviceBucket_76" },
            { "OFFICEJET 6000 E609A", "DeviceBucket_76" },
            { "OFFICEJET 6000 E609N", "DeviceBucket_76" },
            { "HP LASERJET P3010 SERIES", "DeviceBucket_77" },
            { "OFFICEJET PRO 8000 A809", "DeviceBucket_78" },
            { "OFFICEJET PRO 8500 A909A", "DeviceBucket_78" },
            { "OFFICEJET PRO 8500 A909G", "DeviceBucket_78" },
            { "OFFICEJET PRO 8500 A909N", "DeviceBucket_78" },
            { "OFFICEJET PRO K8600", "DeviceBucket_78" },
            { "HP COLOR LASERJET CP5225DN", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5221", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5221N", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5221DN", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5223", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5223N", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5223DN", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5225", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5225N", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5227", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5227N", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5227DN", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5229", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5229N", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP5229DN", "DeviceBucket_79" },
            { "HP COLOR LASERJET CP4020 SERIES", "DeviceBucket_80" },
            { "HP COLOR LASERJET CP4520 SERIES", "DeviceBucket_80" }
        };

        /// <summary>
        /// Contains all the CANON model -> Bucket mappings.  Used by ConvertModelToBucketName.
        /// </summary>
        internal static readonly Dictionary<string, string> CanonModelToBuckets = new Dictionary<string, string>
        {
            { "IR-ADV 4025", "DeviceBucket_3001" },
            { "IR-ADV 4035", "DeviceBucket_3001" },
            { "IR-ADV 4045", "DeviceBucket_3001" },
            { "IR-ADV 4051", "DeviceBucket_3001" },
            { "IR-ADV 4745", "DeviceBucket_3001" },
            { "IR-ADV 6055", "DeviceBucket_3001" },
            { "IR-ADV 6055-U1", "DeviceBucket_3001" },
            { "IR-ADV 6065", "DeviceBucket_3001" },
            { "IR-ADV 6065-U1", "DeviceBucket_3001" },
            { "IR-ADV 6075", "DeviceBucket_3001" },
            { "IR-ADV 6075-U1", "DeviceBucket_3001" },
            { "IR-ADV 6255", "DeviceBucket_3001" },
            { "IR-ADV 6255-U2", "DeviceBucket_3001" },
            { "IR-ADV 6265", "DeviceBucket_3001" },
            { "IR-ADV 6265-U2", "DeviceBucket_3001" },
            { "IR-ADV 6275", "DeviceBucket_3001" },
            { "IR-ADV 6275-U2", "DeviceBucket_3001" },
            { "IR-ADV 6555 III", "DeviceBucket_3001" },
            { "IR-ADV 6555 III-Y3", "DeviceBucket_3001" },
            { "IR-ADV 6555", "DeviceBucket_3001" },
            { "IR-ADV 6555-Y1", "DeviceBucket_3001" },
            { "IR-ADV 6555-Y2", "DeviceBucket_3001" },
            { "IR-ADV 6555-Y3", "DeviceBucket_3001" },
            { "IR-ADV 6555I", "DeviceBucket_3001" },
            { "IR-ADV 6555I-2", "DeviceBucket_3001" },
            { "IR-ADV 6555I-2-Y2", "DeviceBucket_3001" },
            { "IR-ADV 6555IP-2", "DeviceBucket_3001" },
            { "IR-ADV 6565 III", "DeviceBucket_3001" },
            { "IR-ADV 6565 III-Y3", "DeviceBucket_3001" },
            { "IR-ADV 6565", "DeviceBucket_3001" },
            { "IR-ADV 6565-Y1", "DeviceBucket_3001" },
            { "IR-ADV 6565-Y2", "DeviceBucket_3001" },
            { "IR-ADV 6565-Y3", "DeviceBucket_3001" },
            { "IR-ADV 6565I", "DeviceBucket_3001" },
            { "IR-ADV 6565I-2", "DeviceBucket_3001" },
            { "IR-ADV 6565I-2-Y2", "DeviceBucket_3001" },
            { "IR-ADV 6575 III", "DeviceBucket_3001" },
            { "IR-ADV 6575 III-Y3", "DeviceBucket_3001" },
            { "IR-ADV 6575", "DeviceBucket_3001" },
            { "IR-ADV 6575-Y1", "DeviceBucket_3001" },
            { "IR-ADV 6575-Y2", "DeviceBucket_3001" },
            { "IR-ADV 6575-Y3", "DeviceBucket_3001" },
            { "IR-ADV 6575I", "DeviceBucket_3001" },
            { "IR-ADV 6575I-2", "DeviceBucket_3001" },
            { "IR-ADV 6575I-2-Y2", "DeviceBucket_3001" },
            { "IR-ADV 6780", "DeviceBucket_3001" },
            { "IR-ADV 8085", "DeviceBucket_3001" },
            { "IR-ADV 8085-U1", "DeviceBucket_3001" },
            { "IR-ADV 8095", "DeviceBucket_3001" },
            { "IR-ADV 8095-U1", "DeviceBucket_3001" },
            { "IR-ADV 8105", "DeviceBucket_3001" },
            { "IR-ADV 8105-U1", "DeviceBucket_3001" },
            { "IR-ADV 8205", "DeviceBucket_3001" },
            { "IR-ADV 8205-U2", "DeviceBucket_3001" },
            { "IR-ADV 8285", "DeviceBucket_3001" },
            { "IR-ADV 8285-U2", "DeviceBucket_3001" },
            { "IR-ADV 8295", "DeviceBucket_3001" },
            { "IR-ADV 8295-U2", "DeviceBucket_3001" },
            { "IR-ADV 8505 III", "DeviceBucket_3001" },
            { "IR-ADV 8505 III-Y3", "DeviceBucket_3001" },
            { "IR-ADV 8505", "DeviceBucket_3001" },
            { "IR-ADV 8505-2", "DeviceBucket_3001" },
            { "IR-ADV 8505-Y1", "DeviceBucket_3001" },
            { "IR-ADV 8505-Y2", "DeviceBucket_3001" },
            { "IR-ADV 8505-Y3", "DeviceBucket_3001" },
            { "IR-ADV 8505I", "DeviceBucket_3001" },
            { "IR-ADV 8505I-2", "DeviceBucket_3001" },
            { "IR-ADV 8505I-2-Y2", "DeviceBucket_3001" },
            { "IR-ADV 8505P-2", "DeviceBucket_3001" },
            { "IR-ADV 8585 III", "DeviceBucket_3001" },
            { "IR-ADV 8585 III-Y3", "DeviceBucket_3001" },
            { "IR-ADV 8585", "DeviceBucket_3001" },
            { "IR-ADV 8585-Y1", "DeviceBucket_3001" },
            { "IR-ADV 8585-Y2", "DeviceBucket_3001" },
            { "IR-ADV 8585-Y3", "DeviceBucket_3001" },
            { "IR-ADV 8585I", "DeviceBucket_3001" },
            { "IR-ADV 8585I-2", "DeviceBucket_3001" },
            { "IR-ADV 8585I-2-Y2", "DeviceBucket_3001" },
            { "IR-ADV 8595 III", "DeviceBucket_3001" },
            { "IR-ADV 8595 III-Y3", "DeviceBucket_3001" },
            { "IR-ADV 8595", "DeviceBucket_3001" },
            { "IR-ADV 8595-Y1", "DeviceBucket_3001" },
            { "IR-ADV 8595-Y2", "DeviceBucket_3001" },
            { "IR-ADV 8595-Y3", "DeviceBucket_3001" },
            { "IR-ADV 8595I", "DeviceBucket_3001" },
            { "IR-ADV 8595I-2", "DeviceBucket_3001" },
            { "IR-ADV 8595I-2-Y2", "DeviceBucket_3001" },
            { "IR-ADV 8705", "DeviceBucket_3001" },
            { "IR-ADV 8705-Y3", "DeviceBucket_3001" },
            { "IR3225", "DeviceBucket_3001" },
            { "IR3230", "DeviceBucket_3001" },
            { "IR3235", "DeviceBucket_3001" },
            { "IR3245", "DeviceBucket_3001" },
            { "IMAGERUNNER ADVANCE C7270", "DeviceBucket_3002" },
            { "IMAGERUNNER ADVANCE C9280 PRO", "DeviceBucket_3002" },
            { "IMAGERUNNER ADVANCE C92870 PRO", "DeviceBucket_3002" },
            { "IR-ADV C5030", "DeviceBucket_3002" },
            { "IR-ADV C5030-B1", "DeviceBucket_3002" },
            { "IR-ADV C5035", "DeviceBucket_3002" },
            { "IR-ADV C5035-B1", "DeviceBucket_3002" },
            { "IR-ADV C5045", "DeviceBucket_3002" },
            { "IR-ADV C5045-B1", "DeviceBucket_3002" },
            { "IR-ADV C5051", "DeviceBucket_3002" },
            { "IR-ADV C5051-B1", "DeviceBucket_3002" },
            { "IR-ADV C5051-GX300", "DeviceBucket_3002" },
            { "IR-ADV C5235", "DeviceBucket_3002" },
            { "IR-ADV C5235-B2", "DeviceBucket_3002" },
            { "IR-ADV C5240", "DeviceBucket_3002" },
            { "IR-ADV C5240-B2", "DeviceBucket_3002" },
            { "IR-ADV C5250", "DeviceBucket_3002" },
            { "IR-ADV C5250-B2", "DeviceBucket_3002" },
            { "IR-ADV C5255", "DeviceBucket_3002" },
            { "IR-ADV C5255-B2", "DeviceBucket_3002" },
            { "IR-ADV C5255-GX400", "DeviceBucket_3002" },
            { "IR-ADV C5535 III", "DeviceBucket_3002" },
            { "IR-ADV C5535 III-P2", "DeviceBucket_3002" },
            { "IR-ADV C5535", "DeviceBucket_3002" },
            { "IR-ADV C5535-2", "DeviceBucket_3002" },
            { "IR-ADV C5535-P1", "DeviceBucket_3002" },
            { "IR-ADV C5535-P2", "DeviceBucket_3002" },
            { "IR-ADV C5535I", "DeviceBucket_3002" },
            { "IR-ADV C5535I-2", "DeviceBucket_3002" },
            { "IR-ADV C5540 III", "DeviceBucket_3002" },
            { "IR-ADV C5540 III-P2", "DeviceBucket_3002" },
            { "IR-ADV C5540", "DeviceBucket_3002" },
            { "IR-ADV C5540-P1", "DeviceBucket_3002" },
            { "IR-ADV C5540-P2", "DeviceBucket_3002" },
            { "IR-ADV C5540I", "DeviceBucket_3002" },
            { "IR-ADV C5540I-2", "DeviceBucket_3002" },
            { "IR-ADV C5550 III", "DeviceBucket_3002" },
            { "IR-ADV C5550 III-P2", "DeviceBucket_3002" },
            { "IR-ADV C5550", "DeviceBucket_3002" },
            { "IR-ADV C5550-GX500", "DeviceBucket_3002" },
            { "IR-ADV C5550-P1", "DeviceBucket_3002" },
            { "IR-ADV C5550-P2", "DeviceBucket_3002" },
            { "IR-ADV C5550I", "DeviceBucket_3002" },
            { "IR-ADV C5550I-2", "DeviceBucket_3002" },
            { "IR-ADV C5550I-2-GX500", "DeviceBucket_3002" },
            { "IR-ADV C5560 III", "DeviceBucket_3002" },
            { "IR-ADV C5560 III-P2", "DeviceBucket_3002" },
            { "IR-ADV C5560", "DeviceBucket_3002" },
            { "IR-ADV C5560-GX500", "DeviceBucket_3002" },
            { "IR-ADV C5560-P1", "DeviceBucket_3002" },
            { "IR-ADV C5560-P2", "DeviceBucket_3002" },
            { "IR-ADV C5560I III", "DeviceBucket_3002" },
            { "IR-ADV C5560I", "DeviceBucket_3002" },
            { "IR-ADV C5560I-2", "DeviceBucket_3002" },
            { "IR-ADV C5560I-2-GX500", "DeviceBucket_3002" },
            { "IR-ADV C5860", "DeviceBucket_3002" },
            { "IR-ADV C7055", "DeviceBucket_3002" },
            { "IR-ADV C7055-A1", "DeviceBucket_3002" },
            { "IR-ADV C7055-GX300", "DeviceBucket_3002" },
            { "IR-ADV C7065", "DeviceBucket_3002" },
            { "IR-ADV C7065-A1", "DeviceBucket_3002" },
            { "IR-ADV C7065-GX300", "DeviceBucket_3002" },
            { "IR-ADV C7260", "DeviceBucket_3002" },
            { "IR-ADV C7260-A2", "DeviceBucket_3002" },
            { "IR-ADV C7260-GX400", "DeviceBucket_3002" },
            { "IR-ADV C7270", "DeviceBucket_3002" },
            { "IR-ADV C7270-A2", "DeviceBucket_3002" },
            { "IR-ADV C7270-GX400", "DeviceBucket_3002" },
            { "IR-ADV C7280", "DeviceBucket_3002" },
            { "IR-ADV C7280-A2", "DeviceBucket_3002" },
            { "IR-ADV C7280-GX400", "DeviceBucket_3002" },
            { "IR-ADV C7565 III", "DeviceBucket_3002" },
            { "IR-ADV C7565 III-N2", "DeviceBucket_3002" },
            { "IR-ADV C7565", "DeviceBucket_3002" },
            { "IR-ADV C7565-P2", "DeviceBucket_3002" },
            { "IR-ADV C7565I", "DeviceBucket_3002" },
            { "IR-ADV C7570 III", "DeviceBucket_3002" },
            { "IR-ADV C7570 III-N2", "DeviceBucket_3002" },
            { "IR-ADV C7570", "DeviceBucket_3002" },
            { "IR-ADV C7570-P2", "DeviceBucket_3002" },
            { "IR-ADV C7570I", "DeviceBucket_3002" },
            { "IR-ADV C7580 III", "DeviceBucket_3002" },
            { "IR-ADV C7580 III-N2", "DeviceBucket_3002" },
            { "IR-ADV C7580", "DeviceBucket_3002" },
            { "IR-ADV C7580-P2", "DeviceBucket_3002" },
            { "IR-ADV C7580I", "DeviceBucket_3002" },
            { "IR-ADV C7770-N2", "DeviceBucket_3002" },
            { "IR-ADV C9060", "DeviceBucket_3002" },
            { "IR-ADV C9060-A1", "DeviceBucket_3002" },
            { "IR-ADV C9060-GX300", "DeviceBucket_3002" },
            { "IR-ADV C9065", "DeviceBucket_3002" },
            { "IR-ADV C9065-A1", "DeviceBucket_3002" },
            { "IR-ADV C9065-GX300", "DeviceBucket_3002" },
            { "IR-ADV C9070", "DeviceBucket_3002" },
            { "IR-ADV C9070-A1", "DeviceBucket_3002" },
            { "IR-ADV C9070-GX300", "DeviceBucket_3002" },
            { "IR-ADV C9075", "DeviceBucket_3002" },
            { "IR-ADV C9075-A1", "DeviceBucket_3002" },
            { "IR-ADV C9075-GX300", "DeviceBucket_3002" },
            { "IR-ADV C9270", "DeviceBucket_3002" },
            { "IR-ADV C9270-A2", "DeviceBucket_3002" },
            { "IR-ADV C9270-GX400", "DeviceBucket_3002" },
            { "IR-ADV C9280", "DeviceBucket_3002" },
            { "IR-ADV C9280-A2", "DeviceBucket_3002" },
            { "IR-ADV C9280-GX400", "DeviceBucket_3002" },
            { "IPR C810", "DeviceBucket_3002" },
            { "IPR C910-G250", "DeviceBucket_3002" },
            { "IPR C910-H350", "DeviceBucket_3002" },
            { "IR5050", "DeviceBucket_3003" },
            { "IR5050-S2", "DeviceBucket_3003" },
            { "IR5055", "DeviceBucket_3003" },
            { "IR5055-S2", "DeviceBucket_3003" },
            { "IR5065", "DeviceBucket_3003" },
            { "IR5065-S2", "DeviceBucket_3003" },
            { "IR5075", "DeviceBucket_3003" },
            { "IR5075-S2", "DeviceBucket_3003" },
            { "IR7086", "DeviceBucket_3003" },
            { "IR7086-S2", "DeviceBucket_3003" },
            { "IR7095", "DeviceBucket_3003" },
            { "IR7095-S2", "DeviceBucket_3003" },
            { "IR7105", "DeviceBucket_3003" },
            { "IR7105-S2", "DeviceBucket_3003" }
        };


        /// <summary>
        /// Contains all the SHARP model -> Bucket mappings.  Used by ConvertModelToBucketName.
        /// </summary>
        internal static readonly Dictionary<string, string> SharpModelToBuckets = new Dictionary<string, string>
        {
            { "HP COLOR MFP S951DN", "DeviceBucket_4001" },
            { "HP COLOR MFP S962DN", "DeviceBucket_4001" },
            { "HP COLOR MFP S970DN", "DeviceBucket_4001" },
            { "HP MFP S956DN", "DeviceBucket_4002" },
            { "HP MFP S965DN", "DeviceBucket_4002" },
            { "HP MFP S975DN", "DeviceBucket_4002" }
        };

        /// <summary>
        ///     Converts the bucket Number (PV102A or OID.1.3.6.1.4.1.253.8.53.13.1.1) to it's bucket name
        ///     which is used for Service Capability Names.
        /// </summary>
        /// <param name="bucketNumber">The bucket number.</param>
        /// <param name="isCanonDevice">if set to <c>true</c> [is canon device].</param>
        /// <param name="isSharpDevice">if set to <c>true</c> [is sharp device].</param>
        /// <returns>DeviceSupportBucketName</returns>
        public string ConvertBucketNumberToBucketName(int bucketNumber, out bool isCanonDevice, out bool isSharpDevice)
        {
            // The Canon range is 3000 through 3999 inclusive, written as greater than 2999 and
            // less than 4000. For example, 3002 sets isCanonDevice to true, while 2999 and 4000
            // both set it to false. The Canon table's values use buckets 3001 to 3003, which lie
            // inside this range. A Canon model therefore gets the same flag whether it is
            // identified by bucket number here or by name in ConvertModelToBucketName.
            isCanonDevice = bucketNumber > 2999 && bucketNumber < 4000;
            // Every number from 4000 upward counts as Sharp, with no upper bound, so 4001, 4002
            // and 9999 all set isSharpDevice to true. The Canon and Sharp ranges do not overlap,
            // so at most one flag is true. Any number at or below 2999, including zero and
            // negative values, leaves both flags false. That matches what the model lookup reports
            // for an HP table hit, whose buckets all lie between 2 and 81.
            isSharpDevice = bucketNumber > 3999;

            // The name is the fixed prefix followed by the number's decimal text, so 71 gives
            // "DeviceBucket_71" and 3002 gives "DeviceBucket_3002", the same form the dictionary
            // values use. Convert.ToString formats the int using the current culture. The number
            // is never checked against the tables, so an unlisted value such as 500 still yields
            // "DeviceBucket_500" with both flags false. Unlike the model conversion, this method
            // never returns "NotSupported", so a caller cannot tell from its result alone whether
            // the bucket appears in any table.
            string bucketName = "DeviceBucket_" + Convert.ToString(bucketNumber).Trim();

            // The message string is concatenated before Debug is called, so it is built on every
            // conversion whatever level the log is set to. Only the computed name is written, not
            // the two flags. The log call sits after both flags and the name are fixed, so the
            // logged name is exactly what the method returns, e.g. "message=Bucket lookup
            // DeviceBucket_3002" for input 3002.
            EapLog.EapMpsBillingLog.Debug("src=DeviceSuppotFile, method=ConvertBucketNumberToBucketName, message=Bucket lookup " + bucketName);

            // Both out flags were assigned at the top, as C# requires before a method with out
            // parameters returns. The returned name depends only on the number, never on the
            // flags.
            return bucketName;
        }

        /// <summary>
        ///     Converts the model name to a canonical bucket name, which will used to lookup
        ///     service capabilities for billing purposes.
        /// </summary>
        /// <param name="modelName">Name of the model.</param>
        /// <param name="isCanonDevice">if set to <c>true</c> [is canon device].</param>
        /// <param name="isSharpDevice">if set to <c>true</c> [is sharp device].</param>
        /// <returns>
        ///     The bucket name (if any), for a model name.
        /// </returns>
        /// <remarks>Currently supports HP, Canon, and Sharp Device Model -> Capability Mappings.</remarks>
        public string ConvertModelToBucketName(string modelName, out bool isCanonDevice, out bool isSharpDevice)
        {
            // Starting from "NotSupported" lets the null-input return below hand that value back
            // without any lookup. The value does not survive the lookups, though. TryGetValue
            // writes its out argument even on a miss, setting it to the default for string, which
            // is null. That is why the final else branch has to assign "NotSupported" again.
            string bucketName = "NotSupported";
            // Both flags start false and must be assigned before any return, as out parameters
            // require. The null path and the HP path return without touching them, so a null name
            // and every HP match report neither Canon nor Sharp. This matches the number
            // conversion, which also clears both flags for any bucket below 3000, the range every
            // HP entry falls in.
            isCanonDevice = false;
            // Only the Sharp branch below sets this to true, and it is reached only after both the
            // HP and Canon lookups have missed. So a name matched in the Canon table never reports
            // Sharp, and the two flags can never both be true for one call.
            isSharpDevice = false;

            // A null name cannot be uppercased, so it is caught here and answered with
            // "NotSupported" and both flags false. An empty string is not caught here. It goes
            // through all three lookups, matches no key in the shown tables, and ends with the
            // same "NotSupported" result through the final else branch.
            if (modelName == null)
            {
                // No lookup has run yet, so bucketName still holds its initial "NotSupported"
                // value, which is the result here.
                return bucketName;
            }

            // Matching is exact after invariant uppercasing, using the dictionary's default
            // case-sensitive comparer, so a key is reachable only if it is stored in uppercase.
            // For example, "hp laserjet p4015dn" becomes "HP LASERJET P4015DN" and finds
            // "DeviceBucket_71". Nothing is trimmed and there is no prefix matching, so "HP
            // LASERJET 4200 " with a trailing space misses, as does a variant like "HP LASERJET
            // 4200X" with no entry of its own. Adding a key that already exists in the same table
            // makes the collection initializer's Add throw when the type is first initialized.
            if (ModelToBuckets.TryGetValue(modelName.ToUpperInvariant(), out bucketName))
            {
                // An HP hit returns at once with bucketName set from the table and both flags
                // still false. The HP table therefore takes precedence: a name present both here
                // and in the Canon or Sharp table would be reported as HP with no flag set. For
                // example, "HP DesignJet T1300" uppercases to a key mapped to "DeviceBucket_67"
                // and leaves here.
                return bucketName;
            }

            // Not found in HP, look for Canon
            if (CanonModelToBuckets.TryGetValue(modelName.ToUpperInvariant(), out bucketName))
            {
                // This is reached only on a Canon hit, with bucketName already filled from the
                // Canon table. For example, "ir-adv c5535" uppercases to "IR-ADV C5535", which
                // maps to "DeviceBucket_3002", and the flag becomes true. Every Canon value lies
                // between 3001 and 3003, inside the 3000 to 3999 range that
                // ConvertBucketNumberToBucketName marks as Canon, so both routes agree.
                isCanonDevice = true;
            }
            // Look for Sharp as a final resort
            else if (SharpModelToBuckets.TryGetValue(modelName.ToUpperInvariant(), out bucketName))
            {
                // This runs only when the HP and Canon tables both missed and the Sharp table
                // matched. For example, "hp mfp s965dn" uppercases to "HP MFP S965DN", which has
                // no entry in the HP or Canon tables. It lands here with "DeviceBucket_4002" and
                // isSharpDevice set to true, even though the name begins with HP. Sharp values
                // start at 4001, inside the range the number conversion also flags as Sharp.
                isSharpDevice = true;
            }
            else
            {
                // This reset is needed because the third failed TryGetValue has left bucketName
                // null, not the initial "NotSupported"; without it an unknown model would return
                // null to the caller. Both flags remain false on this path. For example, "HP
                // LASERJET 4200X" misses all three tables and ends here with "NotSupported".
                bucketName = "NotSupported";
            }

            // Canon hits, Sharp hits and the not-found case all leave through this single return.
            // The Canon and Sharp branches are exclusive, so at most one flag is true, and a
            // non-"NotSupported" result always comes from one of the three tables.
            return bucketName;
        }
    }
}
