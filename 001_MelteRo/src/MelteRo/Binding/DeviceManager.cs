using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using EapNetworkLib;
using EapXmlRepository;

namespace MelteRo.Binding
{
    /// <summary>
    /// An implementation of the IDeviceManager interface that 
    /// supports management of device information.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        #region Singleton
        /// <summary>
        /// Gets the singleton instance of DeviceManager.
        /// </summary>
        /// <value>The singleton instance of DeviceManager.</value>
        public static DeviceManager Instance
        {
            // The instance is created by a static initializer, so the first access loads and
            // validates the catalog file; a load failure surfaces as a
            // TypeInitializationException.
            get { return SingletonInstance; }
        }
        #endregion

        #region Constants

        /// <summary>
        /// The device XML file name
        /// </summary>
        public const string DeviceXml = "SupportedDevices.xml";

        /// <summary>
        /// The device XSD file name
        /// </summary>
        public const string DeviceSchema = "DeviceDescription.xsd";
        #endregion

        /// <summary>
        /// The logger class instance.
        /// </summary>
        static readonly IEapLogger Log = EapLog.BindingLog;

        /// <summary>
        /// The singleton instance.
        /// </summary>
        static readonly DeviceManager SingletonInstance = new DeviceManager();
        /// <summary>
        /// Keys are device Ids as written in the catalog. Formatted ids are added later by
        /// non-exact matching. The dictionary has no locking, so concurrent lookups that add
        /// entries are not synchronised.
        /// </summary>
        private Dictionary<string, OzDevice> supportedDevices = new Dictionary<string, OzDevice>();

        private XPathBuilder pathBuild;
        private XmlNamespaceManager devNsMgr;

        /// <summary>
        /// Private Constructor for Singleton ensures only a one instance of DeviceManager is ever created.
        /// </summary>
        DeviceManager()
        {
            // Load Supported devices from xml file
            LoadOzDevices();
        }

        #region Device Information

        /// <summary>
        /// Given the model name, find the code name
        /// </summary>
        /// <param name="modelName"> One of the devices supported </param>
        /// <returns></returns>
        public string GetModelCodeName(string modelName)
        {
            var modelIdFormatted = FormatModelId(modelName);
            OzDevice ozDevice;
            string codeName = string.Empty;

            if (supportedDevices.TryGetValue(modelIdFormatted, out ozDevice))
            {
                codeName = ozDevice.CodeName;
            }
            return codeName;
        }

        /// <summary>
        /// Takes the model and formats it to all upper case and then removes whitespace.
        /// </summary>
        /// <param name="modelName">Name of the model.</param>
        /// <returns></returns>
        public string FormatModelId(string modelName)
        {
            // "LaserJet 400 m" becomes "LASERJET400M". Only space characters are removed; tabs and
            // other whitespace stay. A null model name throws.
            modelName = modelName.ToUpperInvariant();
            return modelName.Replace(" ", string.Empty);
        }

        /// <summary>
        /// Given the device code name, find the device model name
        /// </summary>
        /// <param name="codeName">one of the device code names </param>
        /// <returns></returns>
        public string GetDeviceModelName(string codeName)
        {
            var devModelName = string.Empty;
            foreach (var item in supportedDevices)
            {
                // Ordinal, case-sensitive comparison; the first match in dictionary enumeration
                // order wins, and an empty result means no code name matched.
                if (item.Value.CodeName.Equals(codeName))
                {
                    devModelName = item.Value.Id;
                    break;
                }
            }
            return devModelName;
        }

        /// <summary>
        /// GetRequestDelay is the delay time in miliseconds to wait between requests.  Important for some older devices.
        /// </summary>
        /// <param name="id">Model id or serial number</param>
        /// <param name="deviceInstance">device object</param>
        /// <returns>The GetRequestDelay for the device with the given id</returns>
        public int GetRequestDelay(string id, DeviceInstance deviceInstance)
        {
            int getRequestDelay = OzDevice.DefaultRequestDelay;
            OzDevice ozDevice;
            // This lookup may add a new exact-match entry to supportedDevices as a side effect.
            Instance.GetDeviceReference(id, out ozDevice);

            if (ozDevice != null)
            {
                getRequestDelay = ozDevice.GetRequestDelay;
            }
            else
            {
                // Get device list for instance
                foreach (DeviceInstanceIdentity devId in deviceInstance.DeviceIdentities)
                {
                    var delay = devId.DeviceReference.GetRequestDelay;
                    // A zero delay in a resolved reference is treated as unset, and the search
                    // moves on to the next identity.
                    if (delay > 0)
                    {
                        getRequestDelay = delay;
                        break;
                    }
                }
            }
            return getRequestDelay;
        }

        /// <summary>
        /// Gets the reboot delay estimate for the given device id
        /// </summary>
        /// <param name="id">Model id or serial number</param>
        /// <param name="deviceInstance">device object</param>
        /// <returns>The reboot delay estimate in seconds for the device with the given id</returns>
        public int GetRebootDelay(string id, DeviceInstance deviceInstance)
        {
            // This matches OzDevice.DefaultAverageRebootSpeed but is written as a separate
            // literal, so the two values have to be changed together.
            int rebootDelay = 240;  // return default value if other cannot be found by the following logic.
            OzDevice ozDevice;
            Instance.GetDeviceReference(id, out ozDevice);

            if (ozDevice != null)
            {
                rebootDelay = ozDevice.AverageRebootSpeed;
            }
            else
            {
                // Get device list for instance
                foreach (DeviceInstanceIdentity devId in deviceInstance.DeviceIdentities)
                {
                    int aveRebootSpeed = devId.DeviceReference.AverageRebootSpeed;
                    if (aveRebootSpeed > 0)
                    {
                        rebootDelay = aveRebootSpeed;
                        break;
                    }
                }
            }
            return rebootDelay;
        }

        /// <summary>
        /// Find a device property list for a device that may have an out of device tree
        /// model name convention
        /// </summary>
        /// <param name="id">Model id or serial number</param>
        /// <param name="deviceInstance">device object</param>
        /// <returns>The bool result indicating useHttpKeepAlives is true</returns>
        public bool GetUseHttpKeepAlives(string id, DeviceInstance deviceInstance)
        {
            bool useHttpKeepAlives = false;
            OzDevice ozDevice;
            Instance.GetDeviceReference(id, out ozDevice);

            if (ozDevice != null)
            {
                useHttpKeepAlives = ozDevice.UseHttpKeepAlives;
            }
            else
            {
                // Get device list from instance
                foreach (DeviceInstanceIdentity devId in deviceInstance.DeviceIdentities)
                {
                    bool useKeepAlivesFlag = devId.DeviceReference.UseHttpKeepAlives;
                    // Any single identity that asks for keep-alives turns them on for the whole
                    // instance.
                    if (useKeepAlivesFlag)
                    {
                        useHttpKeepAlives = true;
                        break;
                    }
                }
            }
            return useHttpKeepAlives;
        }

        #endregion

        #region Device Resolution Logic
        /// <summary>
        /// Loads the supported devices from the device XML file, validated against the device schema.
        /// </summary>
        private void LoadOzDevices()
        {
            // Load File
            var doc = new EapXmlDocument();
            // Schema validation runs before parsing, so the OzDevice parsers assume a well-formed
            // structure.
            doc.LoadAndValidateFiles(this, DeviceXml, DeviceSchema);

            pathBuild = new XPathBuilder(doc.DefaultPrefix);
            devNsMgr = doc.NsMgr;

            // Load Schema/Device information from File/Document
            var devices = doc.CreateNavigator().Select(pathBuild.QualifiedXPathRecursiveDescendant(false, OzDevice.DeviceElement), doc.NsMgr);
            foreach (XPathNavigator device in devices)
            {
                var ozDevice = new OzDevice(device, doc, pathBuild);
                // Add throws on a duplicate or null Id, which stops construction of the singleton.
                supportedDevices.Add(ozDevice.Id, ozDevice);
            }
        }
        #region Get Device


        /// <summary>
        /// returns ReadOnlyCollection of SupportedDevices
        /// </summary>
        /// <value>The ReadOnlyCollection of SupportedDevices.</value>
        public ReadOnlyCollection<OzDevice> SupportedDevices
        {
            get
            {
                List<OzDevice> devices = new List<OzDevice>();
                foreach (KeyValuePair<string, OzDevice> pair in supportedDevices)
                {
                    devices.Add(pair.Value);
                }
                return new ReadOnlyCollection<OzDevice>(devices);
            }
        }

        /// <summary>
        /// Get a reference to a specific OzDevice based on the identity passed in.  Includes special case
        /// for not exactmatch condition in Ozbox handling.
        /// </summary>
        /// <param name="id">Device Instance Identity</param>
        /// <param name="devRef">The device reference.</param>
        /// <returns>true if device is contained in supported devices or if not exactmatch identity requirement is met.</returns>
        public bool GetDeviceReference (string id, out OzDevice devRef)
        {
            // Exact lookup uses the id as given, with no formatting, while non-exact entries are
            // stored under an upper-cased id with spaces removed.
            bool bretval = supportedDevices.TryGetValue(id, out devRef);
            if (!bretval)
            {
                bretval = GetDeviceReferenceWithNotExactMatch(id, out devRef);
            }
            return bretval;
        }
        /// <summary>
        /// If not exact match is set, we search the id for the match with the longest identity that is actually a subset of the
        /// id being queried.
        /// </summary>
        /// <param name="id">Device Instance Identity to match when IdExactMatch is false.</param>
        /// <param name="devRef">Return a copy that is exact match</param>
        /// <returns>true if device is candidate to be a not exact match originator.</returns>
        private bool GetDeviceReferenceWithNotExactMatch (string id, out OzDevice devRef)
        {
            bool bretval = false;
            devRef = null;
            // StartsWith uses culture-sensitive, case-sensitive comparison against the raw id.
            // With key "M40" and id "M402dn" there is a match; with id "m402dn" there is not.
            List<KeyValuePair<string, OzDevice>> candidates = supportedDevices.Where(i => i.Value.IdExactMatch == false)
                                                                     .Where(i => id.StartsWith(i.Key)).ToList();
            // Order by Key ... since the model names are specified as very specific starting strings and the .Value.IdExactMatch
            // does not matter, the queried id can be used if it is more and more specific than the value in the
            // table.  Only the one single longest subset string that matches is the only one that should to be used to
            // regenerate a new exact match device identity based on this one.
            if (candidates.Count != 0)
            {
                // The longest key wins. For keys "M4" and "M40" with id "M402n", "M40" is chosen;
                // on equal lengths the later candidate wins.
                KeyValuePair <string, OzDevice> kvp = candidates.Aggregate((first, next) => first.Key.Length > next.Key.Length ? first : next);

                // The out value is the catalog template, not the new exact copy that gets stored.
                devRef = kvp.Value;
                // With id "M402 dn" the stored key is "M402DN". A later exact lookup with the
                // unformatted id misses and goes through this search again.
                id = id.ToUpperInvariant().Replace(" ", "");  
                OzDevice newDev = new OzDevice (devRef);
                newDev.Id = id;
                newDev.ProductName = id;
                newDev.IdExactMatch = true;
                // The check keeps repeated queries from throwing on Add.
                if (!supportedDevices.Keys.Contains(newDev.Id))
                {
                    supportedDevices.Add(newDev.Id, newDev);  // rebuild table entries with exact match ids on demand.
                }
                bretval = true;
            }
            return bretval;
        }

        /// <summary>
        /// Prop to get the pathBuild.
        /// </summary>
        /// <value>The pathBuild.</value>
        public XPathBuilder DevicePathBuilder
        {
            get
            {
                return pathBuild;
            }
        }
        /// <summary>
        /// Prop to get the devNsMgr
        /// </summary>
        /// <value>The devNsMgr.</value>
        public XmlNamespaceManager DeviceNsMgr
        {
            get
            {
                return devNsMgr;
            }
        }




        #endregion
        #endregion


    }
}
