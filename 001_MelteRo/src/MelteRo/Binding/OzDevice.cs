using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using EapXmlRepository;

namespace MelteRo.Binding
{

    /// <summary>
    /// Encapsulates the device identification and behavior unique to an Office Connected device.
    /// </summary>
    public class OzDevice : EapDevice
    {
        #region Constants

        public const string DefaultAdminValue = "admin";
        public const int DefaultAverageRebootSpeed        = 240;
        public const int DefaultRequestDelay              =   0;
        public const bool DefaultUseKeepAlives            =   false;

        public const string DevicesElement                = "Devices";
        
        public const string DeviceElement                 = "Device";
        public const string DeviceIdentityElement         = "DeviceIdentity";
        public const string DeviceIdElement               = "DeviceId";
        public const string DeviceClassElement            = "DeviceClass";

        public const string FwVersionsElement             = "FwVersions";
        public const string FwVersionElement              = "FwVersion";
        public const string MatchAttribute                = "Match";

        public const string DeviceGroupElement            = "DeviceGroup";
        public const string ProductNameElement            = "ProductName";
        public const string CodeNameElement               = "CodeName";
        public const string FamilyElement                 = "Family";

        public const string DeviceBehaviorElement         = "DeviceBehavior";
        public const string DefaultAdminElement           = "DefaultAdmin";
        public const string AverageRebootSpeedElement     = "AverageRebootSpeed";
        public const string GetRequestDelayElement        = "GetRequestDelay";
        public const string UseHttpKeepAlivesElement      = "UseHttpKeepAlives";

        public const string IncludeValueAttribute         = "include";
        public const string ExcludeValueAttribute         = "exclude";

        #endregion

        #region Member Data

        private string productName = String.Empty;
        private string family = String.Empty;
        
        private string codeName = String.Empty;
        private int averageRebootSpeed = DefaultAverageRebootSpeed;
        private string defaultAdmin = DefaultAdminValue;
        private int getRequestDelay = OzDevice.DefaultRequestDelay;
        private bool useHttpKeepAlives = OzDevice.DefaultUseKeepAlives;

        private List<string> fwVersionsWhitelist = new List<string>();
        private List<string> fwVersionsBlacklist = new List<string>();

        #endregion

        #region Construction

        /// <summary>
        /// Instantiates an empty device reference.
        /// </summary>
        public OzDevice()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="ozDevice">Source device to copy from</param>
        public OzDevice(OzDevice ozDevice)
        {
            // Update device identity and device behavior nodes with the new values
            CodeName = ozDevice.CodeName;
            AverageRebootSpeed = ozDevice.AverageRebootSpeed;
            // The class specification is shared by reference, so attributes added through the copy
            // also appear on the source device.
            DeviceClassSpec = ozDevice.DeviceClassSpec;
            DefaultAdmin = ozDevice.DefaultAdmin;
            DeviceType = ozDevice.DeviceType;
            Family = ozDevice.Family;
            Id = ozDevice.Id;
            IdExactMatch = ozDevice.IdExactMatch;
            ProductName = ozDevice.ProductName;
            GetRequestDelay = ozDevice.GetRequestDelay;
            UseHttpKeepAlives = ozDevice.UseHttpKeepAlives;
            fwVersionsWhitelist = new List<string>(ozDevice.fwVersionsWhitelist);
            fwVersionsBlacklist = new List<string>(ozDevice.fwVersionsBlacklist);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OzDevice"/> class.
        /// </summary>
        /// <param name="devNode">The device node.</param>
        /// <param name="devDoc">The document.</param>
        /// <param name="pathBuild">The path build.</param>
        public OzDevice(XPathNavigator devNode, EapXmlDocument devDoc, XPathBuilder pathBuild)
        {
            // LoadInstance runs the four parsers in a fixed order; an element that is absent
            // leaves the defaults from the field initialisers in place.
            LoadInstance(devNode, devDoc, pathBuild);
        }

        /// <summary>
        /// A generic device reference.
        /// </summary>
        /// <param name="devType">Type of the dev.</param>
        /// <param name="id">The device id.</param>
        /// <param name="name">The device name.</param>
        public OzDevice(DeviceType devType, string id, string name) : base(devType, id)
        {
            // The field is set directly, so a null name stays null here instead of being turned
            // into an empty string the way the ProductName setter would.
            productName = name;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Loads an instance of OzDevice from the provided XML definition and document.
        /// </summary>
        /// <param name="devNode">The device node.</param>
        /// <param name="devDoc">The device document.</param>
        /// <param name="pathBuild">The path build.</param>
        public void LoadInstance(XPathNavigator devNode, EapXmlDocument devDoc, XPathBuilder pathBuild)
        {
            // Identity is parsed first so that Id is set before the caller uses it as the
            // dictionary key.
            ParseDeviceIdentity(devNode, devDoc, pathBuild);
            ParseDeviceClassSpecification(devNode, devDoc, pathBuild);
            ParseDeviceGroup(devNode, devDoc, pathBuild);
            ParseDeviceBehavior(devNode, devDoc, pathBuild);
        }

        /// <summary>
        /// Parses the device behavior.
        /// </summary>
        /// <param name="devNode">The device node.</param>
        /// <param name="devDoc">The device document.</param>
        /// <param name="pathBuild">The path build.</param>
        private void ParseDeviceBehavior(XPathNavigator devNode, EapXmlDocument devDoc, XPathBuilder pathBuild)
        {
            var devBehavior = devNode.SelectSingleNode(pathBuild.QualifiedXPath(false, DeviceBehaviorElement), devDoc.NsMgr);
            if (devBehavior == null) return;

            // AverageRebootSpeed is overwritten even when its element is missing, so the result
            // then depends on what NodeValueAsInt returns for an absent node and may not be the
            // 240 default.
            averageRebootSpeed = EapXml.NodeValueAsInt(devDoc.NsMgr, devBehavior, pathBuild.QualifiedXPath(false, AverageRebootSpeedElement));

            var getDelay = devBehavior.SelectSingleNode(pathBuild.QualifiedXPath(false, GetRequestDelayElement), devDoc.NsMgr);
            if (getDelay != null)
            {
                // ValueAsInt throws if the text is not an integer, which aborts loading of the
                // whole catalog.
                getRequestDelay = getDelay.ValueAsInt;
            }

            var keepAlive = devBehavior.SelectSingleNode(pathBuild.QualifiedXPath(false, UseHttpKeepAlivesElement), devDoc.NsMgr);
            if (keepAlive != null)
            {
                // ValueAsBoolean takes the XML boolean forms, "true"/"false" and "1"/"0", and
                // throws on any other text.
                UseHttpKeepAlives = keepAlive.ValueAsBoolean;
            }
            // A missing DefaultAdmin element falls back to "admin"; an empty value is also
            // replaced by the property setter's rule when it is set through DefaultAdmin.
            defaultAdmin = EapXml.NodeValueAsString(devBehavior, pathBuild, DefaultAdminElement, devDoc.NsMgr) ?? DefaultAdminValue;
        }

        /// <summary>
        /// Parses the device group.
        /// </summary>
        /// <param name="devNode">The device node.</param>
        /// <param name="devDoc">The device document.</param>
        /// <param name="pathBuild">The path build.</param>
        private void ParseDeviceGroup(XPathNavigator devNode, EapXmlDocument devDoc, XPathBuilder pathBuild)
        {
            var devGroup = devNode.SelectSingleNode(pathBuild.QualifiedXPath(false, DeviceGroupElement), devDoc.NsMgr);
            if (devGroup != null)
            {
                // Each missing child resolves to an empty string, so ProductName, CodeName and
                // Family are never null after parsing.
                ProductName = EapXml.NodeValueAsString(devGroup, pathBuild, ProductNameElement, devDoc.NsMgr) ?? String.Empty;
                CodeName = EapXml.NodeValueAsString(devGroup, pathBuild, CodeNameElement, devDoc.NsMgr) ?? String.Empty;
                Family = EapXml.NodeValueAsString(devGroup, pathBuild, FamilyElement, devDoc.NsMgr) ?? String.Empty;
            }
            else
            {
                // The fields are reset even without a DeviceGroup, so reloading an existing
                // instance clears values left from an earlier load.
                ProductName = string.Empty;
                CodeName = string.Empty;
                Family = string.Empty;
            }
        }

        /// <summary>
        /// Parses the device class specification.
        /// </summary>
        /// <param name="devNode">The device node.</param>
        /// <param name="devDoc">The device document.</param>
        /// <param name="pathBuild">The path build.</param>
        private void ParseDeviceClassSpecification(XPathNavigator devNode, EapXmlDocument devDoc, XPathBuilder pathBuild)
        {
            var devClassNode = devNode.SelectSingleNode(pathBuild.QualifiedXPath(false, DeviceClassElement), devDoc.NsMgr);
            // Without a DeviceClass element the existing DeviceClassSpec is kept unchanged.
            if (devClassNode == null) return;

            DeviceClassSpec = new DeviceClassSpecification(devClassNode, devDoc, pathBuild);
        }

        /// <summary>
        /// Parses the device identity.
        /// </summary>
        /// <param name="devNode">The device node.</param>
        /// <param name="devDoc">The device document.</param>
        /// <param name="pathBuild">The path build.</param>
        private void ParseDeviceIdentity(XPathNavigator devNode, EapXmlDocument devDoc, XPathBuilder pathBuild)
        {
            string sNamspace = devDoc.NsMgr.LookupNamespace(devDoc.DefaultPrefix);
            var devIdNode = devNode.SelectSingleNode(pathBuild.QualifiedXPath(false, DeviceIdentityElement), devDoc.NsMgr);
            // Both the DeviceIdentity node and the default namespace are needed, because the
            // ExactMatch and Match attributes are looked up in that namespace; without either one,
            // Id stays unset.
            if ((devIdNode == null) || (sNamspace == null)) return;

            Id = EapXml.NodeValueAsString(devIdNode, pathBuild, DeviceIdElement, devDoc.NsMgr);
            // A missing attribute gives an empty string, which leaves IdExactMatch at its
            // inherited value. Only a literal "false", in any case, turns exact matching off.
            if (string.Equals(devIdNode.GetAttribute("ExactMatch", sNamspace).ToString(), "false", StringComparison.CurrentCultureIgnoreCase))
            {
                IdExactMatch = false;
            }

            // fw version list is based by default on whitelisting until include or exclude changes this to blacklist.
            bool whiteList = true;
            // Find all the FwVersions elements
            var fwListIterator = devIdNode.Select(pathBuild.QualifiedXPath(false, FwVersionsElement), devDoc.NsMgr);
            while (fwListIterator.MoveNext())
            {
                var fwElem = fwListIterator.Current;
                if (fwElem == null)
                {
                    continue;
                }
                // see if whitelist or blacklist
                if (fwElem.MoveToAttribute(MatchAttribute, sNamspace))
                {
                    // The comparison is case-sensitive and ordinal, so "Include" selects the
                    // blacklist. The flag carries over to later FwVersions elements that have no
                    // Match attribute.
                    whiteList = fwElem.Value.Equals(IncludeValueAttribute);  // "include" value is whitelist, everything else is blacklist
                    // MoveToAttribute moved the navigator onto the attribute; it must be back on the
                    // element before child FwVersion nodes can be selected. If the move failed, the
                    // navigator is still on the element.
                    fwElem.MoveToParent();  // move back to FwVersions element.
                }
                // get each version element in this fwVersions element.
                var fwVersionsIterator = fwElem.Select(pathBuild.QualifiedXPath(false, FwVersionElement), devDoc.NsMgr);
                while (fwVersionsIterator.MoveNext())
                {
                    var fwVersionElem = fwVersionsIterator.Current;
                    if (fwVersionElem == null) continue;

                    if (whiteList)
                    {
                        // Duplicates are not removed. Each Load call appends to the lists, so
                        // loading twice into the same instance doubles the entries.
                        fwVersionsWhitelist.Add(fwVersionElem.Value);
                    }
                    else
                    {
                        fwVersionsBlacklist.Add(fwVersionElem.Value);
                    }
                }
            }
            // the fw version black and white lists are populated.
        }

        /// <summary>
        /// Whether Firmware Version is black-listed for this device
        /// </summary>
        /// <param name="fwVersion"></param>
        /// <returns>whether or not the fw version is excluded for this device.</returns>
        public bool FirmwareVersionExcluded(string fwVersion)
        {
            // Matching is exact and case-sensitive. The blacklist is checked before the whitelist
            // in GetFwSupportStatus, so a version that appears in both lists is reported as not
            // supported.
            return fwVersionsBlacklist.Contains(fwVersion) ? true : false;
        }
        /// <summary>
        /// Checks if the firmware version is white-listed.  Empty whitelist means nothing is white-listed.
        /// </summary>
        /// <param name="fwVersion"></param>
        /// <returns>whether or not the fw version is known.</returns>
        public bool FirmwareVersionIncluded(string fwVersion)
        {
            return fwVersionsWhitelist.Contains(fwVersion) ? true : false;
        }

        /// <summary>
        /// Whether Firmware Version is supported for this device
        /// </summary>
        /// <returns>DeviceSupportStatus.DeviceFwNotSupported if in the black list,
        /// DeviceSupportStatus.DeviceSupported if in the white list,
        /// otherwise DeviceSupportStatus.DeviceFwUnknown.</returns>
        public DeviceSupportStatus GetFwSupportStatus(string fwVer)
        {
            // An excluded version gives NotSupported, a listed version gives Supported, and
            // anything else, including any version when the whitelist is empty, gives Unknown.
            DeviceSupportStatus status = DeviceSupportStatus.DeviceSupported;
            if (FirmwareVersionExcluded(fwVer))
            {
                status = DeviceSupportStatus.DeviceFwNotSupported;
            }
            else if (!FirmwareVersionIncluded(fwVer))
            {
                status = DeviceSupportStatus.DeviceFwUnknown;
            }
            return status;
        }
        /// <summary>
        /// Gets a readonly collection of all the whitelisted fw versions.
        /// </summary>
        public ReadOnlyCollection<string> FwVersionsWhitelist {
            get
            {
                // Each call returns a snapshot, so later list changes do not show in a collection
                // the caller already holds.
                return new ReadOnlyCollection<string>(fwVersionsWhitelist.ToList());
            }
        }

        /// <summary>
        /// Create an XML element for OzDevice.  Parent node will be null.
        /// </summary>
        /// <returns>A new XmlElement containing this OzDevice.</returns>
        public XmlElement CreateElement()
        {
            XmlDocument doc = new XmlDocument();
            // The document uses the catalog's namespace and prefix from the DeviceManager
            // singleton, so that singleton must have loaded first. Only an empty Devices root is
            // created; nothing from this device is written into it.
            XmlElement albumsElem = doc.CreateElement(
            DeviceManager.Instance.DevicePathBuilder.DefaultNsPrefix,
            DevicesElement,
            DeviceManager.Instance.DeviceNsMgr.LookupNamespace(DeviceManager.Instance.DevicePathBuilder.DefaultNsPrefix));
            doc.AppendChild(albumsElem);
            return albumsElem;
        }
        #endregion

        #region OzDevice Specific Properties
        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        public string ProductName
        {
            get { return productName; }
            // Null is stored as an empty string so callers can compare without null checks.
            set { productName = value ?? ""; }
        }

        /// <summary>
        /// Gets or sets the average reboot speed.
        /// </summary>
        public int AverageRebootSpeed
        {
            get { return averageRebootSpeed; }
            set { averageRebootSpeed = value; }
        }

        /// <summary>
        /// Gets or sets the default administrator username.
        /// </summary>
        public string DefaultAdmin
        {
            get { return defaultAdmin; }
            // Both null and empty fall back to "admin", so the property never returns an empty
            // name.
            set { defaultAdmin = String.IsNullOrEmpty(value) ? DefaultAdminValue : value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use HTTP keep-alive connections.
        /// </summary>
        public bool UseHttpKeepAlives
        {
            get { return useHttpKeepAlives; }
            set { useHttpKeepAlives = value; }
        }

        /// <summary>
        /// Gets or sets the delay time for HTTP GET requests during device discovery.
        /// </summary>
        public int GetRequestDelay
        {
            get { return getRequestDelay; }
            set { getRequestDelay = value; }
        }

        /// <summary>
        /// Gets or sets the code name.
        /// </summary>
        public string CodeName
        {
            get { return codeName; }
            set { codeName = value ?? ""; }
        }

        /// <summary>
        /// Gets or sets the device family.
        /// </summary>
        public string Family
        {
            get { return family; }
            set { family = value ?? ""; }
        }
        #endregion


    }
}
