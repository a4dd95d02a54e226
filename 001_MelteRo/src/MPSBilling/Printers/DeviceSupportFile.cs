/*
 * Turns a printer model name or a numeric bucket into a bucket name of the form DeviceBucket_N,
 * and reports through two out flags which range or table the result belongs to. Callers share one
 * object reached through Instance. Its methods read only three static dictionaries, built once
 * when the type initializes and never changed afterwards. ConvertModelToBucketName upper-cases the
 * name and tries ModelToBuckets, then CanonModelToBuckets, then SharpModelToBuckets, and falls
 * back to NotSupported. ConvertBucketNumberToBucketName builds the name from the number and
 * derives the flags from number ranges that match the values in those tables.
 */
using EapNetworkLib.EapLog;

using System.Collections.Generic;

namespace MPSBilling.Printers
{
    /// <summary>
    /// Holds no per-object state: both methods read only static readonly dictionaries, so every
    /// caller of Instance sees the same tables. With the constructor private, Instance is the only
    /// way to get an object from outside the class, and no call order is needed beyond reading it
    /// first.
    /// </summary>
    public class DeviceSupportFile
    {
        /// <summary>
        /// Null until Instance is first read; after that it keeps the object created there, because
        /// nothing in the class assigns it again.
        /// </summary>
        private static DeviceSupportFile instance;

        /// <summary>
        /// Lazily created shared object. Reading it also forces the static dictionaries below to be
        /// built, since the type initializer runs before the first static member is used. A
        /// duplicate key in any table would make that initializer fail.
        /// </summary>
        public static DeviceSupportFile Instance
        {
            get
            {
                // On the first read the field is null, so the right side of ?? runs and the
                // assignment expression yields the new object, which is both stored and returned.
                // On every later read the stored object is non-null and is returned unchanged.
                return instance ?? (instance = new DeviceSupportFile());
            }
        }

        /// <summary>
        /// Builds a bucket name from any int without checking it against the tables, so it never
        /// returns NotSupported. For example, 3500 yields DeviceBucket_3500 with isCanonDevice
        /// true, even though no table value is 3500. For numbers used in the tables, the name and
        /// flags agree with what ConvertModelToBucketName returns for a model in that bucket: 45
        /// gives DeviceBucket_45 with both flags false, 3002 sets isCanonDevice, and 4001 sets
        /// isSharpDevice.
        /// </summary>
        public string ConvertBucketNumberToBucketName(int bucketNumber, out bool isCanonDevice, out bool isSharpDevice)
        {
            // True only for 3000 through 3999 inclusive, since both comparisons are strict.
            // Traced: 2999 gives false, 3000 gives true, 3999 gives true, and 4000 gives false
            // because it fails the upper test. This matches the CanonModelToBuckets values 3001 to
            // 3003.
            isCanonDevice = (bucketNumber > 2999) && (bucketNumber < 4000);
            // No upper bound: everything from 4000 up to int.MaxValue counts. The two ranges do
            // not overlap, so at most one flag is true. Zero, negative numbers and the 2 to 80
            // range used by ModelToBuckets leave both false. This matches the SharpModelToBuckets
            // values 4001 and 4002.
            isSharpDevice = (bucketNumber > 3999);

            // Produces the same prefix and digit format as the dictionary values, so a name from
            // either method compares equal as a plain string. For example, 57 becomes
            // DeviceBucket_57, the value ModelToBuckets holds for its 57 entries. Only the number
            // text is trimmed, not the prefix.
            var bucketName = "DeviceBucket_" + System.Convert.ToString(bucketNumber).Trim();

            // Logged on every call at debug level, whatever the number. The model-name path below
            // writes no log entry.
            EapMPSBillingLog.Debug(" Bucket lookup via # -> bucket: " + bucketName);

            // Always a non-null string, because the concatenation with a literal prefix never
            // yields null.
            return bucketName;
        }

        /// <summary>
        /// Resolves a model name to a bucket name by exact, case-insensitive lookup in the three
        /// tables in a fixed order. The first table holding the key wins, and only the second and
        /// third tables set a flag. Worked example: "HP LASERJET 4240" in any casing matches the
        /// key written as "hp LaserJet 4240" and returns DeviceBucket_45 with both flags false. A
        /// name found in no table returns NotSupported.
        /// </summary>
        public string ConvertModelToBucketName(string modelName, out bool isCanonDevice, out bool isSharpDevice)
        {
            // This default survives only when modelName is null: the && in the condition below
            // then short-circuits, so no TryGetValue call can overwrite it. The @ prefix changes
            // nothing here because the literal has no escapes.
            string bucketName = @"NotSupported";

            // C# requires every out parameter to be assigned before the method returns. Clearing
            // both here means a ModelToBuckets hit and a null name report false for both flags
            // without any further assignment on those paths.
            isCanonDevice = false;
            isSharpDevice = false;

            // A null name skips every lookup. On a ModelToBuckets hit the negated TryGetValue is
            // false, so the block is skipped and bucketName holds the found value. The keys were
            // upper-cased with ToUpperInvariant when the table was built, and Dictionary compares
            // keys case-sensitively by default. Upper-casing the query the same way makes matching
            // case-insensitive and independent of the thread culture. Nothing is trimmed, so a
            // trailing space or extra word misses, and an empty string goes through all three
            // lookups to NotSupported.
            if (modelName != null && !ModelToBuckets.TryGetValue(modelName.ToUpperInvariant(), out bucketName))
            {
                // Reached only after a ModelToBuckets miss. That failed TryGetValue has already
                // set bucketName to null, and this call overwrites it again with either the found
                // value or null.
                if (CanonModelToBuckets.TryGetValue(modelName.ToUpperInvariant(), out bucketName))
                {
                    // Set only on a CanonModelToBuckets hit, whose values all lie in the 3001 to
                    // 3003 span that ConvertBucketNumberToBucketName also marks with this flag.
                    isCanonDevice = true;
                }
                else if (SharpModelToBuckets.TryGetValue(modelName.ToUpperInvariant(), out bucketName))
                {
                    // Checked only after both earlier tables miss, so a key also present in
                    // ModelToBuckets or CanonModelToBuckets would never reach this branch or set
                    // this flag.
                    isSharpDevice = true;
                }
                else
                {
                    // Needed because each failed TryGetValue sets its out argument to null.
                    // Without this line, a name missing from all three tables would return null
                    // instead of NotSupported, and both flags would stay false either way.
                    bucketName = "NotSupported";
                }
            }

            // Always one of: a value from exactly one table, or NotSupported. At most one flag is
            // true, and neither is true for ModelToBuckets values. The result is never null,
            // because every table value is a non-null literal and both miss paths end at
            // NotSupported.
            return bucketName;
        }

        /// <summary>
        /// Private, so outside code cannot create objects and must go through Instance. The
        /// constructor does no work, because all lookup data is static.
        /// </summary>
        private DeviceSupportFile() { }

        /// <summary>
        /// Each key is upper-cased at build time so the literal's casing does not matter, but keys
        /// that become equal after upper-casing count as duplicates. The collection initializer
        /// calls Add, which throws on a duplicate key during type initialization, so every later
        /// use of the type fails. Values run from DeviceBucket_2 to DeviceBucket_80, all below
        /// 3000, so hits here set no flag. Many models share a bucket, and entry order does not
        /// matter: the first entry maps to 18 while the next ones map to 2. Each spelling variant
        /// needs its own key.
        /// </summary>
        private static readonly Dictionary<string, string> ModelToBuckets = new Dictionary<string, string>
        {
            { "HP LaserJet 2200".ToUpperInvariant(), "DeviceBucket_18" },
            { "HP Mopier 240".ToUpperInvariant(), "DeviceBucket_2" },
            { "HP Mopier 320".ToUpperInvariant(), "DeviceBucket_2" },
            { "HP LaserJet 4100 Series".ToUpperInvariant(), "DeviceBucket_3" },
            { "HP LaserJet 4100tn".ToUpperInvariant(), "DeviceBucket_3" },
            { "HP LaserJet 9000 Series".ToUpperInvariant(), "DeviceBucket_3" },
            { "HP LaserJet 3300/3310/3320".ToUpperInvariant(), "DeviceBucket_4" },
            { "HP LaserJet 3020".ToUpperInvariant(), "DeviceBucket_4" },
            { "HP LaserJet 3052".ToUpperInvariant(), "DeviceBucket_4" },
            { "HP Color LaserJet 4500".ToUpperInvariant(), "DeviceBucket_5" },
            { "HP Color LaserJet 8500".ToUpperInvariant(), "DeviceBucket_5" },
            { "HP Color LaserJet 4550".ToUpperInvariant(), "DeviceBucket_6" },
            { "HP LaserJet 2100 Series".ToUpperInvariant(), "DeviceBucket_7" },
            { "HP LaserJet 6P".ToUpperInvariant(), "DeviceBucket_7" },
            { "HP LaserJet 1200".ToUpperInvariant(), "DeviceBucket_7" },
            { "HP LaserJet 1010".ToUpperInvariant(), "DeviceBucket_7" },
            { "HP LaserJet 1012".ToUpperInvariant(), "DeviceBucket_7" },
            { "HP LaserJet 1015".ToUpperInvariant(), "DeviceBucket_7" },
            { "HP LaserJet 1150".ToUpperInvariant(), "DeviceBucket_7" },
            { "HP LaserJet 1220".ToUpperInvariant(), "DeviceBucket_8" },
            { "HP LaserJet 3200".ToUpperInvariant(), "DeviceBucket_8" },
            { "HP LaserJet 3200M".ToUpperInvariant(), "DeviceBucket_8" },
            { "HP LaserJet 4V".ToUpperInvariant(), "DeviceBucket_9" },
            { "HP LaserJet 4MV".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 1220C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 350C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 3820".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 690C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 840C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 850C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 895C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 930C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 935C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 950C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 960C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 970C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 980C".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 990C".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet 720".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet G Series".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet K Series".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet V Series".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet Pro 1170C Series".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet Pro 8610".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet Pro 8620".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet Pro 8630".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet R40".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet R60".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet R80".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet R80xi".ToUpperInvariant(), "DeviceBucket_9" },
            { "OfficeJet T45".ToUpperInvariant(), "DeviceBucket_9" },
            { "DeskJet 1600C".ToUpperInvariant(), "DeviceBucket_10" },
            { "DeskJet 1600CM".ToUpperInvariant() , "DeviceBucket_10" },
            { "HP BUSINESS INKJET 2200".ToUpperInvariant(), "DeviceBucket_11" },
            { "HP BUSINESS INKJET 2230".ToUpperInvariant(), "DeviceBucket_11" },
            { "HP BUSINESS INKJET 2250".ToUpperInvariant(), "DeviceBucket_11" },
            { "HP BUSINESS INKJET 2280".ToUpperInvariant(), "DeviceBucket_11" },
            { "HP LaserJet 4100 MFP".ToUpperInvariant(), "DeviceBucket_12" },
            { "HP LaserJet 3015".ToUpperInvariant(), "DeviceBucket_13" },
            { "HP LaserJet 3030".ToUpperInvariant(), "DeviceBucket_13" },
            { "HP LaserJet 3330".ToUpperInvariant(), "DeviceBucket_13" },
            { "HP LaserJet 3380".ToUpperInvariant(), "DeviceBucket_13" },
            { "HP LaserJet 3050".ToUpperInvariant(), "DeviceBucket_13" },
            { "HP LaserJet 3055".ToUpperInvariant(), "DeviceBucket_13" },
            { "HP LaserJet 4050 Series".ToUpperInvariant(), "DeviceBucket_14" },
            { "HP LaserJet 8100 Series".ToUpperInvariant(), "DeviceBucket_14" },
            { "HP LaserJet 8150 Series".ToUpperInvariant(), "DeviceBucket_14" },
            { "HP Color LaserJet 4600".ToUpperInvariant(), "DeviceBucket_15" },
            { "HP Color LaserJet 4600n".ToUpperInvariant(), "DeviceBucket_15" },
            { "HP Color LaserJet 4600dn".ToUpperInvariant(), "DeviceBucket_15" },
            { "HP Color LaserJet 4600dtn".ToUpperInvariant(), "DeviceBucket_15" },
            { "hp color LaserJet 5500".ToUpperInvariant(), "DeviceBucket_15" },
            { "hp business inkjet 3000".ToUpperInvariant(), "DeviceBucket_16" },
            { "hp color LaserJet 2500".ToUpperInvariant(), "DeviceBucket_17" },
            { "hp LaserJet 4200".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4200L".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4200dtn".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4200n".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4200tn".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4300".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4300n".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4300tn".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4300dtn".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 9040".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 9050".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 9050n".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4250".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4250n".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4250tn".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4250dtn".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4350".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4350n".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4350tn".ToUpperInvariant(), "DeviceBucket_18" },
            { "hp LaserJet 4350dtn".ToUpperInvariant(), "DeviceBucket_18" },
            { "HP LaserJet 5100 Series".ToUpperInvariant(), "DeviceBucket_19" },
            { "HP LaserJet 2300 Series".ToUpperInvariant(), "DeviceBucket_20" },
            { "HP LaserJet 2300L".ToUpperInvariant(), "DeviceBucket_20" },
            { "hp LaserJet 1300".ToUpperInvariant(), "DeviceBucket_21" },
            { "hp LaserJet 1300n".ToUpperInvariant(), "DeviceBucket_21" },
            { "hp LaserJet 1160 series".ToUpperInvariant(), "DeviceBucket_21" },
            { "HP LaserJet 4000 Series".ToUpperInvariant(), "DeviceBucket_22" },
            { "HP LaserJet 5000 Series".ToUpperInvariant(), "DeviceBucket_22" },
            { "HP LaserJet 8000 Series".ToUpperInvariant(), "DeviceBucket_22" },
            { "HP LaserJet 5".ToUpperInvariant(), "DeviceBucket_23" },
            { "HP LaserJet 5M".ToUpperInvariant(), "DeviceBucket_23" },
            { "HP 2000C".ToUpperInvariant(), "DeviceBucket_24" },
            { "HP 2500C Series".ToUpperInvariant(), "DeviceBucket_24" },
            { "Officejet 9100 series".ToUpperInvariant() , "DeviceBucket_24" },
            { "HP BUSINESS INKJET 1200".ToUpperInvariant() , "DeviceBucket_24" },
            { "HP Color LaserJet 8550".ToUpperInvariant(), "DeviceBucket_25" },
            { "HP Color LaserJet 9500".ToUpperInvariant(), "DeviceBucket_26" },
            { "HP Color LaserJet 9500n".ToUpperInvariant(), "DeviceBucket_26" },
            { "hp LaserJet 9055mfp".ToUpperInvariant(), "DeviceBucket_27" },
            { "hp LaserJet 9065mfp".ToUpperInvariant(), "DeviceBucket_27" },
            { "HP 9085MFP".ToUpperInvariant(), "DeviceBucket_28" },
            { "hp color LaserJet 3700".ToUpperInvariant(), "DeviceBucket_29" },
            { "hp color LaserJet 3500".ToUpperInvariant(), "DeviceBucket_30" },
            { "hp color LaserJet 3550".ToUpperInvariant(), "DeviceBucket_30" },
            { "hp business inkjet 1100".ToUpperInvariant(), "DeviceBucket_31" },
            { "hp business inkjet 1000".ToUpperInvariant(), "DeviceBucket_31" },
            { "hp business inkjet 2600".ToUpperInvariant(), "DeviceBucket_32" },
            { "hp color 9850mfp".ToUpperInvariant(), "DeviceBucket_33" },
            { "hp color LaserJet 4610".ToUpperInvariant(), "DeviceBucket_34" },
            { "hp color LaserJet 4650".ToUpperInvariant(), "DeviceBucket_34" },
            { "hp color LaserJet 5550".ToUpperInvariant(), "DeviceBucket_34" },
            { "hp color LaserJet 5550n".ToUpperInvariant(), "DeviceBucket_34" },
            { "hp color LaserJet 5550dn".ToUpperInvariant(), "DeviceBucket_34" },
            { "hp color LaserJet 5550dtn".ToUpperInvariant(), "DeviceBucket_34" },
            { "hp color LaserJet 4700".ToUpperInvariant() , "DeviceBucket_34" },
            { "hp color LaserJet 4700n".ToUpperInvariant() , "DeviceBucket_34" },
            { "hp color LaserJet 4700dn".ToUpperInvariant() , "DeviceBucket_34" },
            { "hp color LaserJet 4700dtn".ToUpperInvariant() , "DeviceBucket_34" },
            { "hp color LaserJet CP4005".ToUpperInvariant() , "DeviceBucket_34" },
            { "hp color LaserJet CP4005n".ToUpperInvariant() , "DeviceBucket_34" },
            { "hp color LaserJet 2550 series".ToUpperInvariant(), "DeviceBucket_35" },
            { "HP Designjet 4000".ToUpperInvariant(), "DeviceBucket_36" },
            { "HP Designjet 4000ps".ToUpperInvariant(), "DeviceBucket_36" },
            { "hp LaserJet 1320 series".ToUpperInvariant(), "DeviceBucket_37" },
            { "HP LaserJet 2410".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet 2420".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet 2430".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet 2430dtn".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet 2430n".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet 2430tn".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet P3005".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet P3005x".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet P3005n".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet P3005d".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet P3005dn".ToUpperInvariant(), "DeviceBucket_38" },
            { "HP LaserJet 4345 mfp".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet 4345x mfp".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet 4345xs mfp".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet M4345 mfp".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet M4345xs mfp".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet M4345x mfp".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet M5035 MFP".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet M5035x MFP".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet M5035xs MFP".ToUpperInvariant(), "DeviceBucket_39" },
            { "HP LaserJet M5025 MFP".ToUpperInvariant(), "DeviceBucket_39" },
            { "hp color LaserJet 9500 MFP".ToUpperInvariant(), "DeviceBucket_40" },
            { "HP LaserJet 9040 MFP".ToUpperInvariant(), "DeviceBucket_41" },
            { "HP LaserJet 9050 MFP".ToUpperInvariant(), "DeviceBucket_41" },
            { "HP LaserJet 9000 MFP".ToUpperInvariant(), "DeviceBucket_42" },
            { "HP LaserJet 9000L MFP".ToUpperInvariant(), "DeviceBucket_42" },
            { "HP Business InkJet 2800".ToUpperInvariant() , "DeviceBucket_43" },
            { "hp business inkjet 2300".ToUpperInvariant() , "DeviceBucket_44" },
            { "hp LaserJet 4240".ToUpperInvariant(), "DeviceBucket_45" },
            { "deskjet 1280".ToUpperInvariant(), "DeviceBucket_46" },
            { "OfficeJet 7210".ToUpperInvariant(), "DeviceBucket_46" },
            { "OfficeJet 7410".ToUpperInvariant(), "DeviceBucket_46" },
            { "OfficeJet 7410xi".ToUpperInvariant(), "DeviceBucket_46" },
            { "hp color LaserJet 2820".ToUpperInvariant() , "DeviceBucket_47" },
            { "hp color LaserJet 2840".ToUpperInvariant() , "DeviceBucket_47" },
            { "HP LaserJet 100 colorMFP M175nw".ToUpperInvariant() , "DeviceBucket_47" },
            { "hp color LaserJet 4730MFP".ToUpperInvariant(), "DeviceBucket_48" },
            { "HP COLOR LASERJET CM4730 MFP".ToUpperInvariant(), "DeviceBucket_48" },
            { "DESIGNJET 5500".ToUpperInvariant(), "DeviceBucket_49" },
            { "DESIGNJET 5500PS".ToUpperInvariant(), "DeviceBucket_49" },
            { "DESIGNJET 5100".ToUpperInvariant(), "DeviceBucket_49" },
            { "HP Color LaserJet 3000".ToUpperInvariant(), "DeviceBucket_50" },
            { "HP Color LaserJet 3000n".ToUpperInvariant(), "DeviceBucket_50" },
            { "HP Color LaserJet 3800".ToUpperInvariant(), "DeviceBucket_50" },
            { "HP Color LaserJet CP3505".ToUpperInvariant(), "DeviceBucket_50" },
            { "HP Color LaserJet CP3505x".ToUpperInvariant(), "DeviceBucket_50" },
            { "HP Color LaserJet CP3505n".ToUpperInvariant(), "DeviceBucket_50" },
            { "HP Color LaserJet CP3505dn".ToUpperInvariant(), "DeviceBucket_50" },
            { "HP Color LaserJet 3600".ToUpperInvariant(), "DeviceBucket_51" },
            { "HP LaserJet 5Si".ToUpperInvariant(), "DeviceBucket_52" },
            { "hp color LaserJet 1500".ToUpperInvariant(), "DeviceBucket_53" },
            { "HP Designjet 4500".ToUpperInvariant(), "DeviceBucket_54" },
            { "HP Designjet 4500ps".ToUpperInvariant(), "DeviceBucket_54" },
            { "HP Designjet 4500mfp".ToUpperInvariant(), "DeviceBucket_54" },
            { "deskjet 5600".ToUpperInvariant(), "DeviceBucket_55" },
            { "HP Color Inkjet CP1700".ToUpperInvariant(), "DeviceBucket_56" },
            { "HP Color LaserJet 2605".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet 2605dn".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet 2605dtn".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2024".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2024n".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2024dn".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2025".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2025n".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2025dn".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2026".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2026n".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2026dn".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2027".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2027n".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP Color LaserJet CP2027dn".ToUpperInvariant(), "DeviceBucket_57" },
            { "HP LASERJET 3390".ToUpperInvariant(), "DeviceBucket_58" },
            { "HP LASERJET M2727NF MFP".ToUpperInvariant(), "DeviceBucket_58" },
            { "HP LASERJET M1522N MFP".ToUpperInvariant(), "DeviceBucket_58" },
            { "HP LaserJet Professional M1212nf MFP".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet Professional M1217nfw MFP".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LASERJET M1522NF MFP".ToUpperInvariant(), "DeviceBucket_58" },
            { "HP LASERJET 5200".ToUpperInvariant(), "DeviceBucket_59" },
            { "HP LASERJET 5200L".ToUpperInvariant(), "DeviceBucket_59" },
            { "OfficeJet Pro K850".ToUpperInvariant(), "DeviceBucket_60" },
            { "HP OfficeJet Pro K550".ToUpperInvariant(), "DeviceBucket_61" },
            { "HP Color LaserJet 2700n".ToUpperInvariant(), "DeviceBucket_62" },
            { "HP Color LaserJet CP1515n".ToUpperInvariant(), "DeviceBucket_62" },
            { "HP LaserJet CP1525nw".ToUpperInvariant(), "DeviceBucket_62" },
            { "HP LaserJet CP1525n".ToUpperInvariant(), "DeviceBucket_62" },
            { "HP LaserJet CP1025nw".ToUpperInvariant(), "DeviceBucket_11" },
            { "HP Color LaserJet CP1518ni".ToUpperInvariant(), "DeviceBucket_62" },
            { "HP COLOR LASERJET CM1017".ToUpperInvariant(), "DeviceBucket_63" },
            { "HP Color LaserJet CM1312nfi MFP".ToUpperInvariant(), "DeviceBucket_63" },
            { "HP Color LaserJet CM1312ci MFP".ToUpperInvariant(), "DeviceBucket_63" },
            { "HP Color LaserJet CM1312ei MFP".ToUpperInvariant(), "DeviceBucket_63" },
            { "HP Color LaserJet CM1312wi MFP".ToUpperInvariant(), "DeviceBucket_63" },
            { "HP LaserJet CM1415fnw".ToUpperInvariant() , "DeviceBucket_63" },
            { "HP LaserJet P2015 Series".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P1505n".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2055dn".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2055x".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2054dn".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2054x".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2053dn".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2053x".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2056dn".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2056x".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2057dn".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2057x".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2035".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet P2035n".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet Professional P1606dn".ToUpperInvariant(), "DeviceBucket_64" },
            { "HP LaserJet M3035 MFP".ToUpperInvariant() , "DeviceBucket_65" },
            { "HP LaserJet M3035xs MFP".ToUpperInvariant() , "DeviceBucket_65" },
            { "HP LaserJet M3027 MFP".ToUpperInvariant() , "DeviceBucket_65" },
            { "HP CM8050 Color MFP".ToUpperInvariant() , "DeviceBucket_66" },
            { "HP CM8060 Color MFP".ToUpperInvariant() , "DeviceBucket_66" },
            { "HP DESIGNJET Z6100PS 42IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET Z6100PS 60IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET Z6100 42IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET Z6100 60IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T1100 24IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T1100PS 24IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T1100 44IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T1100PS 44IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T610 24IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T610 44IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z2100 24in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z2100 44in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z3100 24in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z3100 44in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z3100ps 24in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z3100ps 44in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z3200 24in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z3200 44in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z3200ps 24in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z3200ps 44in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T620 44in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1120 24in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1120ps 24in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1120 44in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1120ps 44in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet 4020".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet 4020ps".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet 4520".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet 4520ps".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet 4520mfp".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1200".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1200 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T620 24in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T770".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T770 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T770 24IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T770PS 24IN".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z5200 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T7100ps".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T7100".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T7100ps Monochrome".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T7100 Monochrome".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T2300 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T2300".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z6200ps 42in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z6200 42in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z6200ps 60in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z6200 60in Photo".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T790 24in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T790ps 44in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T790 44in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1500".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1500 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T920".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T920 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1300 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1300".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet L26500 61in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet L28500 104in".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T2500".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T2500 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet Z5400 PostScript".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP Designjet T1200 HD".ToUpperInvariant(), "DeviceBucket_67" },
            { "HP DESIGNJET T3500".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET T3500PS".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET T7200".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET T7200PS".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET Z6800 PHOTO".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET Z6800PS PHOTO".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET Z6800".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET Z6600".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET Z6600PS".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET D5800".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET D5800PS".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET T795 44IN".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET T795".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET T795 POSTSCRIPT".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET T795PS 44IN".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet T1530".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet T1530 PostScript".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet T1530 PostScript encrypted".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet T2530".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet T2530 PostScript".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet Z5600 PostScript".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet Z5600".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet Z2600 PostScript".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DesignJet Z2600".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP Designjet T930".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP Designjet T930 PostScript".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP Designjet T790".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP Designjet T930 PostScript encrypted".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET Z5200".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP DESIGNJET Z5400".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP Designjet T790PS 24In".ToUpperInvariant() , "DeviceBucket_67" },
            { "HP Color LaserJet CP6015".ToUpperInvariant(), "DeviceBucket_68" },
            { "HP Color LaserJet CM6030 MFP".ToUpperInvariant(), "DeviceBucket_69" },
            { "HP Color LaserJet CM6030f MFP".ToUpperInvariant(), "DeviceBucket_69" },
            { "HP Color LaserJet CM6040 MFP".ToUpperInvariant(), "DeviceBucket_69" },
            { "HP Color LaserJet CM6040F MFP".ToUpperInvariant(), "DeviceBucket_69" },
            { "HP LaserJet M9040 MFP".ToUpperInvariant(), "DeviceBucket_70" },
            { "HP LaserJet M9050 MFP".ToUpperInvariant(), "DeviceBucket_70" },
            { "HP LaserJet P4015".ToUpperInvariant(), "DeviceBucket_71" },
            { "HP LaserJet P4015n".ToUpperInvariant(), "DeviceBucket_71" },
            { "HP LaserJet P4015tn".ToUpperInvariant(), "DeviceBucket_71" },
            { "HP LaserJet P4015dn".ToUpperInvariant(), "DeviceBucket_71" },
            { "HP LaserJet P4014".ToUpperInvariant(), "DeviceBucket_71" },
            { "HP LaserJet P4515".ToUpperInvariant(), "DeviceBucket_71" },
            { "HP LaserJet P4515n".ToUpperInvariant(), "DeviceBucket_71" },
            { "HP LaserJet P4515x".ToUpperInvariant(), "DeviceBucket_71" },
            { "HP LaserJet P4515tn".ToUpperInvariant(), "DeviceBucket_71" },
            { "Officejet Pro K5400".ToUpperInvariant() , "DeviceBucket_72" },
            { "Officejet Pro L7580".ToUpperInvariant() , "DeviceBucket_72" },
            { "Officejet Pro L7590".ToUpperInvariant() , "DeviceBucket_72" },
            { "Officejet Pro L7680".ToUpperInvariant() , "DeviceBucket_72" },
            { "Officejet Pro L7780".ToUpperInvariant() , "DeviceBucket_72" },
            { "HP Color LaserJet CM2320n MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320cb MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320eb MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320wb MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320fxi MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320ci MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320ei MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320wi MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320nf MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320cbb MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320ebb MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CM2320wbb MFP".ToUpperInvariant() , "DeviceBucket_73" },
            { "HP Color LaserJet CP3525".ToUpperInvariant() , "DeviceBucket_74" },
            { "HP Color LaserJet CP3525n".ToUpperInvariant() , "DeviceBucket_74" },
            { "HP Color LaserJet CP3525dn".ToUpperInvariant() , "DeviceBucket_74" },
            { "HP Color LaserJet CM3530 MFP".ToUpperInvariant() , "DeviceBucket_75" },
            { "Officejet 6500 E709a".ToUpperInvariant(), "DeviceBucket_76" },
            { "Officejet 6500 E709n".ToUpperInvariant(), "DeviceBucket_76" },
            { "Officejet 6000 E609a".ToUpperInvariant(), "DeviceBucket_76" },
            { "Officejet 6000 E609n".ToUpperInvariant(), "DeviceBucket_76" },
            { "HP LaserJet P3010 Series".ToUpperInvariant(), "DeviceBucket_77" },
            { "Officejet Pro 8000 A809".ToUpperInvariant(), "DeviceBucket_78" },
            { "Officejet Pro 8500 A909n".ToUpperInvariant(), "DeviceBucket_78" },
            { "Officejet Pro 8500 A909g".ToUpperInvariant() , "DeviceBucket_78" },
            { "Officejet Pro 8500 A909a".ToUpperInvariant() , "DeviceBucket_78" },
            { "Officejet Pro K8600".ToUpperInvariant() , "DeviceBucket_78" },
            { "HP Color LaserJet CP5225".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5225N".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5225DN".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5221".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5221N".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5221DN".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5223".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5223N".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5223DN".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5227".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5227N".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5227DN".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5229".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5229N".ToUpperInvariant(), "DeviceBucket_79" },
            { "HP Color LaserJet CP5229DN".ToUpperInvariant(), "DeviceBucket_79" },
            { "hp color LaserJet CP4020 series".ToUpperInvariant(), "DeviceBucket_80" },
            { "hp color LaserJet CP4520 series".ToUpperInvariant(), "DeviceBucket_80" }
        };

        /// <summary>
        /// Searched only after ModelToBuckets misses, and a hit here sets isCanonDevice. Because
        /// lookup is exact, each base model and each suffixed form, such as -Y1, -U1, -P1 or
        /// -GX300, has its own key, and all of them map to DeviceBucket_3001, 3002 or 3003. The key
        /// written without ToUpperInvariant is already upper-case, so it still matches the
        /// upper-cased query. New entries must keep keys unique after upper-casing, or building the
        /// table fails at type initialization.
        /// </summary>
        private static readonly Dictionary<string, string> CanonModelToBuckets = new Dictionary<string, string>
        {
            {"iR-ADV 6555".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6555-Y1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6565".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6565-Y1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8595".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8595-Y1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8505".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8505-Y1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8585".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8585-Y1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"IR3225".ToUpperInvariant(), "DeviceBucket_3001" },
            {"IR3230".ToUpperInvariant(), "DeviceBucket_3001" },
            {"IR3235".ToUpperInvariant(), "DeviceBucket_3001" },
            {"IR3245".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6075".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6075-U1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"CANON IR-ADV 6075 HP".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6065".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6065-U1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"CANON IR-ADV 6065 HP".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6055".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 6055-U1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"CANON IR-ADV 6055 HP".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8105".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8105-U1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"CANON IR-ADV 8105 HP".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8095".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8095-U1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"CANON IR-ADV 8095 HP".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8085".ToUpperInvariant(), "DeviceBucket_3001" },
            {"iR-ADV 8085-U1".ToUpperInvariant(), "DeviceBucket_3001" },
            {"CANON IR-ADV 8085 HP", "DeviceBucket_3001" },
            {"iR-ADV C5540i".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5560i".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5550i".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5535i".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5535".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5535-P1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5540".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5540-P1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5560".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5560-P1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"IR-ADV C5560-GX500".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5550".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5550-P1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"IR-ADV C5550-GX500".ToUpperInvariant(), "DeviceBucket_3002" },
            {"imageRUNNER ADVANCE C9280 PRO".ToUpperInvariant(), "DeviceBucket_3002" },
            {"imageRUNNER ADVANCE C92870 PRO".ToUpperInvariant(), "DeviceBucket_3002" },
            {"imageRUNNER ADVANCE C7270".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5030".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5030-B1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C5030 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5035".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5035-B1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C5035 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5045".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5045-B1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C5045 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5051".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5051-B1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C5051-GX300".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C5051 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C7055".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C7055-A1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C7055-GX300".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C7055 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C7065".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C7065-A1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C7065-GX300".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C7065 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9060".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9060-A1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9060-GX300".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C9060 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9065".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9065-A1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9065-GX300".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C9065 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9070".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9070-A1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9070-GX300".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C9070 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9075".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9075-A1".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR-ADV C9075-GX300".ToUpperInvariant(), "DeviceBucket_3002" },
            {"CANON iR-ADV C9075 HP".ToUpperInvariant(), "DeviceBucket_3002" },
            {"iR5050".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR5050-S2".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR5055".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR5055-S2".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR5065".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR5065-S2".ToUpperInvariant(), "DeviceBucket_3003" },
            {"IR5075".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR5075-S2".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR7086".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR7086-S2".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR7095".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR7095-S2".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR7105".ToUpperInvariant(), "DeviceBucket_3003" },
            {"iR7105-S2".ToUpperInvariant(), "DeviceBucket_3003" },
            {"IR-ADV 4025".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 4035".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 4045".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 4051".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 8205".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 8205-U2".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 8285".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 8285-U2".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 8295".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 8295-U2".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV C7260".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C7260-A2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C7260-GX400".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C7270".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C7270-A2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C7270-GX400".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C7280".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C7280-A2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C7280-GX400".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C9270".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C9270-A2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C9270-GX400".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C9280".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C9280-A2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C9280-GX400".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV 6255".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 6255-U2".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 6265".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 6265-U2".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 6275".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 6275-U2".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV C5235".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C5235-B2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C5240".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C5240-B2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C5250".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C5250-B2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C5255".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C5255-B2".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV C5255-GX400".ToUpperInvariant(), "DeviceBucket_3002"},
            {"IR-ADV 6575".ToUpperInvariant(), "DeviceBucket_3001"},
            {"IR-ADV 6575-Y1".ToUpperInvariant(), "DeviceBucket_3001"}
        };

        /// <summary>
        /// Searched last, and a hit here sets isSharpDevice. These keys are written already
        /// upper-case rather than passed through ToUpperInvariant. A new key containing lower-case
        /// letters would therefore never match, since queries are always upper-cased first. Values
        /// DeviceBucket_4001 and DeviceBucket_4002 lie above 3999, the range
        /// ConvertBucketNumberToBucketName treats as setting the same flag.
        /// </summary>
        private static readonly Dictionary<string, string> SharpModelToBuckets = new Dictionary<string, string>
        {
            { "HP COLOR MFP S951DN", "DeviceBucket_4001"},
            { "HP COLOR MFP S962DN", "DeviceBucket_4001"},
            { "HP COLOR MFP S970DN", "DeviceBucket_4001"},
            { "HP MFP S956DN", "DeviceBucket_4002"},
            { "HP MFP S965DN", "DeviceBucket_4002"},
            { "HP MFP S975DN", "DeviceBucket_4002"}
        };
    }
}
