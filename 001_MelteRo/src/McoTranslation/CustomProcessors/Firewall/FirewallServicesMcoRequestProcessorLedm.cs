/*
 * For a Set request, this converts the FirewallServices item's rule lists into one XML document of
 * Service elements. It then replaces that item in the request with the FirewallServicesDummy item,
 * which carries the XML text. A first pass over each rule normalizes ID to a string and, for every
 * field, reads /Firewall/Services from the device. When that read returns text, the pass calls
 * FirewallHelperMethodLedm.DeleteRule, and if the device lists exactly 40 IDs it tags the services
 * item with a servicesID parameter. The same pass removes port start or end fields that the rule's
 * port types mark as unneeded, before the second pass serializes each rule. Other operation types
 * leave the request untouched, and every path that completes returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using EapNetworkLib;
using System.Xml.Linq;

namespace McoTranslation.CustomProcessors.Firewall
{
    public class FirewallServicesMcoRequestProcessorLedm : McoRequestProcessor
    {
        #region Constructors

        public FirewallServicesMcoRequestProcessorLedm(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        #endregion

        #region McoRequestProcessorMethods

        public override bool Process(string mcoName)
        {
            if (operationType == MelteRo.RequestOperationType.Set)
            {
                Mco mcofwService = mcoRequest.mcos.FirstOrDefault(a => a.Name.Equals("FirewallServices"));

                if (mcofwService != null)
                {
                    // This list collects fields to remove and is never cleared between rules.
                    // Removing an item that a later rule does not contain does nothing, so each
                    // rule only loses its own entries.
                    List<Mco> mcoCustomRules = new List<Mco>();

                    // Value must hold a Collection<List<Mco>>, with one inner list per rule whose
                    // items are that rule's fields. The as cast gives null for any other type.
                    Collection<List<Mco>> customRules = mcofwService.Value as Collection<List<Mco>>;

                    foreach (List<Mco> rule in customRules)
                    {
                        foreach (Mco mco in rule)
                        {
                            // The ID is rewritten as its string form, so a numeric 5 becomes "5".
                            // A null value stays null.
                            if (mco.Name.Equals("ID"))
                            {
                                string value = mco.Value?.ToString();
                                mco.Value = value;
                            }
                            // This block sits inside the field loop, so the device is read once
                            // per field of every rule. For example, three rules with eleven fields
                            // each make thirty-three reads.
                            XmlRestManager manager = new XmlRestManager();
                            XmlRestSetting setting = new XmlRestSetting("/Firewall/Services", string.Empty);
                            setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
                            DeviceAddress address = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };

                            string result = manager.GetSettingValue(address, setting);
                            if (result != null)
                            {
                                //Validation added to delete already existing rules
                               FirewallHelperMethodLedm.DeleteRule(mcoRequest);

                                XDocument doc = XDocument.Parse(result);
                                XNamespace ledmWsNameSpaces = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                                // This counts every ID element in the fw namespace anywhere in the
                                // device's reply.
                                int idcount = doc.Descendants(ledmWsNameSpaces + "ID").Count();
                                // Only a count of exactly 40 adds the parameter. The value stored
                                // is the count itself.
                                if (idcount.Equals(40))
                                {
                                    mcofwService.AddParameter("servicesID", idcount);
                                }
                                mco.Value?.ToString();

                            }
                            // With all_ports, both LocalPortStart and LocalPortEnd are marked for
                            // removal. They come out as empty elements in the XML built below,
                            // because every child is created up front.
                            if (mco.Name.Equals("LocalPortType") && mco.Value.Equals("all_ports"))
                            {
                                foreach (var item in rule)
                                {
                                    if (item.Name.Equals("LocalPortStart") || item.Name.Equals("LocalPortEnd"))
                                    {
                                        mcoCustomRules.Add(item);
                                    }
                                }
                            }

                            // The same rule applies to the remote side: all_ports marks both
                            // RemotePortStart and RemotePortEnd for removal.
                            if (mco.Name.Equals("RemotePortType") && mco.Value.Equals("all_ports"))
                            {
                                foreach (var item in rule)
                                {
                                    if (item.Name.Equals("RemotePortStart") || item.Name.Equals("RemotePortEnd"))
                                    {
                                        mcoCustomRules.Add(item);
                                    }
                                }
                            }

                            // With single_port, only the end field is marked and LocalPortStart is
                            // kept. For example, start 80 and end 80 leave just LocalPortStart 80,
                            // and LocalPortEnd is written empty.
                            if (mco.Name.Equals("LocalPortType") && mco.Value.Equals("single_port"))
                            {
                                foreach (var item in rule)
                                {
                                    if (item.Name.Equals("LocalPortEnd"))
                                    {
                                        mcoCustomRules.Add(item);
                                    }
                                }
                            }

                            // With a single_port remote type, only RemotePortEnd is marked and
                            // RemotePortStart is kept.
                            if (mco.Name.Equals("RemotePortType") && mco.Value.Equals("single_port"))
                            {
                                foreach (var item in rule)
                                {
                                    if (item.Name.Equals("RemotePortEnd"))
                                    {
                                        mcoCustomRules.Add(item);
                                    }
                                }
                            }
                        }
                        // The fields are removed after the inner loop has finished with this rule,
                        // because changing a List while a foreach walks it throws
                        // InvalidOperationException.
                        foreach (Mco mcoRemove in mcoCustomRules)
                        {
                            rule.Remove(mcoRemove);
                        }

                    }
                    // This is the second pass. It serializes the rules as they are after the
                    // removals above.
                    if (mcofwService.Value != null)
                    {
                        List<Mco> mcoReq = mcoRequest.mcos.ToList();
                        // Single throws unless the family model holds exactly one item with this
                        // name.
                        Mco mcodummy = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("FirewallServicesDummy"));
                        List<XElement> element = new List<XElement>();

                        // ns is the namespace of the root element, ledmWsNameSpaces is the
                        // namespace of each Service and its children, and xsi is used only for the
                        // schemaLocation attribute.
                        XNamespace ns = "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05", xsi = "http://www.w3.org/2001/XMLSchema-instance", ledmWsNameSpaces = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                        // One fw:Service element is built per rule. All eleven children are
                        // created empty first, so the output always has every field in this fixed
                        // order. Fields the rule omits or leaves null stay empty, and unknown
                        // field names are ignored.
                        foreach (List<Mco> CustomRules in customRules)
                        {
                            #region services
                            XElement FirewallConfig = new XElement(ledmWsNameSpaces + "Service",
                                new XElement(ledmWsNameSpaces + "ID", ""),
                                new XElement(ledmWsNameSpaces + "Name", ""),
                                new XElement(ledmWsNameSpaces + "TransportType", ""),
                                new XElement(ledmWsNameSpaces + "Type", ""),
                                new XElement(ledmWsNameSpaces + "LocalPortType", ""),
                                new XElement(ledmWsNameSpaces + "LocalPortStart", ""),
                                new XElement(ledmWsNameSpaces + "LocalPortEnd", ""),
                                new XElement(ledmWsNameSpaces + "RemotePortType", ""),
                                new XElement(ledmWsNameSpaces + "RemotePortStart", ""),
                                new XElement(ledmWsNameSpaces + "RemotePortEnd", ""),
                                new XElement(ledmWsNameSpaces + "ConfiguredBy", ""));

                            foreach (Mco rulemco in CustomRules)
                            {
                                switch (rulemco.Name)
                                {
                                    case "ID":
                                        FirewallConfig.Element(ledmWsNameSpaces + "ID").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "Name":
                                        FirewallConfig.Element(ledmWsNameSpaces + "Name").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "TransportType":
                                        FirewallConfig.Element(ledmWsNameSpaces + "TransportType").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "Type":
                                        FirewallConfig.Element(ledmWsNameSpaces + "Type").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "LocalPortType":
                                        FirewallConfig.Element(ledmWsNameSpaces + "LocalPortType").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "LocalPortStart":
                                        FirewallConfig.Element(ledmWsNameSpaces + "LocalPortStart").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "LocalPortEnd":
                                        FirewallConfig.Element(ledmWsNameSpaces + "LocalPortEnd").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "RemotePortType":
                                        FirewallConfig.Element(ledmWsNameSpaces + "RemotePortType").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "RemotePortStart":
                                        FirewallConfig.Element(ledmWsNameSpaces + "RemotePortStart").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "RemotePortEnd":
                                        FirewallConfig.Element(ledmWsNameSpaces + "RemotePortEnd").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "ConfiguredBy":
                                        FirewallConfig.Element(ledmWsNameSpaces + "ConfiguredBy").Value = rulemco.Value?.ToString() ?? string.Empty;
                                        break;
                                }

                            }
                            element.Add(FirewallConfig);
                            #endregion
                        }
                        // The root element is named Service in the fwdyn namespace, and it holds
                        // one fw:Service child per rule in input order.
                        XElement root = new XElement(ns + "Service",
                            new XAttribute(XNamespace.Xmlns + "xsi", xsi),
                            new XAttribute(XNamespace.Xmlns + "fwdyn", ns),
                            new XAttribute(XNamespace.Xmlns + "fw", ledmWsNameSpaces),
                            new XAttribute(xsi + "schemaLocation", "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05 ../../schemas/FirewallConfigDyn.xsd"),
                            element);
                        // XDocument.ToString writes indented XML without an XML declaration, and
                        // that text becomes the dummy's value.
                        string value = new XDocument(root).ToString();

                        mcodummy.Value = value;
                        // The services item is removed and the dummy is appended at the end.
                        // Unlike the template processor, nothing is reordered here.
                        mcoReq.Remove(mcofwService);
                        mcoReq.Add(mcodummy);
                        mcoRequest.mcos = new Collection<Mco>(mcoReq);
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
