using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using EapNetworkLib;
using EapXmlRepository;
using System.Xml;

namespace MelteRo.Binding
{
    /// <summary>
    /// Item Binding definition
    /// </summary>
    public sealed class BindingFactory
    {
        #region Config Constants
        /// <summary>
        /// The name of the config file that contains the item binding information.
        /// </summary>
        public const string ConfigItemXml = "BindingItems.xml";

        /// <summary>
        /// The name of the schema for the config file that contains the item binding information.
        /// </summary>
        public const string ConfigItemSchema = "BindingTypes.xsd";

        /// <summary>
        /// the name of the root element for Binding items.
        /// </summary>
        public const string BindingElement = "Binding";
        /// <summary>
        /// the name of the element for containing BindingHint elements.
        /// </summary>
        public const string BindingHintsElement = "BindingHints";
        /// <summary>
        /// the name of the element for a BindingHint element.
        /// </summary>
        public const string BindingHintElement = "BindingHint";
        /// <summary>
        /// the name of the element for containing binding item elements.
        /// </summary>
        public const string BindingItemsElement = "BindingItems";
        /// <summary>
        /// the name of the element for a configuration item element.
        /// </summary>
        public const string ConfigurationItemElement = "ConfigurationItem";
        /// <summary>
        /// the name of the element for a package item element.
        /// </summary>
        public const string PackageItemElement = "PackageItem";
        /// <summary>
        /// the name of the element for an applicability specification.
        /// </summary>
        public const string ApplicabilityElement = "Applicability";
        /// <summary>
        /// the name of the element for an applicability ref.
        /// </summary>
        public const string ApplicabilityRefElement = "ApplicabilityRef";
        /// <summary>
        /// the name of the element for a list of device identities.
        /// </summary>
        public const string DeviceIdentitiesElement = "DeviceIdentities";
        /// <summary>
        /// the name for the element that identifies a package for a package item.
        /// </summary>
        public const string PackageIdElement = "PackageId";
        /// <summary>
        /// the namespace-qualified attribute for identifying the package document.
        /// </summary>
        public const string DocumentIdAttribute = "DocumentId";

        // For inclusion / exclusion specification
        /// <summary>
        /// the namespace-qualifed element for identifying the application being identified.
        /// </summary>
        public const string AppIdAttribute = "AppId";
        /// <summary>
        /// the namespace qualified attribute for identifying the application type of the item.
        /// </summary>
        public const string AppTypeAttribute = "AppType";
        /// <summary>
        /// the value of the application type attribute for a device include specification.
        /// </summary>
        public const string IncludeValueAttribute = "include";
        /// <summary>
        /// the value of the application type attribute for a device exclude specification.
        /// </summary>
        public const string ExcludeValueAttribute = "exclude";

        //For Device Identities
        public const string ExactMatchAttribute = "ExactMatch";
        #endregion
        /// <summary>
        /// All binding diagnostics in this class go to the shared binding log, so one log shows why
        /// an item did or did not bind.
        /// </summary>
        private static readonly IEapLogger Log = EapLog.BindingLog;

        /// <summary>
        /// The instance is built eagerly when the type initialises, so the catalogue is loaded
        /// once; a load or schema failure surfaces as a type initialisation failure on first use of
        /// Instance.
        /// </summary>
        private static BindingFactory _instance = new BindingFactory();

        /// <summary>
        /// A dictionary of package information, indexed by itemId.
        /// </summary>
        private readonly Dictionary<string, EapItem> indexedBindingItems = new Dictionary<string, EapItem>();


        /// <summary>
        /// Gets the uniqe <see cref="BindingFactory"/> instance.
        /// </summary>
        /// <returns>The local <see cref="BindingFactory"/> instance.</returns>
        public static BindingFactory Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Access the namespace manager used to specify the binding item namespace.
        /// </summary>
        public XmlNamespaceManager BindingItemNsMgr { get; private set; }

        /// <summary>
        /// generates xml paths to reference binding items
        /// </summary>
        public XPathBuilder PathBuild { get; private set; }

        /// <summary>
        /// generates xml paths to reference binding items
        /// </summary>
        public XPathBuilder BindingItemBuilder
        {
            get { return PathBuild; }
        }

        /// <summary>
        /// Creates a default "DatBindResult" that is not bound.
        /// </summary>
        /// <param name="operationType">the type of operation involved in binding</param>
        /// <param name="reason">the reason for the error when binding</param>
        /// <returns>DatBindResult for an unbound item with some contextual information.</returns>
        private static DatBindResult CreateUnboundResult(RequestOperationType operationType, ItemBindStatusType reason)
        {
            return new DatBindResult(operationType) {BindStatus = reason};
        }

        /// <summary>
        /// Prints debug messages when the Do2 device binder is unable to bind to a device.
        /// </summary>
        /// <param name="message">Message describing binding problem</param>
        /// <param name="model">DeviceInstance of the device being bound</param>
        /// <param name="boundIdentity">Binding clue matched for binding (from BindingItems.xml)</param>
        private void PrintDebugMessage(bool isError, string message, DeviceInstance model, string boundIdentity)
        {
            // The error and debug branches write the same lines at different levels; keep them in
            // step when one changes.
            if (isError)
            {
                Log.Error(message);
                foreach (DeviceInstanceIdentity identity in model.DeviceIdentities)
                {
                    Log.Error("Model identity: " + identity.Model + " Firmware identity: " + identity.FwVersion);
                }
                // An empty bound identity is skipped; a null one would throw here, so callers pass
                // string.Empty when nothing bound.
                if (boundIdentity.Length > 0)
                {
                    Log.Error("Bound identity: " + boundIdentity);
                }
            }
            else
            {
                Log.Debug(message);
                foreach (DeviceInstanceIdentity identity in model.DeviceIdentities)
                {
                    Log.Debug("Model identity: " + identity.Model + " Firmware identity: " + identity.FwVersion);
                }
                if (boundIdentity.Length > 0)
                {
                    Log.Debug("Bound identity: " + boundIdentity);
                }
            }
        }

        /// <summary>
        /// Loads configuration items for the application from the appropriate XML file.
        /// </summary>
        private void LoadBindingItems()
        {
            //load XML file
            EapXDocument doc = EapXml.LoadEapXDocument(this, ConfigItemXml, ConfigItemSchema);
            // The namespace manager and path builder must be set before any item is built, because
            // each item constructor takes them and every later XPath query depends on them.
            BindingItemNsMgr = doc.NsMgr;
            PathBuild = new XPathBuilder(doc.DefaultNsPrefix);
            // extract individual item definitions
            string itemPath = PathBuild.QualifiedXPath(true, BindingItemsElement, ConfigurationItemElement);
            foreach (XElement xmlAdditionalInfo in doc.XPathSelectElements(itemPath, doc.NsMgr))
            {
                var configurationItem = new ItemConfigOz(xmlAdditionalInfo, doc.NsMgr, PathBuild);
                // Dictionary.Add throws on a duplicate id, so a catalogue with a repeated item id
                // fails the whole load.
                indexedBindingItems.Add(configurationItem.Id, configurationItem);
            }

            itemPath = PathBuild.QualifiedXPath(true, BindingItemsElement, PackageItemElement);
            foreach (XElement xmlPackageItem in doc.XPathSelectElements(itemPath, doc.NsMgr))
            {
                var packageItem = new ItemPackage(xmlPackageItem, doc.NsMgr, PathBuild);
                // Configuration and package items share one dictionary, so an id used by both
                // kinds also throws here.
                indexedBindingItems.Add(packageItem.Id, packageItem);
            }
        }

        /// <summary>
        /// Attempts to get the configuration item information for the given item identifier.
        /// </summary>
        /// <param name="itemId">the item identifier to search for.</param>
        /// <param name="item">the item information for the identifier.</param>
        /// <returns>true if the item identifier is found in the collection</returns>
        private bool TryConfigItem(string itemId, out EapItem item)
        {
            return indexedBindingItems.TryGetValue(itemId, out item);
        }

        /// <summary>
        /// This is the main constructor for the binding items factory.
        /// </summary>
        private BindingFactory()
        {
            LoadBindingItems();
        }

        /// <summary>
        /// Access an indexed collection of binding items to examine the dictionary.
        /// </summary>
        public Dictionary<string, EapItem> IndexedConfigItems
        {
            // This hands out the live dictionary, not a copy; changes made through it affect every
            // later binding.
            get { return indexedBindingItems; }
        }


        /// <summary>
        /// Retrieves the binding information for the given device and configuration information.
        /// </summary>
        /// <param name="access">access information for the device</param>
        /// <param name="options">options for the request</param>
        /// <returns>value indicating whether the device model was discovered.</returns>
        public DeviceInstance GetDeviceBinding(DeviceAccess access, RequestOptions options)
        {
            DeviceInstance discoveryResult = DiscoveryFactory.Instance.GetDiscoveryInfo(access, options);
            // An unrecognisable device keeps its discovery status as is; support status is only
            // worked out for devices that were recognised.
            if (discoveryResult.SupportStatus != DeviceResultCode.UnrecognizableDevice)
            {
                discoveryResult.SetInstanceSupportStatus(options);
            }
            return discoveryResult;
        }


        /// <summary>
        /// Attempts to bind an item to a target package
        /// </summary>
        /// <param name="operationType">the request operation to bind</param>
        /// <param name="itemId">The OID of the OzPackageItem</param>
        /// <returns>An EapBindingPackage containing the package id of the package or an error message, if the binding fails for any reason</returns>
        public EapBindingPackage GetPackageItemBinding(RequestOperationType operationType, string itemId)
        {
            EapBindingPackage bindResult;
            EapItem item;
            if (TryConfigItem(itemId, out item))
            {
                ItemPackage pkgItem = item as ItemPackage;
                // A known id that names a configuration item is a catalogue or caller error and
                // throws, while an unknown id only returns a failed status.
                if (pkgItem != null)
                    bindResult = GetPackageBinding(operationType, pkgItem);
                else
                    throw new EapException("System Error - Item requested is not a package item " + itemId);
            }
            else
            {
                bindResult = new EapBindingPackage(operationType) { BindStatus = ItemBindStatusType.ItemBindFailedItemUnknown };
            }
            return bindResult;
        }

        /// <summary>
        /// Attempts to bind a given item to a target device, configuration information and type of transformation
        /// </summary>
        /// <param name="devModel">The target device model and firmware</param>
        /// <param name="operationType">the request operation to bind</param>
        /// <param name="itemId">The oid of the configuration item</param>
        /// <returns>An EapBindingConfigItem containing the transform id of the document or an error if the binding fails for any reason</returns>
        public DatBindResult GetConfigItemBinding(DeviceInstance devModel, RequestOperationType operationType, string itemId)
        {
            DatBindResult bindResult;
            EapItem item;
            if (TryConfigItem(itemId, out item))
            {

                ItemConfigOz cfgItem = item as ItemConfigOz;

                // Like the package path, a wrong item kind throws but an unknown id returns
                // ItemBindFailedItemUnknown.
                if (cfgItem != null)
                    bindResult = GetItemBinding(devModel, operationType, cfgItem);
                else
                    throw new EapException("System Error - Item requested is not a config item, " + itemId);
            }
            else
            {
                bindResult = CreateUnboundResult(operationType, ItemBindStatusType.ItemBindFailedItemUnknown);
            }
            return bindResult;
        }

        /// <summary>
        /// Gets the specified config item.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="configItem">the config item.</param>
        /// <returns><c>true</c> if the item is found; otherwise, <c>false</c>.</returns>
        /// <exception cref="EapException">if the item is not a config item</exception>
        public bool GetConfigItem(string itemId, out ItemConfigOz configItem)
        {
            EapItem item;
            bool found = IndexedConfigItems.TryGetValue(itemId, out item);
            if (!found)
            {
                // Unlike TryConfigItem, an unknown id throws here; false is only returned when the
                // id names a non-configuration item.
                throw new EapException("System Error - Item requested is not a config item, " + itemId);
            }
            if (item is ItemConfigOz)
            {
                configItem = (ItemConfigOz)item;
            }
            else
            {
                configItem = null;
                found = false;
            }
            return found;
        }
        /// <summary>
        /// Gets a package item binding for the specified operation and package.
        /// </summary>
        /// <param name="operationType">the operation of interest.</param>
        /// <param name="packageItemIdentifier">the package for which to obtain binding information</param>
        /// <returns>binding information for the given package in support of the specified operation.</returns>
        private EapBindingPackage GetPackageBinding(RequestOperationType operationType, ItemPackage packageItemIdentifier)
        {
            var bindResults = new EapBindingPackage(operationType) { RequestOperation = operationType };
            string prefix = BindingItemNsMgr.LookupNamespace(PathBuild.DefaultNsPrefix);
            // Only the first binding hint of a package item is read; any further hints are
            // ignored, and an item with no hints throws.
            XPathNavigator nav = packageItemIdentifier.BindingHints.ElementAt(0).CreateNavigator();
            nav.MoveToChild(BindingElement, prefix);
            if (nav.MoveToChild(PackageIdElement, prefix)) // include the package id element.
            {
                bindResults.BindStatus = ItemBindStatusType.ItemBindSucceeded; // Next, include the package ID.
                bindResults.PackageId = nav.Value;
                // The DocumentId attribute is only read when the default prefix resolves to a
                // namespace; otherwise DocumentId stays unset even if present.
                if (prefix != null && nav.MoveToAttribute(DocumentIdAttribute, prefix))
                {
                    bindResults.DocumentId = nav.Value;
                }
            }
            // ItemBindUnused is the status left by the constructor, so it still holding here means
            // no PackageId element was found.
            if (bindResults.BindStatus == ItemBindStatusType.ItemUnbound)
            {
                bindResults.BindStatus = ItemBindStatusType.ItemBindFailedNotSupportedOnDevice;
                Log.Debug("Package " + packageItemIdentifier.Id + " not supported");
            }
            return bindResults;
        }


        // The following methods contain the actual logic for bin - the above methods
        // contain the setup and maintenance logic before/after binding.


        /// <summary>
        /// Completes binding to the item (by building the DatBindResult) given a confirmed
        /// match between a device and the bind hints for the item.
        /// </summary>
        /// <param name="ci">configuration item of interest</param>
        /// <param name="boundModel">identifier of the matching device class</param>
        /// <param name="bindingHint">identifier of the matching binding hint</param>
        /// <param name="criteria">describe how the device and item matched (and may be used in subsequent supportability checks)</param>
        /// <param name="requestOperation">The operation type of the Binding</param>
        /// <returns><b>DatBindResult</b> containing information about the binding.</returns>
        private DatBindResult CompleteBindingGivenMatch(ItemConfigOz ci, RequestOperationType requestOperation, string boundModel, XElement bindingHint, BindCriteria criteria)
        {
            // based on the item's application specification for the bound device(s)
            XElement applicability = bindingHint.XPathSelectElement("ozbind:" + ApplicabilityElement, BindingItemNsMgr);
            // appType becomes null when the attribute is missing and stays empty when there is no
            // Applicability element; both end in the unknown-type exception below.
            string appType = string.Empty;
            if (null != applicability)
            {
                string ns = BindingItemNsMgr.LookupNamespace(PathBuild.DefaultNsPrefix);
                if (ns != null) appType = applicability.Attribute(XName.Get(AppTypeAttribute, ns))?.Value;
            }
            DatBindResult boundResult;
            if (null != appType && appType.Equals(IncludeValueAttribute))
            {
                if (null != ci)
                {
                    // work out binding from the XSLT transformation hints
                    string xpathBindingExpr = "ozbind:Binding[@ozbind:RequestOperation='" + requestOperation.ToString().ToLowerInvariant() + "']";
                    XElement bindingElement = bindingHint.XPathSelectElement(xpathBindingExpr, BindingItemNsMgr);
                   
                    // An include hint with no Binding for this operation is reported as an
                    // unsupported transform rather than thrown, so other hints can still be tried.
                    if (null == bindingElement)
                    {
                        boundResult = CreateUnboundResult(requestOperation, ItemBindStatusType.ItemBindFailedXformTypeNotSupported);
                    }
                    else
                    {
                        boundResult = new DatBindResult(requestOperation, criteria)
                                          {
                                              BoundIdentity = boundModel,
                                              BindStatus = ItemBindStatusType.ItemBindSucceeded,
                                              XFormId = bindingElement.Value
                                          };
                    }
                }
                else
                {
                    throw new EapException("Bound item of unknown type");
                }
            }
            else if (null != appType && appType.Equals(ExcludeValueAttribute))
            {
                // work out binding as an exclusion
                boundResult = new DatBindResult(requestOperation, criteria)
                                  {
                                      BoundIdentity = boundModel,
                                      BindStatus = ItemBindStatusType.ItemBindSucceededItemExcludedOnDevice
                                  };
            }
            else
            {
                // Any value other than include or exclude throws, which stops the whole binding
                // attempt instead of skipping the hint.
                throw new EapException("Unknown Applicability type");
            }
            return boundResult;
        }








        #region supportability

        /// <summary>
        /// Gets the binding (XForm / ID) for a configuration item for a particular device.
        /// </summary>
        /// <param name="devModel">the device for which to obtain item support</param>
        /// <param name="requestOperation">The operation type of the Configuration Item (whether Get / Set etc.,)</param>
        /// <param name="ci">information about a configuration item</param>
        /// <returns>a <b>DatBindResult</b> with verification support information / transformation ID</returns>
        private DatBindResult GetItemBinding(DeviceInstance devModel, RequestOperationType requestOperation, ItemConfigOz ci)
        {
            // 1/2) try to bind to device model and firmware first
            DatBindResult boundResult = BindOnModelFw(ci, requestOperation, devModel);
            // Order of precedence: model and firmware first, then family, then device class
            // attributes; a later stage only runs while nothing is bound.
            if (!boundResult.IsBound)
            {
                // Family and attribute binding are only tried for supported devices; unsupported
                // ones can bind only on model or firmware.
                if (devModel.IsSupported)
                {
                    if (devModel.HasFamily)
                    {
                        DatBindResult familyResults = BindOnFamily(ci, requestOperation, devModel);
                        if (familyResults.IsBound)
                        {
                            boundResult = familyResults;
                        }
                        else if (familyResults.IsMoreSpecificError(boundResult.BindStatus))
                        {
                            boundResult = familyResults;
                        }
                    }

                    if (!boundResult.IsBound)
                    {
                        // 3) try to bind on device class and tag
                        DatBindResult deviceClassResults = BindOnAttributes(ci, requestOperation, devModel);
                        if (deviceClassResults.IsBound)
                        {
                            boundResult = deviceClassResults;
                        }
                        else if (deviceClassResults.IsMoreSpecificError(boundResult.BindStatus))
                        {
                            boundResult = deviceClassResults;
                        }
                    }
                }
                if (!boundResult.IsBound)
                {
                    PrintDebugMessage(false, "Item " + ci.Id + " not supported on ", devModel, string.Empty);
                }
            }

            // Log the result
            Log.DebugFormat("Bind: ({0}) item {1} / op {2} / xform {3} / device {4}", boundResult.BindStatus, ci.Id,
                            requestOperation, boundResult.XFormId, boundResult.BoundIdentity);

            // add other OID information on response values
            boundResult.ChangeCausesReboot = ci.CausesReboot;
            boundResult.IsManagedByDss = ci.IsManagedByDss;
            boundResult.ResponseContents = ci.ValueContents;
            boundResult.ResponseType = ci.ValueType;
            boundResult.CausesSnmpV1V2ReadAccessChange = ci.CausesSnmpV1V2ReadAccess;
            

            // Return the result
            return boundResult;
        }

        /// <summary>
        /// Bind on the family of the device (e.g. Patriot) 
        /// </summary>
        /// <param name="boundItem">item being bound</param>
        /// <param name="requestOperation">operation being bound</param>
        /// <param name="model">device on which binding is being attempted</param>
        /// <returns>a <b>DatBindResult</b> representing the results of binding on family</returns>
        private DatBindResult BindOnFamily(ItemConfigOz boundItem, RequestOperationType requestOperation, DeviceInstance model)
        {
            DatBindResult bestDatBindResult = CreateUnboundResult(requestOperation, ItemBindStatusType.ItemUnbound);
            foreach (var bindingHint in boundItem.BindingHints)
            {
                foreach (var identity in model.DeviceIdentities)
                {
                    if (identity.HasFamily)
                    {
                        // The family is pasted into the XPath literal unescaped, so a family value
                        // containing an apostrophe breaks the expression.
                        string xPathBindFamily = "ozbind:Applicability[ozdevice:DeviceFamily='" + identity.Family + "']";
                        if (bindingHint.XPathSelectElement(xPathBindFamily, BindingItemNsMgr) != null)
                        {
                            bestDatBindResult = CompleteBindingGivenMatch(boundItem, requestOperation, identity.Model, bindingHint, new BindCriteriaFamily(identity.Family));
                            if (bestDatBindResult.IsBound)
                                break;//stop checking device identities						
                        }
                    }
                }
                // Without a match the result keeps the last matched hint's outcome, not the most
                // specific error, unlike the other stages.
                if (bestDatBindResult.IsBound)
                    break;//stop because it is bound
            }
            return bestDatBindResult;
        }

        /// <summary>
        /// checks to see if ExactMatch="false" attribute exists. If exists the DeviceID is replaced for the matching appHint and then replaced by the original after matching
        /// </summary>
        /// <param name="appHint">the individual applicable hint</param>
        /// <param name="model">device on which binding is being attempted</param>
        /// <param name="Itemname"> item being bound</param>
        /// <remarks>Returns replaced deviceID else empty string</remarks>
        private string UpdateDeviceIdBasedOnExactMatch(XElement appHint, DeviceInstance model, string Itemname)
        {
            // Returns the DeviceId text before it was overwritten, or empty when nothing was
            // changed; the caller uses a non-empty value to trigger the revert.
            string UpdateDeviceID = string.Empty;
            try
            {
                var ns = string.Empty;
                //Getting applicability DeviceIdentities to check the ExactMatch element
                foreach (XElement element in appHint.XPathSelectElements("ozbind:Applicability/ozbind:DeviceIdentities/ozdevice:DeviceIdentity", BindingItemNsMgr))
                {
                    if (element != null)
                    {
                        // Namespace relative to the document being evaluated, i.e. BindingItems.xml or api.xml
                        ns = BindingItemNsMgr.LookupNamespace("ozdevice");
                        if (ns != null)
                        {
                            string exactMatchVal = element.Attribute(XName.Get(ExactMatchAttribute, ns))?.Value;
                            // A non-exact identity matches when the device model contains the
                            // identity text, e.g. identity "LASERJET" matches model "LASERJET500".
                            if (exactMatchVal == "false" && model.DeviceModel.Contains(element.Value))
                            {
                                UpdateDeviceID = element.XPathSelectElement("ozdevice:DeviceId", BindingItemNsMgr).Value;
                                Log.Info("DeviceId binding element for " + Itemname + " changing from " + element.Value + " to " + model.DeviceModel);
                                // This writes into the cached catalogue XML, so the matching query
                                // sees the device's own model; it must be reverted after binding
                                // or later lookups see the wrong id.
                                element.XPathSelectElement("ozdevice:DeviceId", BindingItemNsMgr).Value = model.DeviceModel;
                                // Only the first non-exact identity that matches is rewritten.
                                return UpdateDeviceID;
                            }
                        }
                    }
                }
            }
            catch (EapXmlDocumentException eapXmlDocExc)
            {
                 Log.Error("binding item=" + Itemname + ", message=Failed to determine if exact match is required, exception type=" + eapXmlDocExc.GetType().Name + ", exception message=" + eapXmlDocExc.Message);
            }
            return UpdateDeviceID;
        }

        /// <summary>
        /// Replaces ExactMatch="false" back to the original DeviceID after binding
        /// </summary>
        /// <param name="appHint">the individual applicable hint</param>
        /// <param name="UpdateDeviceId">The deviceID obtained from UpdateDeviceIdBasedOnExactMatch</param>
        /// <param name="Itemname"> item being bound</param>
        private void RevertDeviceIdBasedOnExactMatch(XElement appHint, string UpdateDeviceId, string Itemname)
        {
            try
            {
                var ns = string.Empty;
                //Getting applicability DeviceIdentities to check the "ExactMatch" element
                foreach (XElement element in appHint.XPathSelectElements("ozbind:Applicability/ozbind:DeviceIdentities/ozdevice:DeviceIdentity",BindingItemNsMgr))
                {
                    if (element != null)
                    {
                        // Namespace relative to the document being evaluated, i.e. BindingItems.xml or api.xml
                        ns = BindingItemNsMgr.LookupNamespace("ozdevice");
                        if (ns != null)
                        {
                            string exactMatchVal = element.Attribute(XName.Get(ExactMatchAttribute, ns))?.Value;
                            // The element is found again by containment, since after the rewrite
                            // its text is the device model rather than the original id.
                            if (exactMatchVal == "false" && element.Value.Contains(UpdateDeviceId))
                            {
                                Log.Info("DeviceId binding element for " + Itemname + " changing from " + element.Value + " to " + UpdateDeviceId);
                                element.XPathSelectElement("ozdevice:DeviceId", BindingItemNsMgr).Value = UpdateDeviceId;
                            }
                        }
                    }
                }
            }
            catch (EapXmlDocumentException eapXmlDocExc)
            {
                Log.Error("binding item=" + Itemname +", message=Failed to determine if exact match is required, exception type=" + eapXmlDocExc.GetType().Name + ", exception message=" + eapXmlDocExc.Message);
            }
        }

        /// <summary>
        /// Bind on the model and/or the firmware of the device.
        /// </summary>
        /// <param name="boundItem">item being bound</param>
        /// <param name="requestOperation">operation being bound</param>
        /// <param name="model">device on which binding is being attempted</param>
        /// <returns>a <b>DatBindResult</b> representing the results of binding on model and firmware</returns>
        private DatBindResult BindOnModelFw(ItemConfigOz boundItem, RequestOperationType requestOperation, DeviceInstance model)
        {
            DatBindResult bestDatBindResult = CreateUnboundResult(requestOperation, ItemBindStatusType.ItemUnbound);
            // Loop through each possible binding hint, with each instance identity, try to bind on the MID
            // i.e. each element in the BindingHints element
            foreach (XElement bindingHint in boundItem.BindingHints)
            {
                DatBindResult loopBindResult = CreateUnboundResult(requestOperation, ItemBindStatusType.ItemUnbound);

                foreach (var identity in model.DeviceIdentities)
                {
                    // The identity model is pasted into the XPath literal unescaped; a model
                    // containing an apostrophe breaks the expression.
                    string xPathBindModel = "ozbind:Applicability/ozbind:DeviceIdentities[ozdevice:DeviceIdentity/ozdevice:DeviceId='" + identity.Model + "']";
                    // The rewrite must run before the query below and be undone right after,
                    // whatever the result, so the shared catalogue is left unchanged.
                    string UpdateDeviceID = UpdateDeviceIdBasedOnExactMatch(bindingHint, model, boundItem.Name);
                    DatBindResult results;
                    try
                    {
                        results = BindHintToIdentity(boundItem, requestOperation, bindingHint.XPathSelectElements(xPathBindModel, BindingItemNsMgr), model, bindingHint);
                    }
                    finally
                    {
                        //Revert deviceID to original state
                        if(UpdateDeviceID!=string.Empty)
                        {
                            RevertDeviceIdBasedOnExactMatch(bindingHint, UpdateDeviceID, boundItem.Name);
                        }
                    }
                    // BindHintToIdentity never returns null, so this test always passes.
                    if (results != null)
                    {
                        if (results.IsBound)
                        {
                            loopBindResult = results;
                            break;
                        }
                        if (results.IsMoreSpecificError(loopBindResult.BindStatus))
                        {
                            loopBindResult = results;
                        }
                        // A firmware match is tried only after the model query for the same
                        // identity fails to bind.
                        xPathBindModel = "ozbind:Applicability/ozbind:DeviceIdentities[ozdevice:FirmwareVersions='" + identity.FwVersion + "']";
                        results = BindHintToIdentity(boundItem, requestOperation, bindingHint.XPathSelectElements(xPathBindModel, BindingItemNsMgr), model, bindingHint);
                        // A firmware result also stops the identity loop when it is only a more
                        // specific error, so later identities are not tried for this hint.
                        if (results.IsBound || results.IsMoreSpecificError(loopBindResult.BindStatus))
                        {
                            loopBindResult = results;
                            break;
                        }
                    }
                }

                if (loopBindResult.IsBound)
                {
                    if (!bestDatBindResult.IsBound)
                    {
                        bestDatBindResult = loopBindResult;
                    }
                    else if (loopBindResult.Criteria.IsMoreSpecific(bestDatBindResult.Criteria))
                        bestDatBindResult = loopBindResult;
                }
                else if (loopBindResult.IsMoreSpecificError(bestDatBindResult.BindStatus))
        	    {
        		    bestDatBindResult = loopBindResult;
        	    }
            }

            return bestDatBindResult;
        }

        /// <summary>
        /// Bind a device to an item, given the identity and a set of hints.
        /// </summary>
        /// <param name="boundItem">item being bound</param>
        /// <param name="requestOperation">operation being bound</param>
        /// <param name="model">device on which binding is being attempted</param>
        /// <param name="bindElements">hints describing which devices the item is bound to</param>
        /// <param name="appHint">hint being bound</param>
        /// <returns><b>DatBindResult</b> containing information about the binding.</returns>
        private DatBindResult BindHintToIdentity(ItemConfigOz boundItem, RequestOperationType requestOperation, IEnumerable<XElement> bindElements, DeviceInstance model, XElement appHint)
        {
            DatBindResult bestDatBindResult = CreateUnboundResult(requestOperation, ItemBindStatusType.ItemUnbound);
            // The hints are materialised once so the emptiness test and the loop do not run the
            // XPath query twice.
            XElement[] elements = bindElements as XElement[] ?? bindElements.ToArray();

            if (elements.Any()) // does it contain the matched device identities
            {
                foreach (XElement bindElement in elements)
                {
                    // Loop through the instance identities for the matched identities
                    // in the bindings
                    var crit = new BindCriteriaModelFw(bindElement, BindingItemNsMgr);
                    List<string> boundModels;
                    // check to see if binding 	
                    if (crit.Binds(model, out boundModels))
                    {
                        // Only the first model returned by the criteria is reported as the bound
                        // identity.
                        DatBindResult results = CompleteBindingGivenMatch(boundItem, requestOperation, boundModels[0], appHint, crit);
                        if (results.IsBound)
                        {
                            bestDatBindResult = results;
                            break;
                        }
                        if (results.IsMoreSpecificError(bestDatBindResult.BindStatus))
                        {
                            bestDatBindResult = results;
                        }
                    }
                }
            }
            return bestDatBindResult;
        }

        /// <summary>
        /// Bind on the attributes of the device (e.g. attributes located within the DeviceClass element)
        /// </summary>
        /// <param name="boundItem">item being bound</param>
        /// <param name="requestOperation">operation being bound</param>
        /// <param name="devModel">device on which binding is being attempted</param>
        /// <returns>a <b>DatBindResult</b> representing the results of binding on device combinations</returns>
        private DatBindResult BindOnAttributes(ItemConfigOz boundItem, RequestOperationType requestOperation, DeviceInstance devModel)
        {
            var bindCriteriaAttributesList = new List<BindCriteriaAttributes>();
            DatBindResult bestDatBindResult = CreateUnboundResult(requestOperation, ItemBindStatusType.ItemUnbound);

            // iterate over the binding elements	
            foreach (XElement bindingHint in boundItem.BindingHints)
            {
                // iterate over each nested device class element therein	
                foreach (XElement ndcfNode in bindingHint.XPathSelectElements("ozbind:Applicability/ozdevice:DeviceClass", BindingItemNsMgr))
                {
                    // Each device class element that the device supports becomes a candidate;
                    // candidates are tried most specific first, and the first bound one wins.
                    var dcs = new DeviceClassSpecification(ndcfNode, BindingItemNsMgr, DeviceManager.Instance.DevicePathBuilder);
                    string boundIdentity;
                    if (devModel.Supports(dcs, out boundIdentity))
                    {
                        InsertBindingInOrder(new BindCriteriaAttributes(bindingHint, dcs, boundIdentity), bindCriteriaAttributesList);
                    }
                }
            }
            foreach (BindCriteriaAttributes bindCriteriaAttributes in bindCriteriaAttributesList)
            {
                DatBindResult dlrlBoundCI = CompleteBindingGivenMatch(boundItem, requestOperation, bindCriteriaAttributes.SupportedId, bindCriteriaAttributes.BoundHint, bindCriteriaAttributes);
                if (dlrlBoundCI.IsBound)
                {
                    bestDatBindResult = dlrlBoundCI;
                    PrintDebugMessage(false, "Device class binding found ", devModel, bindCriteriaAttributes.SupportedId);
                    break;
                }
                if (dlrlBoundCI.IsMoreSpecificError(bestDatBindResult.BindStatus))
                {
                    bestDatBindResult = dlrlBoundCI;
                }
            }

            return bestDatBindResult;
        }

        /// <summary>
        /// Inserts the binding in the order in the order defined by BindCriteriaAttributes.CompareTo()
        /// </summary>
        /// <param name="newBind">new bind insertion into alreay ordered list.</param>
        /// <param name="orderedBind">already ordered bindings.</param>
        private static void InsertBindingInOrder(BindCriteriaAttributes newBind, List<BindCriteriaAttributes> orderedBind)
        {
            // The new entry goes before the first entry it is more specific than, else at the end,
            // so equally specific entries keep catalogue order.
            var index = -1;
            if (orderedBind.Count == 0)
            {
                orderedBind.Add(newBind);
                return;
            }
            foreach (BindCriteriaAttributes current in orderedBind)
            {
                if (newBind.IsMoreSpecific(current))
                {
                    // IndexOf finds the first equal entry, which is the current one unless an
                    // earlier entry compares equal to it.
                    index = orderedBind.IndexOf(current);
                    break;
                }
            }
            if (index < 0)
            {
                orderedBind.Add(newBind);
            }
            else
            {
                orderedBind.Insert(index, newBind);
            }
        }

        #endregion supportability
    }
}
