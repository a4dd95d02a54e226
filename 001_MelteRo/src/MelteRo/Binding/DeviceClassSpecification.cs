/*
 * Describes a device class as a device type plus a list of attribute strings and an optional
 * management contract. It is filled either from binding XML through one of the two LoadInstance
 * overloads, or directly through the type-only constructor and AddDeviceAttribute. Both loaders
 * resolve element names through XPathBuilder.QualifiedXPath and build the contract only from the
 * first contract element, with its raw id left empty. SupportsAttribute and NumberAttributes are
 * the read side. BindCriteriaAttributes compares the attribute counts to rank how specific a
 * binding is, so adding or dropping attributes changes which binding wins.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.XPath;
using System.Xml.Serialization;
using EapXmlRepository;
using System.Xml;
using System.Xml.Linq;
using EapNetworkLib;


namespace MelteRo.Binding
{
    public class DeviceClassSpecification
    {
        /// <summary>
        /// Leaves the attribute list empty and ManagementContract null, so NumberAttributes is 0
        /// until attributes are added.
        /// </summary>
        public DeviceClassSpecification(DeviceType devType)
        {
            deviceType = devType;
        }

        /// <summary>
        /// element for capability
        /// </summary>
        public const string DeviceClassTypeElement = "DeviceClassType";
        /// <summary>
        /// Local element names; every lookup passes them through QualifiedXPath, so they must match
        /// the element names used in the binding and device XML.
        /// </summary>
        public const string DeviceClassAttributeElement = "DeviceClassAttribute";
        public const string DeviceClassManagementContractElement = "DeviceClassManagementContract";
        public const string ManagementContractLevelElement = "MCLevel";
        public const string ManagementContractTypeElement = "MCType";
        public const string ManagementContractVersionElement = "MCVersion";

        /// <summary>
        /// Not readonly because LoadInstance and the DeviceType setter overwrite it after
        /// construction.
        /// </summary>
        private DeviceType deviceType;
        /// <summary>
        /// Attribute values in load order. The loaders append without a duplicate check, while
        /// AddDeviceAttribute skips values already present, so duplicates can come only from the
        /// XML, and NumberAttributes counts them.
        /// </summary>
        private readonly List<string> deviceAttributes = new List<string>();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceClassSpecification"/> class.
        /// </summary>
        /// <param name="classNode">The class element.</param>
        /// <param name="nsMgr">The ns MGR.</param>
        public DeviceClassSpecification(XElement classNode, XmlNamespaceManager nsMgr, XPathBuilder pathBuild)
        {
            // Parses the element at once, so the instance is complete when the constructor
            // returns.
            LoadInstance(classNode, nsMgr, pathBuild);
        }

        public DeviceClassSpecification(XPathNavigator classNode, EapXmlDocument devDoc, XPathBuilder pathBuild)
        {
            LoadInstance(classNode, devDoc, pathBuild);
        }



        /// <summary>
        /// Loads the instance.
        /// </summary>
        /// <param name="classElement">The class element.</param>
        /// <param name="nsMgr">The ns MGR.</param>
        public void LoadInstance(XElement classElement, XmlNamespaceManager nsMgr, XPathBuilder pathBuild)
        {
            // Wraps the XElement in a navigator so this overload can use the same XPath selection
            // and EapXml enum reading as the navigator overload.
            XPathNavigator classNode = classElement.CreateNavigator();
            // get the type element text value is type
            deviceType = (DeviceType)EapXml.NodeValueAsEnum(nsMgr, classNode, pathBuild.QualifiedXPath(false, DeviceClassTypeElement), typeof(DeviceType), true);
            // Each matching child adds its text value; calling LoadInstance again on the same
            // instance appends to the attributes already held instead of replacing them.
            XPathNodeIterator classAttributeIterator = classNode.Select(pathBuild.QualifiedXPath(false, DeviceClassAttributeElement), nsMgr);
            while (classAttributeIterator.MoveNext())
            {
                XPathNavigator classAttributeNode = classAttributeIterator.Current;
                if (null != classAttributeNode)
                {
                    deviceAttributes.Add(classAttributeNode.Value);
                }
            }
            classAttributeIterator = classNode.Select(pathBuild.QualifiedXPath(false, DeviceClassManagementContractElement), nsMgr);

            // Only the first contract element is used and any later ones are ignored; with none,
            // ManagementContract keeps its earlier value, which is null for a new instance.
            if (classAttributeIterator.Count > 0)
            {
                classAttributeIterator.MoveNext();

                XPathNavigator managementContractNode = classAttributeIterator.Current;

                if (null != managementContractNode)
                {
                    // McidRaw is passed as empty, so the resulting contract's McidNormalized is
                    // null; only the level, type and version come from the XML.
                    this.ManagementContract = DeviceClassManagementContract.Create(
                        (ManagementContractLevel)EapXml.NodeValueAsEnum(nsMgr, managementContractNode, pathBuild.QualifiedXPath(false,  ManagementContractLevelElement), typeof(ManagementContractLevel), true),
                        (ManagementContractType)EapXml.NodeValueAsEnum(nsMgr, managementContractNode, pathBuild.QualifiedXPath(false, ManagementContractTypeElement), typeof(ManagementContractType), true),
                        DeviceClassSpecification.GetVersion(managementContractNode, nsMgr, pathBuild),
                        string.Empty);
                }
            }    
        }

        /// <summary>
        /// Same steps as the XElement overload, but the namespace manager comes from the device
        /// document, and the level and type are read through GetContractLevel and
        /// GetContractMethod.
        /// </summary>
        public void LoadInstance(XPathNavigator classNode, EapXmlDocument devDoc, XPathBuilder pathBuild)
        {
            // get the type element text value is type
            deviceType = (DeviceType)EapXml.NodeValueAsEnum(devDoc.NsMgr, classNode, pathBuild.QualifiedXPath(false, DeviceClassTypeElement), typeof(DeviceType), true);
            XPathNodeIterator classAttributeIterator = classNode.Select(pathBuild.QualifiedXPath(false, DeviceClassAttributeElement), devDoc.NsMgr);
            while (classAttributeIterator.MoveNext())
            {
                XPathNavigator classAttributeNode = classAttributeIterator.Current;
                if (null != classAttributeNode)
                {
                    deviceAttributes.Add(classAttributeNode.Value);
                }
            }
            classAttributeIterator = classNode.Select(pathBuild.QualifiedXPath(false, DeviceClassManagementContractElement), devDoc.NsMgr);

            if (classAttributeIterator.Count > 0)
            {
                classAttributeIterator.MoveNext();

                XPathNavigator managementContractNode = classAttributeIterator.Current;

                if (null != managementContractNode)
                {
                    this.ManagementContract = DeviceClassManagementContract.Create(
                        GetContractLevel(devDoc, pathBuild, managementContractNode),
                        GetContractMethod(devDoc, pathBuild, managementContractNode),
                        DeviceClassSpecification.GetVersion(managementContractNode, devDoc.NsMgr, pathBuild),
                        string.Empty);
                }
            }
        }

        private static ManagementContractType GetContractMethod(EapXmlDocument devDoc, XPathBuilder pathBuild, XPathNavigator managementContractNode)
        {
            return (ManagementContractType)EapXml.NodeValueAsEnum(devDoc.NsMgr, managementContractNode, pathBuild.QualifiedXPath(false, ManagementContractTypeElement), typeof(ManagementContractType), true);
        }

        private static ManagementContractLevel GetContractLevel(EapXmlDocument devDoc, XPathBuilder pathBuild, XPathNavigator managementContractNode)
        {
            return (ManagementContractLevel)EapXml.NodeValueAsEnum(devDoc.NsMgr, managementContractNode, pathBuild.QualifiedXPath(false, ManagementContractLevelElement), typeof(ManagementContractLevel), true);
        }

        /// <summary>
        /// Returns 0 when the contract node or its version child is missing, or when the typed
        /// value is null or not a decimal.
        /// </summary>
        private static decimal GetVersion(XPathNavigator managementContractNode, IXmlNamespaceResolver nsMgr, XPathBuilder pathBuild)
        {
            decimal result = 0M;
            if (null != managementContractNode)
            {
                XPathNavigator contractVersionNode = managementContractNode.SelectSingleNode(pathBuild.QualifiedXPath(false, ManagementContractVersionElement), nsMgr);
                if (null != contractVersionNode)
                {
                    object typedObj = contractVersionNode.TypedValue;
                    if (null != typedObj)
                    {
                        try
                        {
                            // This is an unboxing cast, so it succeeds only when TypedValue is a
                            // boxed decimal; a string or any other numeric type throws
                            // InvalidCastException, and the version stays 0.
                            result = (decimal)typedObj;
                        }
                        catch(InvalidCastException)
                        {
                            result = 0M; //did not get a version
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the device attribute.
        /// </summary>
        /// <param name="newAtt">The new att.</param>
        public void AddDeviceAttribute(string newAtt)
        {
            // Keeps this path from adding duplicates; List.Contains on strings is ordinal and
            // case-sensitive, so values differing only in case are stored as two attributes.
            if (!this.SupportedAttributes.Contains(newAtt)) 
            {
                deviceAttributes.Add(newAtt);
            }
        }
        /// <summary>
        /// Removes the attribute.
        /// </summary>
        /// <param name="attributeToRemove">The attribute to remove.</param>
        public void RemoveAttribute(string attributeToRemove)
        {
            if (this.SupportedAttributes.Contains(attributeToRemove))
            {
                // List.Remove drops only the first occurrence, so an attribute loaded twice from
                // XML is still supported after one removal.
                deviceAttributes.Remove(attributeToRemove);
            }
        }

        /// <summary>
        /// Adds the XML to doc.
        /// </summary>
        /// <param name="devDoc">The dev doc.</param>
        public void AddXmlToDoc(EapXmlDocument devDoc)
        {
            // Writes the type first, then each attribute; a refused write is only logged at debug
            // level and the loop goes on. The management contract is not written.
            if (!devDoc.AddNodeValueToDoc(DeviceClassTypeElement, deviceType.ToString()))
            {
                EapLog.BindingLog.Debug("DeviceClassSpecification.AddXmlToDoc did not add device class element for device type " + deviceType.ToString());
            }

            foreach (string attName in SupportedAttributes)
            {
                if(!devDoc.AddNodeValueToDoc(DeviceClassAttributeElement, attName))
                {
                    EapLog.BindingLog.Debug("DeviceClassSpecification.AddXmlToDoc did not add attribute " + attName);
                }
            }
        }

        /// <summary>
        /// Determines whether atribute is set.
        /// </summary>
        /// <param name="att">The attribute.</param>
        /// <returns>supports if the attribute is in the list of supported attributes for this device.</returns>
        public bool SupportsAttribute(string att)
        {
            // Exact ordinal match, the same comparison AddDeviceAttribute uses.
            if (deviceAttributes.Contains(att))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the supported attributes.
        /// </summary>
        /// <value>The supported attributes.</value>
        public ReadOnlyCollection<string> SupportedAttributes
        {
            // A new wrapper on each call over the live list, not a copy: later adds and removes
            // show through a collection already handed out, and enumerating it while the list
            // changes throws.
            get { return new ReadOnlyCollection<string>(deviceAttributes); }
        }

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>The type of the device.</value>
        public DeviceType DeviceType { get { return deviceType; } set { deviceType = value; } }
        
        /// <summary>
        /// Gets the management contract.
        /// </summary>
        /// <value>The management contract.</value>
        public DeviceClassManagementContract ManagementContract { get; internal set; }

        /// <summary>
        /// Gets the number attributes.
        /// </summary>
        /// <value>The number attributes.</value>
        public int NumberAttributes { get { return deviceAttributes.Count; } }
        
    }
}
