/*
 * For a Set request, this turns the FirewallServiceTemplate item's field lists into one
 * ServiceTemplates XML document and swaps it into the request as the FirewallServiceTemplatesDummy
 * item. A first pass walks each field of each template and converts ID and ServiceID values to
 * strings. For every field it visits, the pass also reads /Firewall/ServiceTemplates from the
 * device. When that read returns text, it calls FirewallHelperMethodLedm.DeleteRule, and if the
 * device lists exactly 10 IDs it tags the template item with a serviceTemplateID parameter. A
 * second pass builds the XML, replaces the template item with the dummy, and reorders the request
 * so the dummy follows FirewallServices and any FirewallCustomRulesDummy comes last. Other
 * operation types leave the request untouched, and every path that completes returns true.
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
    public class FirewallServiceTemplateRequestProcessorLedm : McoRequestProcessor
    {
        #region Constructors

        public FirewallServiceTemplateRequestProcessorLedm(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        #endregion

        #region McoRequestProcessorMethods

        public override bool Process(string mcoName)
        {
            if (operationType == MelteRo.RequestOperationType.Set)
            {
                List<Mco> templateindex = mcoRequest.mcos.ToList();
                Mco mcofwTemplate = mcoRequest.mcos.FirstOrDefault(a => a.Name.Equals("FirewallServiceTemplate"));
                Mco mcofwService = mcoRequest.mcos.FirstOrDefault(a => a.Name.Equals("FirewallServices"));
                Mco mcofwcustomexternal = mcoRequest.mcos.FirstOrDefault(a => a.Name.Equals("FirewallCustomRulesDummy"));

                // The position is taken from the list as it arrived, before any item is removed,
                // so it records where FirewallServices first sat. FirstOrDefault gives null when
                // that item is absent, and IndexOf of null gives -1, which later skips the
                // reordering.
                int index = templateindex.IndexOf(mcofwService);
                if (mcofwTemplate != null)
                {
                    // Value must hold a Collection<List<Mco>>, with one inner list per template
                    // whose items are that template's fields. The as cast gives null for any other
                    // type.
                    Collection<List<Mco>> Servicetemplate = mcofwTemplate.Value as Collection<List<Mco>>;


                    foreach (List<Mco> Service in Servicetemplate)
                    {
                        foreach (Mco mco in Service)
                        {
                            // The ID is rewritten as its string form, so a numeric 3 becomes "3"
                            // before it is serialized. A null value stays null.
                            if (mco.Name.Equals("ID"))
                            {
                                string value = mco.Value?.ToString();

                                mco.Value = value;
                            }
                            // This block sits inside the field loop, so the device is read once
                            // per field of every template. For example, two templates with four
                            // fields each make eight reads.
                            XmlRestManager manager = new XmlRestManager();
                            XmlRestSetting setting = new XmlRestSetting("/Firewall/ServiceTemplates", string.Empty);
                            setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
                            DeviceAddress address = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };

                            string result = manager.GetSettingValue(address, setting);
                            if (result != null)
                            {
                                FirewallHelperMethodLedm.DeleteRule(mcoRequest);
                                XDocument doc = XDocument.Parse(result);
                                XNamespace ledmWsNameSpaces = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                                // This counts every ID element in the fw namespace anywhere in the
                                // device's reply, nested ones included.
                                int idcount = doc.Descendants(ledmWsNameSpaces + "ID").Count();
                                // Only a count of exactly 10 adds the parameter, and 9 or 11 adds
                                // nothing. The value stored is the count itself.
                                if (idcount.Equals(10))
                                {
                                    mcofwTemplate.AddParameter("serviceTemplateID", idcount);
                                }
                            }
                            if (mco.Name.Equals("ServiceIdList"))
                            {
                                // Each entry named ServiceID inside a ServiceIdList is turned into
                                // a string in place. Other entry names in the list are left as
                                // they are.
                                Collection<Mco> serviceid = mco.Value as Collection<Mco>;
                                foreach (Mco connectedservice in serviceid)
                                {
                                    if (connectedservice.Name.Equals("ServiceID"))
                                    {
                                        string value = connectedservice.Value?.ToString();
                                        connectedservice.Value = value;
                                    }
                                }
                            }
                        }
                    }
                    // This is the second pass. It serializes the fields, which the first pass has
                    // already normalized.
                    if (mcofwTemplate.Value != null)
                    {
                        Collection<List<Mco>> collecitontemplate = mcofwTemplate.Value as Collection<List<Mco>>;
                        List<Mco> mcoReq = mcoRequest.mcos.ToList();
                        // Single throws unless the family model holds exactly one item with this
                        // name.
                        Mco mcofwdummy = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("FirewallServiceTemplatesDummy"));
                        List<XElement> elementcustomconfig = new List<XElement>();

                        // ns is the namespace of the root element, ledmWsNameSpaces is the
                        // namespace of each template and its children, and xsi is used only for
                        // the schemaLocation attribute.
                        XNamespace ns = "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05", xsi = "http://www.w3.org/2001/XMLSchema-instance", ledmWsNameSpaces = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                        foreach (List<Mco> firewallconnection in collecitontemplate)
                        {
                            #region services
                            // Each template gets ID, Name, ServiceIdList and Type in this fixed
                            // order, all empty at first. A field that is missing or null leaves
                            // its element empty, and a field name outside these four is skipped.
                            XElement FirewallConfig = new XElement(ledmWsNameSpaces + "ServiceTemplate",
                                new XElement(ledmWsNameSpaces + "ID", ""),
                                new XElement(ledmWsNameSpaces + "Name", ""),
                                new XElement(ledmWsNameSpaces + "ServiceIdList"),
                                new XElement(ledmWsNameSpaces + "Type", ""));

                            foreach (Mco firewallconfig in firewallconnection)
                            {
                                switch (firewallconfig.Name)
                                {
                                    case "ID":
                                        FirewallConfig.Element(ledmWsNameSpaces + "ID").Value = firewallconfig.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "Name":
                                        FirewallConfig.Element(ledmWsNameSpaces + "Name").Value = firewallconfig.Value?.ToString() ?? string.Empty;
                                        break;
                                    case "ServiceIdList":
                                        // If the value is not a Collection<Mco>, the list element
                                        // stays empty. The continue moves on to the template's
                                        // next field, not the next template.
                                        Collection<Mco> ConnectedService = firewallconfig.Value as Collection<Mco>;
                                        if (ConnectedService == null)
                                            continue;
                                        foreach (Mco service in ConnectedService)
                                        {
                                            // Each ServiceID entry becomes its own child in input
                                            // order, and entries with other names are dropped. For
                                            // example, values 3 and 7 give two ServiceID children
                                            // under ServiceIdList.
                                            if (service.Name.Equals("ServiceID"))
                                                FirewallConfig.Element(ledmWsNameSpaces + "ServiceIdList").Add(new XElement(ledmWsNameSpaces + "ServiceID", service.Value?.ToString()));
                                        }
                                        break;

                                    case "Type":
                                        FirewallConfig.Element(ledmWsNameSpaces + "Type").Value = firewallconfig.Value?.ToString() ?? string.Empty;
                                        break;

                                }

                            }
                            elementcustomconfig.Add(FirewallConfig);
                            #endregion
                        }

                        #region Rootelement
                        // The root element carries xmlns declarations for the xsi, fwdyn and fw
                        // prefixes. It holds one ServiceTemplate element per input list, in input
                        // order.
                        XElement root = new XElement(ns + "ServiceTemplates",
                            new XAttribute(XNamespace.Xmlns + "xsi", xsi),
                            new XAttribute(XNamespace.Xmlns + "fwdyn", ns),
                            new XAttribute(XNamespace.Xmlns + "fw", ledmWsNameSpaces),
                            new XAttribute(xsi + "schemaLocation", "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05 ../../schemas/FirewallConfigDyn.xsd"),
                            elementcustomconfig);
                        #endregion

                        // XDocument.ToString writes indented XML without an XML declaration, and
                        // that text becomes the dummy's value.
                        string value = new XDocument(root).ToString();
                        mcofwdummy.Value = value;
                        // The template item is dropped and the dummy is appended at the end. This
                        // order is stored even when the reordering below does not run.
                        mcoReq.Remove(mcofwTemplate);
                        mcoReq.Add(mcofwdummy);
                        mcoRequest.mcos = new Collection<Mco>(mcoReq);

                        // Moves the dummy to just after the position of
                        // "FirewallServices". Example: [A, FirewallServices,
                        // FirewallServiceTemplate, B] becomes [A, FirewallServices, B, dummy]
                        // after the swap, and then [A, FirewallServices, dummy, B].
                        if (mcofwdummy != null)
                        {
                            int conindex = mcoReq.IndexOf(mcofwdummy);
                            // The reordering runs only if FirewallServices was in the original
                            // list and at least three items remain. Otherwise the dummy stays
                            // last.
                            if (mcofwService != null && index >= 0 && mcoReq.Count > 2)
                            {
                                mcoReq.RemoveAt(conindex);
                                // The position is looked up again because removing the template
                                // item can shift FirewallServices one place earlier.
                                index = mcoReq.IndexOf(mcofwService);
                                // After the RemoveAt, index is always below Count, so both
                                // branches give index + 1. When FirewallServices is last, that
                                // value is the end of the list.
                                int insert = index + 1 < mcoReq.Count ? index + 1 : mcoReq.Count;
                                mcoReq.Insert(insert, mcofwdummy);
                                // FirewallCustomRulesDummy is moved to the very end, so it comes
                                // after the newly placed dummy.
                                if (mcofwcustomexternal != null)
                                {
                                    mcoReq.Remove(mcofwcustomexternal);
                                    mcoReq.Add(mcofwcustomexternal);
                                }
                                if (mcofwService != null && mcoReq.Count == 2)
                                {
                                    mcoReq.Remove(mcofwService);
                                    mcoReq.Remove(mcofwdummy);
                                    mcoReq.Insert(0, mcofwService);
                                    mcoReq.Insert(1, mcofwdummy);
                                }

                                // The reordered list replaces the collection stored a few lines
                                // above.
                                mcoRequest.mcos = new Collection<Mco>(mcoReq);
                            }
                        }

                    }
                }
            }
            return true;
        }
        #endregion
    }
}
