/*
 * Answers device-model and MCO-version questions from static data. Context names are chosen by
 * matching model names against the device manager's supported devices. MC version maps are built
 * by deserializing embedded SupportedMcos XML resources: a common definitions file first, then one
 * file per device family listed in deviceFamilyMap. Every call reads and deserializes the
 * resources again. The instance side only resolves a code name for the model id given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using MelteRo.Binding;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using McoCommonLib;

namespace MelteRo.Metadata
{
    public class DeviceMetadata
    {
        /// <summary>
        /// Maps each family code to the embedded resource name of that family's MCO definitions.
        /// Its six keys are the keys of every inner dictionary that GetMCVersion returns.
        /// </summary>
        private static Dictionary<string, string> deviceFamilyMap = new Dictionary<string, string>()
        {
            {"EN", "MelteRo.McoTranslation.McoDefinitions.Enterprise.SupportedMcos.xml"},
            {"DI", "MelteRo.McoTranslation.McoDefinitions.DistributedEnterpriseInk.SupportedMcos.xml" },
            {"DL", "MelteRo.McoTranslation.McoDefinitions.DistributedEnterpriseLaser.SupportedMcos.xml"},
            {"DJA", "MelteRo.McoTranslation.McoDefinitions.DesignjetAtlas.SupportedMcos.xml" },
            {"DJS", "MelteRo.McoTranslation.McoDefinitions.DesignjetSirius.SupportedMcos.xml" },
            {"CDM", "MelteRo.McoTranslation.McoDefinitions.Cdm.SupportedMcos.xml" },
        };

        private string deviceModelId = string.Empty;

        private DeviceMetadata()
        {
        }

        public DeviceMetadata(string modelId)
        {
            this.deviceModelId = modelId;
        }

        public string CodeName
        {
            get
            {
                // The code name is fetched from DeviceManager on each read.
                return DeviceManager.Instance.GetModelCodeName(this.deviceModelId);
            }
        }

        public static IDictionary<string, string> GetContextNameForModels(IEnumerable<string> modelNames)
        {
            var dictContextName = new Dictionary<string, string>();
            if (modelNames == null)
            {
                return dictContextName;
            }

            // Distinct is needed because Dictionary.Add throws on a duplicate key. A null list
            // gives an empty dictionary.
            modelNames.Distinct().ToList().ForEach(m =>
            {
                dictContextName.Add(m, GetContextNameForModel(m));
            });

            return dictContextName;
        }

        public static Dictionary<string, Dictionary<string, string>> GetMCVersionForDeviceFamilies(IEnumerable<string> configItems)
        {
            var dictMCVersion = new Dictionary<string, Dictionary<string, string>>();
            if (configItems == null)
            {
                return dictMCVersion;
            }

            configItems.Distinct().ToList().ForEach(m =>
            {
                dictMCVersion.Add(m, GetMCVersion(m));
            });

            return dictMCVersion;
        }

        private static string GetContextNameForModel(string modelName)
        {
            var supportedDevices = DeviceManager.Instance.SupportedDevices;

            //For known non-Jetdirect devices - send empty string.
            if (IsModel(supportedDevices, "Samsung", modelName)
                || IsModel(supportedDevices, "Canon", modelName)
                || IsModel(supportedDevices, "Zebra", modelName))
            {
                return string.Empty;
            }

            return "Jetdirect";
        }

        /// <summary>
        /// Returns true on the first supported device whose product name and family both equal the
        /// arguments, compared case-sensitively. No match, or any exception while scanning, gives
        /// false.
        /// </summary>
        private static bool IsModel(System.Collections.ObjectModel.ReadOnlyCollection<OzDevice> supportedDevices, string FamilyName, string modelName)
        {
            bool bJetdirect = false;

            try
            {
                foreach (var item in supportedDevices)
                {
                    if (item.ProductName.Equals(modelName) && item.Family.Equals(FamilyName))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return bJetdirect;
        }

        /// <summary>
        /// Builds a map from family code to version for one config item. Example: if the common
        /// file gives Start 2.0, then EN, DI, DL, DJA and DJS all map to 2.0, and only CDM reads
        /// its own file, getting its version or NOT_SUPPORTED. With no common entry, all six
        /// families read their own files.
        /// </summary>
        private static Dictionary<string, string> GetMCVersion(string configItem)
        {
            Dictionary<string, string> dictMCVersion = new Dictionary<string, string>();
            var commonMcosPath = "MelteRo.McoTranslation.McoDefinitions.CommonMcos.xml";
            var commonMCVersion = GetMCVersionForDeviceFamily(configItem, commonMcosPath);
            foreach (var item in deviceFamilyMap)
            {
                // if there is a common McoDefinitions for an item, use it for all device types except CDM
                if (!string.IsNullOrEmpty(commonMCVersion) && !item.Key.Equals("CDM"))
                {
                    dictMCVersion.Add(item.Key, commonMCVersion);
                    continue;
                }

                string deviceFamilyMcoPath = item.Value;
                string mcoVersion = GetMCVersionForDeviceFamily(configItem, deviceFamilyMcoPath);
                if (!string.IsNullOrEmpty(mcoVersion))
                {
                    dictMCVersion.Add(item.Key, mcoVersion);
                }
                else
                {
                    dictMCVersion.Add(item.Key, "NOT_SUPPORTED");
                }
            }

            return dictMCVersion;
        }

        private static string GetMCVersionForDeviceFamily(string configItem, string xmlFilePath)
        {
            McoDefinitions deserializeMcoDefinition;

            string mcoStart = string.Empty;
            Assembly assembly = Assembly.GetExecutingAssembly();

            try
            {
                using (var stream = assembly.GetManifestResourceStream(xmlFilePath))
                {
                    // A resource name not found in the assembly returns an empty string instead of
                    // throwing.
                    if (stream == null)
                    {
                        return mcoStart;
                    }

                    var serializer = new XmlSerializer(typeof(McoDefinitions));
                    deserializeMcoDefinition = serializer.Deserialize(stream) as McoDefinitions;
                }

                // A missing definition, Metadata, MCVersion or Start yields null rather than
                // empty, and callers treat both the same through IsNullOrEmpty.
                mcoStart = deserializeMcoDefinition.McoDefinition.Where(x => x.id.Equals(configItem)).FirstOrDefault()?.Metadata?.MCVersion?.Start;
            }
            catch (Exception ex)
            {
                // Any deserialization or lookup error is logged and becomes an empty result.
                // GetMCVersion then reports NOT_SUPPORTED for a family file, or falls through to
                // the family files when the common file failed.
                MelteRoraryLog.Error(string.Format("src = DeviceMetadata method = GetMCVersionForDeviceFamily configItem = {0} xmlFilePath = {1} exceptionType = {2} message = {3} ",
                                            configItem,
                                            xmlFilePath,
                                            ex.GetType(),
                                            ex.Message));
                mcoStart = string.Empty;
            }

            return mcoStart;
        }
    }
}
