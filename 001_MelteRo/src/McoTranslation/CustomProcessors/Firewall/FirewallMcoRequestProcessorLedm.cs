/*
 * Rewrites a Set request's FirewallAddressTemplate Mco into the LEDM XML form the device accepts.
 * Each template's attribute list is first trimmed of the address bounds that its local or remote
 * address type excludes. Along the way, the device's current address templates are read and
 * FirewallHelperMethodLedm.DeleteRule is called. The trimmed templates are then serialised into
 * one AddressTemplates document, which becomes the value of the catalog Mco
 * FirewallAddressTemplatesDummy. That Mco replaces the original in the request's collection, so
 * later stages see XML instead of the per-attribute list. Get and other operation types leave the
 * request unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

using MelteRo;
using EapNetworkLib;
using EapXmlRepository;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.Firewall
{
    public class FirewallMcoRequestProcessorLedm : McoRequestProcessor
    {
        /// <summary>
        /// Attribute names of the address bounds, reused as XML element names and as switch case
        /// labels below; case labels require compile-time constants, so these must stay const.
        /// </summary>
        internal const string LocalAddressEnd = "LocalAddressEnd";
        internal const string LocalAddressStart = "LocalAddressStart";
        internal const string RemoteAddressEnd = "RemoteAddressEnd";
        internal const string RemoteAddressStart = "RemoteAddressStart";
        private List<McoAttribute> mcoAttributes = new List<McoAttribute>();

        public FirewallMcoRequestProcessorLedm(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (this.operationType == RequestOperationType.Set)
            {
                // Nothing is changed when the request has no FirewallAddressTemplate Mco.
                Mco firewallAddressTemplate = this.mcoRequest.mcos.FirstOrDefault(a => a.Name.Equals("FirewallAddressTemplate"));

                if (firewallAddressTemplate != null)
                {
                    // Collects the attributes to drop. It is created once, outside the template
                    // loop, so its entries accumulate across templates.
                    List<Mco> pvsSetValesAddressTemplate = new List<Mco>();
                    // Each element of the collection is one template, given as its list of
                    // attribute Mcos.
                    var valuesToSet = firewallAddressTemplate.Value as Collection<List<Mco>>;
                    foreach (var valuesToSetData in valuesToSet)
                    {
                        foreach (var attributeName in valuesToSetData)
                        {
                            if (attributeName.Name.Equals("ID"))
                            {
                                string name = null;
                                if (attributeName.Value != null)
                                {
                                    name = attributeName.Value.ToString();
                                }

                                // A non-null ID is replaced by its string form; a null ID stays
                                // null.
                                attributeName.Value = name;
                            }

                            // Set ADDRESSTEMPLATEID in mco
                            var addtempl = new XmlRestManager(null);
                            // This device read sits inside the attribute loop, so the read, the
                            // DeleteRule call and the ID count below repeat for every attribute of
                            // every template. The read uses the request's credentials and host
                            // address.
                            var readRequest = new XmlRestSetting("/Firewall/AddressTemplates", ".")
                            {
                                DeviceCredentials = this.mcoRequest.DeviceCredentials.NetworkLibraryCredentials
                            };
                            var readAddress = new DeviceAddress
                            {
                                HostAddress = this.mcoRequest.DeviceAddress
                            };
                            var readResponse = addtempl.GetSettingValue(readAddress, readRequest);

                            if (readResponse != null)
                            {
                                // Runs only when the device returned a response, and DeleteRule
                                // receives the whole request.
                                FirewallHelperMethodLedm.DeleteRule(this.mcoRequest);
                                const string fwmetadata = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                                XDocument xmlDoc = XDocument.Parse(readResponse);
                                var xNameSpace = (XNamespace)fwmetadata;
                                // Counts ID elements in the firewall namespace of the device
                                // response. Only when the count is exactly 14 does the template
                                // Mco get an AddresstemplateID parameter holding it. That
                                // parameter later decides whether the output Mco gets an empty
                                // AddresstemplateID parameter.
                                var count = xmlDoc.Descendants(xNameSpace + "ID").Count();
                                if (count.Equals(14))
                                {
                                    firewallAddressTemplate.AddParameter("AddresstemplateID", count);
                                }
                            }

                            if (attributeName.Name.Equals("LocalAddressType"))
                            {
                                if ("ipv4_address".Equals(attributeName.Value) || "ipv6_address".Equals(attributeName.Value))
                                {
                                    foreach (var attributeValues in valuesToSetData)
                                    {
                                        if (attributeValues.Name.Equals(LocalAddressEnd))
                                        {
                                            pvsSetValesAddressTemplate.Add(attributeValues);
                                        }
                                    }
                                }
                            }

                            if (attributeName.Name.Equals("LocalAddressType"))
                            {
                                // For the _all types, both local bounds are dropped, and both XML
                                // elements are written empty.
                                if ("ipv4_address_all".Equals(attributeName.Value) || "ipv6_address_all".Equals(attributeName.Value))
                                {
                                    foreach (var attributeValues in valuesToSetData)
                                    {
                                        if (attributeValues.Name.Equals(LocalAddressStart) || attributeValues.Name.Equals(LocalAddressEnd))
                                        {
                                            pvsSetValesAddressTemplate.Add(attributeValues);
                                        }
                                    }
                                }
                            }

                            // The remote side follows the same rules: RemoteAddressEnd is dropped
                            // for single addresses, and both remote bounds are dropped for the
                            // _all types.
                            if (attributeName.Name.Equals("RemoteAddressType"))
                            {
                                if ("ipv4_address".Equals(attributeName.Value) || "ipv6_address".Equals(attributeName.Value))
                                {
                                    foreach (var attributeValues in valuesToSetData)
                                    {
                                        if (attributeValues.Name.Equals(RemoteAddressEnd))
                                        {
                                            pvsSetValesAddressTemplate.Add(attributeValues);
                                        }
                                    }
                                }
                            }

                            if (attributeName.Name.Equals("RemoteAddressType"))
                            {
                                if ("ipv4_address_all".Equals(attributeName.Value) || "ipv6_address_all".Equals(attributeName.Value))
                                {
                                    foreach (var attributeValues in valuesToSetData)
                                    {
                                        if (attributeValues.Name.Equals(RemoteAddressStart) || attributeValues.Name.Equals(RemoteAddressEnd))
                                        {
                                            pvsSetValesAddressTemplate.Add(attributeValues);
                                        }
                                    }
                                }
                            }
                        }

                        // Removal waits until the attribute scan has finished, because changing
                        // valuesToSetData inside its own foreach would throw.
                        foreach (var deleteValue in pvsSetValesAddressTemplate)
                        {
                            valuesToSetData.Remove(deleteValue);
                        }
                    }

                    // Converting to XML File from PVS
                    if (firewallAddressTemplate.Value != null)
                    {
                        // Single throws unless the catalog for this family holds exactly one Mco
                        // with this name. That catalog Mco is the object that receives the XML and
                        // enters the request.
                        var mco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("FirewallAddressTemplatesDummy"));
                        if (firewallAddressTemplate.ParametersDictionary.ContainsKey("AddresstemplateID"))
                        {
                            mco.AddParameter("AddresstemplateID", string.Empty);
                        }

                        // The template elements use the firewall namespace, the root uses the
                        // fwdyn namespace, and the xsi namespace carries the schemaLocation
                        // attribute.
                        List<XElement> xmlInputAddrss = new List<XElement>();
                        const string fwdynmetadata = "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05";
                        const string xsimetadata = "http://www.w3.org/2001/XMLSchema-instance";
                        const string fwmetadata = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                        var xDynNameSpace = (XNamespace)fwdynmetadata;
                        var xDynNameSpace1 = (XNamespace)xsimetadata;
                        var xDynNameSpace2 = (XNamespace)fwmetadata;
                        foreach (var valuesToSetData in valuesToSet)
                        {
                            // Every template gets all nine child elements, in a fixed order and
                            // initially empty. Values are filled in below, so a dropped or absent
                            // attribute yields an empty element rather than a missing one.
                            XElement pvsAttributes = new XElement(
                                xDynNameSpace2 + "AddressTemplate",
                                new XElement(xDynNameSpace2 + "ID", string.Empty),
                                new XElement(xDynNameSpace2 + "Name", string.Empty),
                                new XElement(xDynNameSpace2 + "LocalAddressType", string.Empty),
                                new XElement(xDynNameSpace2 + FirewallMcoRequestProcessorLedm.LocalAddressStart, string.Empty),
                                new XElement(xDynNameSpace2 + FirewallMcoRequestProcessorLedm.LocalAddressEnd, string.Empty),
                                new XElement(xDynNameSpace2 + "RemoteAddressType", string.Empty),
                                new XElement(xDynNameSpace2 + FirewallMcoRequestProcessorLedm.RemoteAddressStart, string.Empty),
                                new XElement(xDynNameSpace2 + FirewallMcoRequestProcessorLedm.RemoteAddressEnd, string.Empty),
                                new XElement(xDynNameSpace2 + "Type", string.Empty));
                            foreach (var assignValues in valuesToSetData)
                            {
                                // Attribute names outside the nine cases are ignored, and a null
                                // value is written as an empty string.
                                switch (assignValues.Name)
                                {
                                    case "ID":
                                        pvsAttributes.Element(xDynNameSpace2 + "ID").Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "Name":
                                        pvsAttributes.Element(xDynNameSpace2 + "Name").Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "LocalAddressType":
                                        pvsAttributes.Element(xDynNameSpace2 + "LocalAddressType").Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                    case LocalAddressStart:
                                        pvsAttributes.Element(xDynNameSpace2 + FirewallMcoRequestProcessorLedm.LocalAddressStart).Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                    case LocalAddressEnd:
                                        pvsAttributes.Element(xDynNameSpace2 + FirewallMcoRequestProcessorLedm.LocalAddressEnd).Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "RemoteAddressType":
                                        pvsAttributes.Element(xDynNameSpace2 + "RemoteAddressType").Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                    case RemoteAddressStart:
                                        pvsAttributes.Element(xDynNameSpace2 + FirewallMcoRequestProcessorLedm.RemoteAddressStart).Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                    case RemoteAddressEnd:
                                        pvsAttributes.Element(xDynNameSpace2 + FirewallMcoRequestProcessorLedm.RemoteAddressEnd).Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "Type":
                                        pvsAttributes.Element(xDynNameSpace2 + "Type").Value = assignValues.Value?.ToString() ?? string.Empty;
                                        break;
                                }
                            }

                            // Templates keep the order of the incoming collection.
                            xmlInputAddrss.Add(pvsAttributes);
                        }

                        // xml framework
                        XElement pvstoXMLAddrss = new XElement(
                            xDynNameSpace + "AddressTemplates",
                            new XAttribute(XNamespace.Xmlns + "xsi", xDynNameSpace1),
                            new XAttribute(XNamespace.Xmlns + "fwdyn", xDynNameSpace),
                            new XAttribute(XNamespace.Xmlns + "fw", xDynNameSpace2),
                            new XAttribute(xDynNameSpace1 + "schemaLocation", "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05 ../../schemas/FirewallConfigDyn.xsd"),
                            xmlInputAddrss);
                        // XDocument.ToString serialises the document without an XML declaration.
                        var singleXmlDocumentAddrss = new XDocument(pvstoXMLAddrss);
                        string setResponseXml = singleXmlDocumentAddrss.ToString();
                        mco.Value = setResponseXml;
                        // The request's collection is replaced by a new Collection: the template
                        // Mco is removed and the XML-carrying Mco is added at the end, so its
                        // position in the request changes.
                        var pvsMcoList = this.mcoRequest.mcos.ToList();
                        pvsMcoList.Remove(firewallAddressTemplate);
                        pvsMcoList.Add(mco);
                        this.mcoRequest.mcos = new Collection<Mco>(pvsMcoList);
                    }
                }
            }

            // Always returns true; failures surface only as exceptions.
            return true;
        }
    }
}
