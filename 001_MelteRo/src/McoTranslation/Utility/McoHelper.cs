/*
 * Works out which resource name holds the Mco definitions for a given device family, loads those
 * definitions through an ILoadMcoDefinition loader, and maps PDL media size names to a MediaSize
 * value. Every member is static, and the class keeps no state between calls apart from the fixed
 * name constants and the read-only media size map. GetMcos and LoadMcoDefinitions each create a
 * new LoadMcoDefinition and hand it the family. GetResourceName turns that same family enum into
 * one of the constant resource paths below. GetMediaSize is unrelated to the family lookup and
 * only reads the static map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using McoCommonLib.MCObjectModel;
using McoCommonLib;

namespace McoTranslation.Utility
{
    /// <summary>
    /// Nothing here needs an instance. Callers use the static members directly, and no field
    /// changes after type initialization.
    /// </summary>
    public class McoHelper
    {
        private const string CommonMcos = "McoTranslation.McoDefinitions.CommonMcos.xml";
        private const string EnterpriseSFPSupportedMcos = "McoTranslation.McoDefinitions.Enterprise.SFPSupportedMcos.xml";
        private const string EnterpriseMFPSupportedMcos = "McoTranslation.McoDefinitions.Enterprise.MFPSupportedMcos.xml";
        private const string EnterpriseScannerSupportedMcos = "McoTranslation.McoDefinitions.Enterprise.ScannerSupportedMcos.xml";
        private const string DistributedEnterpriseInkSFPSupportedMcos = "McoTranslation.McoDefinitions.DistributedEnterpriseInk.SFPSupportedMcos.xml";
        private const string DistributedEnterpriseInkMFPSupportedMcos = "McoTranslation.McoDefinitions.DistributedEnterpriseInk.MFPSupportedMcos.xml";
        private const string DistributedEnterpriseLaserSFPSupportedMcos = "McoTranslation.McoDefinitions.DistributedEnterpriseLaser.SFPSupportedMcos.xml";
        private const string DistributedEnterpriseLaserMFPSupportedMcos = "McoTranslation.McoDefinitions.DistributedEnterpriseLaser.MFPSupportedMcos.xml";
        private const string EnterpriseLegacySFPSupportedMcos = "McoTranslation.McoDefinitions.EnterpriseLegacy.SFPSupportedMcos.xml";
        private const string EnterpriseLegacyMFPSupportedMcos = "McoTranslation.McoDefinitions.EnterpriseLegacy.MFPSupportedMcos.xml";

        /// <summary>Mco names that are supported for FleetAware targets</summary>
        private const string FleetAwareSFPSupportedMcos = "McoTranslation.McoDefinitions.FleetAware.SFPSupportedMcos.xml";

        /// <summary>Mco names that are supported for FleetAware targets</summary>
        private const string FleetAwareMFPSupportedMcos = "McoTranslation.McoDefinitions.FleetAware.MFPSupportedMcos.xml";

        /// <summary>
        /// The Zebra constants follow the same SFP and MFP split as the other device groups, so
        /// each Zebra family case returns its own file.
        /// </summary>
        private const string ZebraSFPMcos = "McoTranslation.McoDefinitions.Zebra.SFPSupportedMcos.xml";
        private const string ZebraMFPMcos = "McoTranslation.McoDefinitions.Zebra.MFPSupportedMcos.xml";
        /// <summary>
        /// Cdm and Ccd each have a single SupportedMcos file with no SFP or MFP split. Their cases
        /// in GetResourceName therefore map one enum value to one file.
        /// </summary>
        private const string CdmMcos = "McoTranslation.McoDefinitions.Cdm.SupportedMcos.xml";
        private const string CloudConnectedDevicesMcos = "McoTranslation.McoDefinitions.CloudConnectedDevices.SupportedMcos.xml";

        /// <summary>
        /// Returns whatever FromCache yields for the family, without copying or filtering it. A
        /// fresh loader is built on every call, so this class holds nothing between calls. Any
        /// reuse of results from one call to the next has to come from inside FromCache.
        /// </summary>
        internal static ICollection<Mco> GetMcos(MCFamily mcFamily)
        {
            // The local is typed as the interface, so only members declared on ILoadMcoDefinition
            // are reachable through it.
            ILoadMcoDefinition loadMcos = new LoadMcoDefinition();
            ICollection<Mco> mcos = loadMcos.FromCache(mcFamily);

            return mcos;
        }

        /// <summary>
        /// Returns the raw McoCommonLib.McoDefinitions object instead of a collection of Mco
        /// wrappers. This is the public route for callers that need the definition set itself. Like
        /// GetMcos, it creates a new loader per call and returns the loader's result unchanged.
        /// </summary>
        public static McoCommonLib.McoDefinitions LoadMcoDefinitions(McoCommonLib.MCObjectModel.MCFamily mcFamily)
        {
            ILoadMcoDefinition loadMcos = new LoadMcoDefinition();
            var mcoDefinitions = loadMcos.LoadMcoDefinitions(mcFamily);
            return mcoDefinitions;
        }

        /// <summary>
        /// Maps a family to its definition resource path by a plain switch, with one case per
        /// supported enum value. For example, MCFamily.EnterpriseMfp returns
        /// "McoTranslation.McoDefinitions.Enterprise.MFPSupportedMcos.xml", and MCFamily.AllDevices
        /// returns the CommonMcos path. There are sixteen cases and sixteen constants, and each
        /// constant is returned by exactly one case.
        /// </summary>
        internal static string GetResourceName(McoCommonLib.MCObjectModel.MCFamily mcFamily)
        {
            switch (mcFamily)
            {
                case MCFamily.AllDevices:
                    return CommonMcos;

                case MCFamily.EnterpriseSfp:
                    return EnterpriseSFPSupportedMcos;

                case MCFamily.EnterpriseMfp:
                    return EnterpriseMFPSupportedMcos;

                case MCFamily.EnterpriseScanner:
                    return EnterpriseScannerSupportedMcos;

                // The Mfp and Sfp cases of each group point at separate files, so swapping two
                // case bodies would silently load the other device class's definitions.
                case MCFamily.DistributedEnterpriseInkMfp:
                    return DistributedEnterpriseInkMFPSupportedMcos;

                case MCFamily.DistributedEnterpriseInkSfp:
                    return DistributedEnterpriseInkSFPSupportedMcos;

                case MCFamily.DistributedEnterpriseLaserMfp:
                    return DistributedEnterpriseLaserMFPSupportedMcos;

                case MCFamily.DistributedEnterpriseLaserSfp:
                    return DistributedEnterpriseLaserSFPSupportedMcos;

                case MCFamily.EnterpriseLegacyMfp:
                    return EnterpriseLegacyMFPSupportedMcos;

                case MCFamily.EnterpriseLegacySfp:
                    return EnterpriseLegacySFPSupportedMcos;

                case MCFamily.FleetAwareMfp:
                    return FleetAwareMFPSupportedMcos;

                case MCFamily.FleetAwareSfp:
                    return FleetAwareSFPSupportedMcos;

                case MCFamily.ZebraMfp:
                    return ZebraMFPMcos;

                case MCFamily.ZebraSfp:
                    return ZebraSFPMcos;

                case MCFamily.Cdm:
                    return CdmMcos;

                case MCFamily.Ccd:
                    return CloudConnectedDevicesMcos;

                // Any MCFamily value without a case lands here. That includes an enum member added
                // later without a matching case, or a number cast to MCFamily that no member
                // defines. The exception message is the value's ToString(), so an undefined
                // numeric value shows up as its number. Add a case and a constant together when
                // adding a family.
                default:
                    throw new NotSupportedException(mcFamily.ToString());
            }
        }

        /// <summary>
        /// Builds one Mco per entry in mcoDefinitions.McoDefinition, in the order that enumeration
        /// yields them. Each Mco also receives the whole definitions object, so it can reach the
        /// full set it came from.
        /// </summary>
        private static ICollection<Mco> BuildMcos(McoCommonLib.McoDefinitions mcoDefinitions)
        {
            // Starting with an empty Collection means the method returns an empty collection
            // rather than null when there is nothing to build.
            ICollection<Mco> mcos = new Collection<Mco>();

            // A null definitions object yields the empty collection instead of a
            // NullReferenceException on the loop below.
            if (mcoDefinitions != null)
            {
                // Entries are not de-duplicated. Two definitions with the same content produce two
                // separate Mco objects.
                foreach (var definition in mcoDefinitions.McoDefinition)
                {
                    mcos.Add(new Mco(definition, mcoDefinitions));
                }
            }

            return mcos;
        }

        /// <summary>
        /// Get a mappping PDL media size name to the corresponding MediaSize value.
        /// </summary>
        /// <param name="mediaName">The PDL media size name.</param>
        /// <param name="mediaSize">The mapped Device Media Size. If the mediaName is not supported, the default MediaSize value is set.</param>
        /// <returns>true if the mediaName is supported; otherwise false.</returns>
        public static bool GetMediaSize(string mediaName, out MediaSize mediaSize)
        {
            // Looks the name up in MediaSizeMap, which compares keys with
            // StringComparer.OrdinalIgnoreCase. For example, "iso_a4_210x297mm" matches
            // "ISO_A4_210x297mm" and gives MediaSize.Small with a true result. "ISO_A3_297x420mm"
            // gives MediaSize.Large. The literal names "Custom" and "Unknown" are keys in the map,
            // so they return true with Small rather than failing the lookup. A name not in the map
            // returns false and leaves mediaSize at default(MediaSize). A null name makes
            // Dictionary.TryGetValue throw ArgumentNullException. The map is a static field
            // initializer, so it is populated during type initialization, before this method can
            // first run.
            return MediaSizeMap.TryGetValue(mediaName, out mediaSize);
        }

        /// <summary>
        /// Mapping of PDL media size name to MediaSize enum value.
        /// </summary>
        private static readonly Dictionary<string, MediaSize> MediaSizeMap = new Dictionary<string, MediaSize>(StringComparer.OrdinalIgnoreCase)
        {
            {"ANSI_A_8point5x11in", MediaSize.Small},
            {"ANSI_A_Rotated_8point5x11in", MediaSize.Small},
            {"ANSI_B_11x17in", MediaSize.Large},
            {"ANSI_C_17x22in", MediaSize.Large},
            {"ANSI_D_22x34in", MediaSize.Large},
            {"ANSI_E_34x44in", MediaSize.Large},
            {"ANSI_F_28x40in", MediaSize.Large},
            {"Architectural_A_9x12in", MediaSize.Small},
            {"Architectural_B_12x18in", MediaSize.Large},
            {"Architectural_C_18x24in", MediaSize.Large},
            {"Architectural_D_24x36in", MediaSize.Large},
            {"Architectural_E_36x48in", MediaSize.Large},
            {"Architectural_E1_30x42in", MediaSize.Large},
            {"Architectural_E2_26x38in", MediaSize.Large},
            {"Architectural_E3_27x39in", MediaSize.Large},
            {"DIN_2A0_1189x1682mm", MediaSize.Large},
            {"DIN_4A0_1682x2378mm", MediaSize.Large},
            {"DL_99x210mm", MediaSize.Small},
            {"Envelope_A2_4point375x5point75in", MediaSize.Small},
            {"Envelope_Catalog1_6x9in", MediaSize.Small},
            {"Envelope_Comm10_4point125x9point5in", MediaSize.Small},
            {"Envelope_Comm6point75_3point625x6point5in", MediaSize.Small},
            {"Envelope_DL_110x220mm", MediaSize.Small},
            {"Envelope_Monarch_3point875x7point5in", MediaSize.Small},
            {"Envelope_Windsor_3point875x8point875in", MediaSize.Small},
            {"Executive_7point25x10point5in", MediaSize.Small},
            {"Executive_Rotated_7point25x10point5in", MediaSize.Small},
            {"Foolscap_8point5x13in", MediaSize.Small},
            {"General_10x11in", MediaSize.Small},
            {"General_10x13in", MediaSize.Small},
            {"General_10x14in", MediaSize.Small},
            {"General_10x15in", MediaSize.Small},
            {"General_11x12in", MediaSize.Small},
            {"General_11x14in", MediaSize.Small},
            {"General_11x15in", MediaSize.Small},
            {"General_11x19in", MediaSize.Large},
            {"General_12x12in", MediaSize.Small},
            {"General_12x14in", MediaSize.Small},
            {"General_12x19in", MediaSize.Large},
            {"General_3point5x5in", MediaSize.Small},
            {"General_3x5in", MediaSize.Small},
            {"General_4x12in", MediaSize.Small},
            {"General_4x6in", MediaSize.Small},
            {"General_4x8in", MediaSize.Small},
            {"General_5x7in", MediaSize.Small},
            {"General_5x8in", MediaSize.Small},
            {"General_6x8in", MediaSize.Small},
            {"General_7x9in", MediaSize.Small},
            {"General_9x11in", MediaSize.Small},
            {"Govt_Legal_8x13in", MediaSize.Small},
            {"Govt_Letter_8x10in", MediaSize.Small},
            {"Invoice_5point5x8point5in", MediaSize.Small},
            {"ISO_A0_841x1189mm", MediaSize.Large},
            {"ISO_A1_594x841mm", MediaSize.Large},
            {"ISO_A2_420x594mm", MediaSize.Large},
            {"ISO_A3_297x420mm", MediaSize.Large},
            {"ISO_A4_210x297mm", MediaSize.Small},
            {"ISO_A4_Rotated_210x297mm", MediaSize.Small},
            {"ISO_A5_148x210mm", MediaSize.Small},
            {"ISO_A5_Rotated_148x210mm", MediaSize.Small},
            {"ISO_A6_105x148mm", MediaSize.Small},
            {"ISO_A7_74x105mm", MediaSize.Small},
            {"ISO_A8_52x74mm", MediaSize.Small},
            {"ISO_A9_37x52mm", MediaSize.Small},
            {"ISO_A10_26x37mm", MediaSize.Small},
            {"ISO_B0_1000x1414mm", MediaSize.Large},
            {"ISO_B1_707x1000mm", MediaSize.Large},
            {"ISO_B2_500x707mm", MediaSize.Large},
            {"ISO_B3_353x500mm", MediaSize.Large},
            {"ISO_B4_250x353mm", MediaSize.Small},
            {"ISO_B5_176x250mm", MediaSize.Small},
            {"ISO_B6_125x176mm", MediaSize.Small},
            {"ISO_B7_88x125mm", MediaSize.Small},
            {"ISO_B8_62x88mm", MediaSize.Small},
            {"ISO_B9_44x62mm", MediaSize.Small},
            {"ISO_B10_31x44mm", MediaSize.Small},
            {"ISO_C0_917x1297mm", MediaSize.Large},
            {"ISO_C1_648x917mm", MediaSize.Large},
            {"ISO_C2_458x648mm", MediaSize.Large},
            {"ISO_C3_324x458mm", MediaSize.Large},
            {"ISO_C4_229x324mm", MediaSize.Small},
            {"ISO_C5_162x229mm", MediaSize.Small},
            {"ISO_C6_114x162mm", MediaSize.Small},
            {"ISO_C7_81x114mm", MediaSize.Small},
            {"ISO_C8_57x81mm", MediaSize.Small},
            {"ISO_C9_40x57mm", MediaSize.Small},
            {"ISO_C10_28x40mm", MediaSize.Small},
            {"JBusinessCard_55x91mm", MediaSize.Small},
            {"JDoublePostcard_148x200mm", MediaSize.Small},
            {"JDoublePostcard_Rotated_148x200mm", MediaSize.Small},
            {"JIS_B0_1030x1456mm", MediaSize.Large},
            {"JIS_B1_728x1030mm", MediaSize.Large},
            {"JIS_B2_515x728mm", MediaSize.Large},
            {"JIS_B3_364x515mm", MediaSize.Large},
            {"JIS_B4_257x364mm", MediaSize.Small},
            {"JIS_B5_182x257mm", MediaSize.Small},
            {"JIS_B5_Rotated_182x257mm", MediaSize.Small},
            {"JIS_B6_128x182mm", MediaSize.Small},
            {"JIS_B7_91x128mm", MediaSize.Small},
            {"JIS_B8_64x91mm", MediaSize.Small},
            {"JIS_B9_45x64mm", MediaSize.Small},
            {"JIS_B10_32x45mm", MediaSize.Small},
            {"JIS_Chou3_120x235mm", MediaSize.Small},
            {"JIS_Chou4_90x205mm", MediaSize.Small},
            {"JIS_Exec_216x330mm", MediaSize.Small},
            {"JIS_Kaku2_240x332mm", MediaSize.Small},
            {"JPostcard_100x148mm", MediaSize.Small},
            {"K16_184x260mm", MediaSize.Small},
            {"K16_195x270mm", MediaSize.Small},
            {"K16_197x273mm", MediaSize.Small},
            {"K8_260x368mm", MediaSize.Small},
            {"K8_270x390mm", MediaSize.Small},
            {"K8_273x394mm", MediaSize.Small},
            {"Legal_8point5x14in", MediaSize.Small},
            {"LongScan_8point5x34in", MediaSize.Large},
            {"Mutsugiri_203x254mm", MediaSize.Small},
            {"Oficio_216x340mm", MediaSize.Small},
            {"RA0_860x1220mm", MediaSize.Large},
            {"RA1_610x860mm", MediaSize.Large},
            {"RA2_430x610mm", MediaSize.Large},
            {"RA3_305x430mm", MediaSize.Large},
            {"RA4_215x305mm", MediaSize.Small},
            {"SRA0_900x1280mm", MediaSize.Large},
            {"SRA1_640x900mm", MediaSize.Large},
            {"SRA2_450x640mm", MediaSize.Large},
            {"SRA3_320x450mm", MediaSize.Large},
            {"SRA4_225x320mm", MediaSize.Small},
            {"Super_B_13x19in", MediaSize.Large},
            {"Custom", MediaSize.Small},
            {"Unknown", MediaSize.Small},
        };
    }
}
