using System;
using EapNetworkLib;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Globalization;
using EapXmlRepository;

namespace MelteRo.Binding
{
    /// <summary>
    /// A management contract with level, type and version, built either from values or parsed from
    /// a raw identifier string.
    /// </summary>
    public class DeviceClassManagementContract
    {
        private DeviceClassManagementContract() { }

        /// <summary>
        /// Creates the specified managmenet contract.
        /// </summary>
        /// <returns>the instance.</returns>
        public static DeviceClassManagementContract Create( ManagementContractLevel level, ManagementContractType type,decimal version, string mcRaw)
        {
            DeviceClassManagementContract mco = new DeviceClassManagementContract
            {
                ManagementContractLevel = level,
                ManagementContractType = type,
                Version = version,
                McidRaw = mcRaw
            };

            return mco;
        }

        /// <summary>
        /// Accepts "MCType:x|MCVersion:y|MCLevel:z" or the "MCT:x;MCL:y;MCV:z;" form. Null is
        /// returned for empty input, an incomplete match or an unknown level or type.
        /// </summary>
        public static DeviceClassManagementContract Create(string rawManagementContractId)
        {
            if (String.IsNullOrEmpty(rawManagementContractId))
            {
                return null;
            }

            string level = Regex.Match(rawManagementContractId, "(?<=MCLevel:)[^|]*").Value;
            string method = Regex.Match(rawManagementContractId, "(?<=MCType:).*?(?=\\|)").Value;
            // The version and the level run to the next '|' or to the end of the string.
            string mcVersion = Regex.Match(rawManagementContractId, "(?<=MCVersion:)[^|]*").Value;
            string rawMC = rawManagementContractId;
            bool bFoundMatch = false; 

            if (!String.IsNullOrEmpty(method) && !String.IsNullOrEmpty(level) && !String.IsNullOrEmpty(mcVersion))
            {
                bFoundMatch = true;
            }
            else // try WPP formatting
            {
                level = Regex.Match(rawManagementContractId, "(?<=MCL:).*?(?=;)").Value;
                method = Regex.Match(rawManagementContractId, "(?<=MCT:).*?(?=;)").Value;
                // In this format each field, including the version, must end with ';'.
                mcVersion = Regex.Match(rawManagementContractId, "(?<=MCV:).*?(?=;)").Value;
                if (!String.IsNullOrEmpty(method) && !String.IsNullOrEmpty(level) && !String.IsNullOrEmpty(mcVersion))
                {
                    bFoundMatch = true;
                }
            }
            
            
            if (bFoundMatch)
            {
                // IsDefined is case-sensitive while Parse ignores case, so the level must match
                // the enum name exactly. The type is parsed ignoring case, and an unknown type
                // gives null.
                if (!Enum.IsDefined(typeof(ManagementContractLevel), level) || !Enum.TryParse(method, true, out ManagementContractType type))
                {
                    return null;
                }
                return Create((ManagementContractLevel)Enum.Parse(typeof(ManagementContractLevel), level, true),
                    type, GetVersion(mcVersion), rawMC);    
            }
            return null;
           
        }

        /// <summary>
        /// Gets the mcid raw.
        /// </summary>
        /// <value>The mcid raw.</value>
        public string McidRaw { get; set; }

        /// <summary>
        /// Gets the normalized Management Contract Id in an MCType:Polling|MCVersion:1.0|MCLevel:Full
        /// format.
        /// </summary>
        /// <value>The normalized managemenet contract id.</value>
        public string McidNormalized
        {
            get
            {
                string mcId = null;
                if (!String.IsNullOrEmpty(McidRaw))
                {
                    //Normalize the Management Contract Id into only one format.
                    //The device Ids are in the MCT:17530;MCL:17530;MCV:1.1 format.
                    //The WPP Ids are in   MCType:Polling|MCVersion:1.0|MCLevel:Full format.
                    mcId = McidRaw?.Replace("MCT:", "MCType:").Replace("MCL:", "MCLevel:").Replace("MCV:", "MCVersion:").Replace(";", "|");
                    if (mcId.EndsWith("|"))
                    {
                        mcId = mcId.TrimEnd(new char[] { '|' });
                    }
                }
                return mcId;
            }

        }

        /// <summary>
        /// Gets the management contract level.
        /// </summary>
        /// <value>The management contract level.</value>
       
        public ManagementContractLevel ManagementContractLevel { get; private set; } 

        /// <summary>
        /// Gets the management contract type.
        /// </summary>
        /// <value>The management contract type.</value>
        public ManagementContractType ManagementContractType { get; private set; } 

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public decimal Version { get; set; }

        /// <summary>
        /// An unparsable version becomes 0, and parsing uses the invariant culture.
        /// </summary>
        private static decimal GetVersion(string mcVersion)
        {
            if (!decimal.TryParse(mcVersion, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal ret))
            {
                ret = 0M;
            }
            return ret;
        }
    }
}
