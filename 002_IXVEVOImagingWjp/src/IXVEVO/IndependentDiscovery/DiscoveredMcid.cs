/*
 * Extracts fields from a device's BitronicsId text. ParseMcid pulls the MCL, MCT and MCV values
 * and checks each one through the shared IsValid helper, against fixed lists or version syntax. It
 * then joins them into one string. ParseFamilyName returns the MDL value. Rejected non-empty
 * values are logged as warnings.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Imaging.Wjp.Moabdevice.Client;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.IndependentDiscovery
{
    public class DiscoveredMcid
    {
        private static readonly ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryAgent));
        private static readonly List<string> ValidManagementContractLevels = new List<string>() {
            "DI", "DJA", "DJS", "DL", "EN", "FL", "CDM"
        };

        private static readonly List<string> ValidManagementContractTypes = new List<string>(){ "PR", "MF", "SC" };

        public static string ParseMcid(DeviceNode deviceNode)
        {
            // The BitronicsId property contains the Management Contract ID in the raw discovery data.
            if (String.IsNullOrEmpty(deviceNode.BitronicsId))
            {
                return null;
            }

            // Each pattern takes the text after its key up to the first following semicolon. A
            // missing key, or one with no semicolon after it, yields an empty string, which
            // validation then rejects. For example, 'MCL:DI;MCT:PR;MCV:1.0;' gives DI, PR and 1.0.
            string level = Regex.Match(deviceNode.BitronicsId, "(?<=MCL:).*?(?=;)").Value;
            string type = Regex.Match(deviceNode.BitronicsId, "(?<=MCT:).*?(?=;)").Value;
            string version = Regex.Match(deviceNode.BitronicsId, "(?<=MCV:).*?(?=;)").Value;

            // Validate that the type and level are valid values and that the version is a valid version format (e.g. TY:1.0.0)
            if (IsValidMCType(deviceNode, type) && IsValidMCLevel(deviceNode, level) && IsValidMCVersion(deviceNode, version))
            {
                // The values keep their original case, because only the lookups upper-case them;
                // the example above gives 'MCType:PR|MCLevel:DI|MCVersion:1.0'. The checks stop at
                // the first failure, so each node logs at most one warning.
                return "MCType:" + type + "|MCLevel:" + level + "|MCVersion:" + version;
            }
            else
            {
                return null;
            }
        }

        private static bool IsValidMCType(DeviceNode deviceNode, string mcType)
        {
            return IsValid(deviceNode, mcType, "MC type", MCTypesContain);
        }

        private static bool MCTypesContain(string mcType)
        {
            // The value is upper-cased before the lookup, so 'pr' is accepted as PR.
            return ValidManagementContractTypes.Contains(mcType.ToUpperInvariant());
        }

        private static bool IsValidMCLevel(DeviceNode deviceNode, string mcLevel)
        {
            return IsValid(deviceNode, mcLevel, "MC level", MCLevelsContain);
        }

        private static bool MCLevelsContain(string mcLevel)
        {
            return ValidManagementContractLevels.Contains(mcLevel.ToUpperInvariant());
        }

        private static bool IsValidMCVersion(DeviceNode deviceNode, string mcVersion)
        {
            return IsValid(deviceNode, mcVersion, "MC version", ParseVersion);
        }

        private static bool ParseVersion(string mcVersion)
        {
            Version v;
            // Version.TryParse needs at least major and minor parts, so '1.0' passes but '1'
            // fails.
            return Version.TryParse(mcVersion, out v);
        }

        private static bool IsValid(DeviceNode deviceNode, string value, string valueType, Func<string, bool> validator)
        {
            // Empty values fail without a trace; only non-empty values that the validator rejects
            // are logged.
            if (String.IsNullOrEmpty(value))
            {
                return false;
            }

            bool isValid = validator(value);
            if (!isValid)
            {
                _tracer.Warning("Discovery, model=" + deviceNode.DeviceModel + ", serial=" + deviceNode.SerialNum + ", mac=" + deviceNode.AddressMac + ", msg=Unknown value " + value + " for " + valueType);
            }

            return isValid;
        }

        public static string ParseFamilyName(DeviceNode deviceNode)
        {
            // The BitronicsId property contains the Family name in the raw discovery data.
            if (String.IsNullOrEmpty(deviceNode.BitronicsId))
            {
                return null;
            }

            // Returns an empty string, not null, when the MDL key or its closing semicolon is
            // absent.
            string family = Regex.Match(deviceNode.BitronicsId, "(?<=MDL:).*?(?=;)").Value;
            return family;
        }
    }
}
