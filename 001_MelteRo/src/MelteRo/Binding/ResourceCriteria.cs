using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using EapXmlRepository;

namespace MelteRo.Binding
{
    /// <summary>
    /// A single criteria item made of a device model and firmware versions.
    /// </summary>
    public class CriteriaItemModelFw
    {
        /// <summary>
        /// Empty by default; a criteria item built from a bare firmware list never has a model.
        /// </summary>
        protected string Model { get; } = string.Empty;

        private List<string> includedFwVersions = new List<string>();
        private readonly List<string> excludedFwVersions = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CriteriaItemModelFw"/> class.
        /// </summary>
        /// <param name="idSpec">The id specification.</param>
        /// <param name="nsMgr">The namespace manager.</param>
        /// <param name="pathBuild">The path building for the XML.</param>
        public CriteriaItemModelFw(XPathNavigator idSpec, XmlNamespaceManager nsMgr, XPathBuilder pathBuild)
        {
            // Either a full DeviceIdentity element with a model and firmware lists, or a firmware
            // list element given directly.
            if (idSpec.Name.Equals(DeviceManager.Instance.DevicePathBuilder.DefaultNsPrefix + ":DeviceIdentity"))
            {
                XPathNavigator deviceId = idSpec.SelectSingleNode(pathBuild.QualifiedXPath(false, "DeviceId"), nsMgr);
                // A missing DeviceId gives an empty model, so HasModel is false.
                Model = deviceId == null ? "" : deviceId.Value;
                foreach (XPathNavigator fwVersionsList in idSpec.Select(pathBuild.QualifiedXPath(false, "FwVersions"), nsMgr))
                {
                    LoadFwVersions(fwVersionsList, nsMgr, pathBuild);
                }
            }
            else
            {
                LoadFwVersions(idSpec, nsMgr, pathBuild);
            }

        }

        private void LoadFwVersions(XPathNavigator fwVersionsElement, XmlNamespaceManager nsMgr, XPathBuilder pathBuild)
        {
            XPathNavigator fwVersionNav = fwVersionsElement.CreateNavigator();

            string fwNs = DeviceManager.Instance.DeviceNsMgr.LookupNamespace(DeviceManager.Instance.DevicePathBuilder.DefaultNsPrefix);
            // Without a Match attribute every firmware version counts as included. Any Match value
            // other than exactly "include" means excluded.
            var hasMatchAttribute = !string.IsNullOrEmpty(fwNs) && fwVersionNav.MoveToAttribute("Match", fwNs);

            foreach (XPathNavigator fwVersion in fwVersionsElement.Select(pathBuild.QualifiedXPath(false, "FwVersion"), nsMgr))
            {
                if (hasMatchAttribute)
                {
                    if (fwVersionNav.Value.Equals("include"))
                    {
                        includedFwVersions.Add(fwVersion.Value);
                    }
                    else
                    {
                        excludedFwVersions.Add(fwVersion.Value);
                    }
                }
                else
                {
                    includedFwVersions.Add(fwVersion.Value);
                }
            }
        }

        /// <summary>
        /// Determines whether the given firmware version is supported.
        /// </summary>
        /// <param name="ver">The version string for consideration.</param>
        /// <returns>If version supported true, else false.</returns>
        public bool IsSupportedFwVersion(string ver)
        {
            // Exclusions are ignored here; only an exact, case-sensitive entry in the included
            // list counts.
            if (includedFwVersions.Contains(ver))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True If the firmware list exists and the collection length is not zero; else false.
        /// </summary>
        public bool HasFirmwareVersions
        {
            get
            {
                if (includedFwVersions.Count > 0 || excludedFwVersions.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns supported firmware versions.
        /// </summary>
        public List<string> SupportedFirmwareVersions { get { return includedFwVersions; } set { includedFwVersions = value; } }

        /// <summary>
        /// True If the criteria contains a model passed in during construction; else false.
        /// </summary>
        public bool HasModel
        {
            get
            {
                if (Model.Length == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Binds this instance.
        /// </summary>
        /// <param name="dev">Device to check if this binds.</param>
        /// <param name="boundId">The bound identifier.</param>
        /// <returns>True if device instance is bound to this CriteriaItemModelFw instance, else false.</returns>
        public bool Binds(DeviceInstance dev, out string boundId)
        {
            // The first identity that matches wins, and its model is returned as boundId.
            bool retVal = false;
            boundId = string.Empty;
            foreach (DeviceInstanceIdentity devId in dev.DeviceIdentities)
            {
                // With both a model and firmware lists, both must match the same identity.
                if (HasModel && HasFirmwareVersions)
                {
                    if (BindsOnModel(devId) && BindsOnFw(devId))
                    {
                        retVal = true;
                    }
                }
                else if (HasModel)
                {
                    if (BindsOnModel(devId))
                    {
                        retVal = true;
                    }
                }
                else if (BindsOnFw(devId))
                {
                    retVal = true;
                }
                if (retVal)
                {
                    boundId = devId.Model;
                    break;
                }
            }
            return retVal;
        }
        private bool BindsOnModel(DeviceInstanceIdentity devId)
        {
            if (HasModel && devId.Model.Equals(Model))
            {
                return true;
            }
            return false;
        }
        private bool BindsOnFw(DeviceInstanceIdentity devId)
        {
            bool supported = false;
            if (HasFirmwareVersions)
            {
                // The two lists are OR-ed: a version in the include list or missing from the
                // exclude list binds. With only exclusions, e.g. exclude {"2.0"}, version "1.0"
                // binds.
                if (includedFwVersions.Count > 0 && includedFwVersions.Contains(devId.FwVersion))
                {
                    supported = true;
                }
                if (excludedFwVersions.Count > 0 && !excludedFwVersions.Contains(devId.FwVersion))
                {
                    supported = true;
                }
            }
            return supported;
        }
    }

    /// <summary>
    /// Represents criteria used to resolve a resource of a given ResourceId.
    /// </summary>
    public abstract class BindCriteria
    {
        /// <summary>
        /// Determines if this is specialization or more specific than another binding.
        /// </summary>
        /// <param name="compCriteria">The comparison criteria.</param>
        /// <returns>True if this is a the most specific Binding</returns>
        public abstract bool IsMoreSpecific(BindCriteria compCriteria);
    }

    /// <summary>
    /// Specifies criteria as device model identifiers
    /// </summary>
    public class BindCriteriaModelFw : BindCriteria
    {
        /// <summary>
        /// An empty list is not possible after construction; the do-while always adds at least one
        /// item.
        /// </summary>
        private readonly List<CriteriaItemModelFw> bindIndentities = new List<CriteriaItemModelFw>();

        /// <summary>
        /// Based on an Ozone formatted device identity XML the Binder will bind models.
        /// </summary>
        /// <param name="devIds">XML Device Identity</param>
        /// <param name="nsMgr">Name Space Manager</param>
        public BindCriteriaModelFw(XElement devIds, XmlNamespaceManager nsMgr)
        {
            XPathNavigator devIdNav = devIds.CreateNavigator();
            // Assumes the element has a child. If it has none, the navigator stays on the element
            // itself, which is then read as a firmware list.
            devIdNav.MoveToFirstChild(); // get the DeviceIdentity element
            do
            {
                bindIndentities.Add(new CriteriaItemModelFw(devIdNav.CreateNavigator(), nsMgr, DeviceManager.Instance.DevicePathBuilder));
            } while (devIdNav.MoveToNext()); //next DeviceIdentity element
        }

        /// <summary>
        /// Adds device identities from the given device with which this instance specifies they contain to be bound.
        /// Precedence goes to the most specific criteria bound to the given device, model and or firmware version are the criteria.
        /// </summary>
        /// <param name="dev">The given device with one to many device objects to bind.</param>
        /// <param name="boundIds">the ids bound on the given device.</param>
        /// <returns>True if one or more of the device identities on the device provided can be bound with any of this instance's device identity or identities. Populates boundIds with device identities on that device instance considered bound. </returns>
        public bool Binds(DeviceInstance dev, out List<string> boundIds)
        {
            // Every item must bind; one failure returns false and boundIds holds only the ids
            // bound before it.
            bool canBind = true; // assume every sub bind must return true to overall return true
            boundIds = new List<string>();
            foreach (CriteriaItemModelFw cItem in bindIndentities)
            {
                string boundId;
                if (!cItem.Binds(dev, out boundId))
                {
                    canBind = false;
                    break;
                }
                // Two items can add the same bound id.
                boundIds.Add(boundId);
            }
            return canBind;
        }

        /// <summary>
        /// Determines specialization of this instance compared to the provided instance.
        /// This instance is considered more specific when the first of the following comparisons that differs favours it:
        ///  1) This instance has more device identities than the comparison instance.
        ///  2) This instance has more device identities with both a device model and one or more firmware versions than the comparison instance.
        ///  3) This instance has more device identities with a device model and no firmware versions than the comparison instance.
        /// </summary>
        /// <param name="comp">the comparison instance to see if this instance is more specific.</param>
        /// <returns>true if more specific, false when equally specific, or when not more specific</returns>
        public override bool IsMoreSpecific(BindCriteria comp)
        {
            bool moreSpecific = false;
            // first, downcast comp for comparison
            BindCriteriaModelFw dComp = comp as BindCriteriaModelFw;
            // Criteria of another kind are never more specific.
            if (dComp == null)
            {
                return false;
            }
            // Comparison order: item count, then items with model and firmware, then items with a
            // model only. The first of these that differs decides.
            if (bindIndentities.Count != dComp.bindIndentities.Count)
            {
                if (bindIndentities.Count > dComp.bindIndentities.Count)
                {
                    moreSpecific = true;
                }
            }
            else
            {
                int instNum = NumberModelFirmwareCriteria(bindIndentities);
                int compNum = NumberModelFirmwareCriteria(dComp.bindIndentities);

                if (instNum != compNum)
                {
                    if (instNum > compNum)
                    {
                        moreSpecific = true;
                    }
                }
                else
                {
                    instNum = NumberModelCriteria(bindIndentities);
                    compNum = NumberModelCriteria(dComp.bindIndentities);
                    // this is the last check we'll make, both models and firmware versions must be equal.
                    // only models comparison can be determined.
                    // If they are the same, neither instance is more specific;
                    // otherwise the most specific will be based on the criteria item with the most number of models as criteria to bind.
                    if (instNum == compNum)
                    {
                        return false;
                    }
                    if (instNum > compNum)
                    {
                        moreSpecific = true;
                    }

                }
            }
            return moreSpecific;

        }

        private static int NumberModelFirmwareCriteria(IEnumerable<CriteriaItemModelFw> items)
        {
            return items.Count(cItem => cItem.HasModel && cItem.HasFirmwareVersions);
        }

        private static int NumberModelCriteria(IEnumerable<CriteriaItemModelFw> items)
        {
            // This count excludes items that have firmware lists, so the two counts never overlap.
            return items.Count(cItem => cItem.HasModel && !cItem.HasFirmwareVersions);
        }
    }
}
