/*
 * Parses a three-part descriptor string into a device type, a level and a version.
 * CreateMCInfoFromString hands the string to ConvertToMCInfo, which splits it on '|' into exactly
 * three parts and takes the text after the first ':' of each part. The first two values go through
 * ConvertToMCType and ConvertToMCLevel, and the third goes to System.Version. For example
 * "T:MF|L:EN|V:2.1" gives MultiFunction, Enterprise and 2.1. Malformed shapes return null, while
 * unknown codes throw.
 */
using System;

namespace McoTranslation.Message
{
    public class MCInfo
    {
        public MCType Type
        {
            get;
            internal set;
        }
        public MCLevel Level
        {
            get;
            internal set;
        }

        public Version Version
        {
            get;
            internal set;
        }

        public static MCInfo CreateMCInfoFromString(string mcInfo)
        {
            return ConvertToMCInfo(mcInfo);
        }

        private static MCInfo ConvertToMCInfo(string mcValue)
        {
            // Null or empty input, a part count other than three, or an empty value part all
            // return null instead of throwing.
            if (string.IsNullOrEmpty(mcValue))
            {
                return null;
            }
            var mcInformation = new MCInfo();
            var mcValues = mcValue.Split("|".ToCharArray());
            if(mcValues==null || mcValues.Length != 3)
            {
                return null;
            }

            // Index 1 is the text between the first and second ':', so "T:MF:x" yields "MF". A
            // part with no ':' has no index 1 and throws IndexOutOfRangeException.
            string mcTypeValue = mcValues[0].Split(":".ToCharArray())[1];
            string mcLevelValue = mcValues[1].Split(":".ToCharArray())[1];
            string mcVersionValue = mcValues[2].Split(":".ToCharArray())[1];

            if(string.IsNullOrEmpty(mcTypeValue) || string.IsNullOrEmpty(mcLevelValue)|| string.IsNullOrEmpty(mcVersionValue))
            {
                return null;
            }

            mcInformation.Type = ConvertToMCType(mcTypeValue);
            mcInformation.Level = ConvertToMCLevel(mcLevelValue);
            // Version throws for text it cannot parse, including a bare "2", because it needs at
            // least a major and a minor component.
            mcInformation.Version = new Version(mcVersionValue);

            return mcInformation;
        }

        private static MCType ConvertToMCType(string mcTypeValue)
        {
            MCType type = MCType.MultiFunction;
            if (mcTypeValue != null)
            {
                // Matching is exact and case-sensitive, so "pr" or " PR" falls to the default
                // branch and throws, as does a null value.
                switch (mcTypeValue)
                {
                    case "PR":
                        type = MCType.Printer;
                        break;
                    case "MF":
                        type = MCType.MultiFunction;
                        break;
                    case "SC":
                        type = MCType.Scanner;
                        break;
                    default:
                        throw new InvalidOperationException("Wrong MC Type");
                }
            }
            else {
                throw new InvalidOperationException("Wrong MC Type");
            }

            return type;
        }

        private static MCLevel ConvertToMCLevel(string mcLevelValue)
        {
            MCLevel type = MCLevel.Enterprise;
            if (mcLevelValue != null)
            {
                // This uses the same exact matching as the type codes. Any code outside these nine
                // throws InvalidOperationException, so the whole parse fails instead of returning
                // null.
                switch (mcLevelValue)
                {
                    case "EN":
                        type = MCLevel.Enterprise;
                        break;
                    case "DI":
                        type = MCLevel.DistributedInkJet;
                        break;
                    case "CDM":
                        type = MCLevel.Cdm;
                        break;
                    case "CCD":
                        type = MCLevel.Ccd;
                        break;
                    case "DL":
                        type = MCLevel.DistributedLaserJet;
                        break;
                    case "FL":
                        type = MCLevel.Fleet;
                        break;
                    case "DJA":
                        type = MCLevel.DesignjetAtlas;
                        break;
                    case "DJS":
                        type = MCLevel.DesignjetSirius;
                        break;
                    case "Zebra":
                        type = MCLevel.Zebra;
                        break;
                    default:
                        throw new InvalidOperationException("Wrong MC Level");
                }                
            }
            else
            {
                throw new InvalidOperationException("Wrong MC Level");
            }

            return type;
        }
    }
}
