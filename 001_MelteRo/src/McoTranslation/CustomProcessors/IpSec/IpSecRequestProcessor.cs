/*
 * Translates an IPSec request into the separate device objects it is made of, for both reads and
 * writes. On Get it appends the catalogue entry for each of the eight IPsec areas, so the request
 * will fetch every area. On Set it first queues five delete objects. Then, for each child of the
 * incoming IPSec object, it appends a catalogue entry carrying that child's value: only custom
 * templates are kept, rule template names are swapped for numeric IDs, and address and port ranges
 * are rewritten as XML strings. Several helpers read the device's current templates and services
 * over REST, so writes need a valid device address and credentials on the request.
 */
using MelteRo;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using McoTranslation.Message;
using McoTranslation.Utility;
using EapNetworkLib;
using EapXmlRepository;
using System.Net;

namespace McoTranslation.CustomProcessors.IpSec
{
    /// <summary>
    /// Request processor for the IPSec object. All work happens in Process, which only edits the
    /// request's object list; the private helpers read device state and reshape values for it.
    /// </summary>
    public class IpSecRequestProcessor : McoRequestProcessor
    {
        /// <summary>
        /// Constructor for IpSecRequestProcessor
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>        
        public IpSecRequestProcessor(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }
        /// <summary>
        /// Process method to build the IPsec mcos for capability and set requests
        /// </summary>
        /// <param name="IPsecAddressTemplatesmcoName"></param>
        /// <returns></returns>
        public override bool Process(string IPsecAddressTemplatesmcoName)
        {
            // These are declared before the try so the catch block can still reach the state
            // object when it flags a NotFound reply.
            Mco IpSecStateResponse = null;
            Mco IPsecAdvancedSettingsResponse = null;
            Mco IPsecSpecificSettingsResponse = null;
            Mco AddressTemplatesResponse = null;
            Mco IPsecServicesResponse = null;
            Mco ServiceTemplatesResponse = null;
            Mco IPsecTemplatesResponse = null;
            Mco IPsecRulesResponse = null;
            // This is the container whose Value holds the settings to write. On Set its children
            // are split into their own objects and the container is then removed.
            var ipSecMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("IPSec"));
            try
            {
                // A read only appends the eight catalogue entries so the request will fetch each
                // IPsec area; no values are assigned to them here.
                if (mcoRequest.RequestOperationType == MelteRo.RequestOperationType.Get)
                {
                    // Single throws unless this family's catalogue holds exactly one entry with
                    // the given name. That exception lands in the catch and makes Process return
                    // false. Every lookup below follows the same rule.
                    IpSecStateResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecState"));
                    mcoRequest.AddMco(IpSecStateResponse);
                    IPsecAdvancedSettingsResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecAdvancedSettings"));
                    mcoRequest.AddMco(IPsecAdvancedSettingsResponse);
                    IPsecSpecificSettingsResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecSpecificSettings"));
                    mcoRequest.AddMco(IPsecSpecificSettingsResponse);
                    AddressTemplatesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecAddressTemplates"));
                    mcoRequest.AddMco(AddressTemplatesResponse);
                    IPsecServicesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecServices"));
                    mcoRequest.AddMco(IPsecServicesResponse);
                    ServiceTemplatesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecServiceTemplates"));
                    mcoRequest.AddMco(ServiceTemplatesResponse);
                    IPsecTemplatesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecTemplates"));
                    mcoRequest.AddMco(IPsecTemplatesResponse);
                    IPsecRulesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecRules"));
                    mcoRequest.AddMco(IPsecRulesResponse);
                }
                // Reads and writes are tested in two separate ifs, but the operation type can
                // match only one of them.
                if (mcoRequest.RequestOperationType == MelteRo.RequestOperationType.Set)
                {
                    // The five delete objects are appended before any object that carries new
                    // values, so they sit ahead of those objects in the request's list.
                    var deleteIPSecRules = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("DeleteIPSecRules"));
                    mcoRequest.AddMco(deleteIPSecRules);
                    var deleteIPSecAddressTemplates = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("DeleteIPSecAddressTemplates"));
                    mcoRequest.AddMco(deleteIPSecAddressTemplates);
                    var deleteIPSecServicesTemplates = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("DeleteIPSecServicesTemplates"));
                    mcoRequest.AddMco(deleteIPSecServicesTemplates);
                    var deleteIPSecTemplates = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("DeleteIPSecTemplates"));
                    mcoRequest.AddMco(deleteIPSecTemplates);
                    var deleteIPSecServices = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("DeleteIPSecServices"));
                    mcoRequest.AddMco(deleteIPSecServices);
                    // Each child of IPSec is matched by name. A child whose name has no branch
                    // below is not copied anywhere and disappears when the container is removed.
                    foreach (var mcoValue in ipSecMco.Value as List<Mco>)
                    {
                        if (mcoValue.Name == "IPsecState")
                        {
                            IpSecStateResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecState"));
                            // State, advanced settings and specific settings pass through
                            // unchanged; the incoming value is simply set on a fresh catalogue
                            // entry.
                            IpSecStateResponse.Value = mcoValue.Value;
                            mcoRequest.AddMco(IpSecStateResponse);
                        }
                        if (mcoValue.Name == "IPsecAdvancedSettings")
                        {
                            IPsecAdvancedSettingsResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecAdvancedSettings"));
                            IPsecAdvancedSettingsResponse.Value = mcoValue.Value;
                            mcoRequest.AddMco(IPsecAdvancedSettingsResponse);
                        }
                        if (mcoValue.Name == "IPsecSpecificSettings")
                        {
                            IPsecSpecificSettingsResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecSpecificSettings"));
                            IPsecSpecificSettingsResponse.Value = mcoValue.Value;
                            mcoRequest.AddMco(IPsecSpecificSettingsResponse);
                        }
                        if (mcoValue.Name == "IPsecAddressTemplates")
                        {
                            AddressTemplatesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecAddressTemplates"));
                            var ipSecmodification = new Collection<List<Mco>>();
                            // Address templates arrive as a collection of field lists, one list
                            // per template.
                            var mcoList = mcoValue.Value as Collection<List<Mco>>;
                            mcoList.ToList().ForEach(mco =>
                            {
                                mco.ForEach(mco1 =>
                                {
                                    // Only templates whose AddressTemplateType is custom are kept,
                                    // so templates of other types are never written back. A list
                                    // is added once for each matching field it holds.
                                    if (mco1.Name.Equals("AddressTemplateType") && mco1.Value.Equals("custom"))
                                        ipSecmodification.Add(mco);
                                });
                            });
                            AddressTemplatesResponse.Value = ipSecmodification;
                            // The ranges in the kept templates are then rewritten as XML strings.
                            // The same entry object is changed and returned.
                            AddressTemplatesResponse = FramingValuesForSetIPsecAddressTemplates(AddressTemplatesResponse);
                            mcoRequest.AddMco(AddressTemplatesResponse);
                        }
                        if (mcoValue.Name == "IPsecServices")
                        {
                            IPsecServicesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecServices"));
                            IPsecServicesResponse.Value = mcoValue.Value;
                            // Services that the device reports as built in are dropped, and the
                            // port ranges of the remaining services are rewritten as XML.
                            IPsecServicesResponse = FramingValuesForIPsecServices(IPsecServicesResponse);
                            mcoRequest.AddMco(IPsecServicesResponse);
                        }
                        if (mcoValue.Name == "IPsecServiceTemplates")
                        {
                            ServiceTemplatesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecServiceTemplates"));
                            var ipSecmodification = new Collection<Mco>();
                            // Service templates use a different shape: each template is one object
                            // whose Value is a collection of fields.
                            var mcoList = mcoValue.Value as Collection<Mco>;
                            mcoList.ToList().ForEach(mco =>
                            {
                                foreach (var dtSecMco in mco.Value as Collection<Mco>)
                                {
                                    // The same custom-only filter applies, here on
                                    // ServiceTemplateType. Kept templates are passed on without
                                    // renumbering or reshaping.
                                    if (dtSecMco.Name.Equals("ServiceTemplateType") && dtSecMco.Value.Equals("custom"))
                                        ipSecmodification.Add(mco);
                                }
                            });
                            ServiceTemplatesResponse.Value = ipSecmodification;
                            mcoRequest.AddMco(ServiceTemplatesResponse);
                        }
                        if (mcoValue.Name == "IPsecTemplates")
                        {
                            IPsecTemplatesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecTemplates"));
                            var ipSecmodification = new Collection<List<Mco>>();
                            var mcoList = mcoValue.Value as Collection<List<Mco>>;
                            mcoList.ToList().ForEach(mco =>
                            {
                                mco.ForEach(mco1 =>
                                {
                                    // IPsec templates are likewise kept only when their
                                    // TemplateType field is custom.
                                    if (mco1.Name.Equals("TemplateType") && mco1.Value.Equals("custom"))
                                        ipSecmodification.Add(mco);
                                });
                            });
                            IPsecTemplatesResponse.Value = ipSecmodification;
                            mcoRequest.AddMco(IPsecTemplatesResponse);
                        }
                        if (mcoValue.Name == "IPsecRules")
                        {
                            IPsecRulesResponse = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("IPsecRules"));
                            // Rules are split across two objects: custom rules go to IPsecRules
                            // and default rules go to UpdateIPsecRules.
                            var UpdateIPSecRules = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("UpdateIPsecRules"));
                            // Template names inside every rule are replaced by numeric IDs before
                            // the split, so both output objects carry IDs rather than names.
                            var value = IpSecRulesValue(mcoValue.Value) as Collection<List<Mco>>;
                            var valuePut = new Collection<List<Mco>>();
                            var valuePost = new Collection<List<Mco>>();
                            value.ToList().ForEach(mcoList =>
                            {
                                mcoList.ForEach(mco =>
                                {
                                    // A rule whose RuleType is neither default nor custom lands in
                                    // neither list and is not written. A rule without a RuleType
                                    // field is dropped the same way.
                                    if (mco.Name.Equals("RuleType"))
                                    {
                                        if (mco.Value.Equals("default"))
                                        {
                                            valuePut.Add(mcoList);
                                        }
                                        else if (mco.Value.Equals("custom"))
                                            valuePost.Add(mcoList);
                                    }
                                });
                            });
                            IPsecRulesResponse.Value = valuePost;
                            // One PolicyRuleID object holding 11 is built here, and that same
                            // instance is appended to every default rule.
                            Mco policyRuleID = FrameMco("PolicyRuleID", "11", McoType.Simple, CapabilityValueType.String, "ipsec:PolicyRuleID");
                            Collection<List<Mco>> valuePutwithpolicyRuleID = new Collection<List<Mco>>();
                            valuePut.ToList().ForEach(mcoList =>
                            {
                                // Each default rule's fields are copied into a new list, so adding
                                // PolicyRuleID leaves the list held in valuePut unchanged.
                                List<Mco> putValue = new List<Mco>();
                                mcoList.ForEach(mco =>
                                {
                                    putValue.Add(mco);
                                });
                                putValue.Add(policyRuleID);
                                valuePutwithpolicyRuleID.Add(putValue);
                            });
                            mcoRequest.AddMco(IPsecRulesResponse);
                            UpdateIPSecRules.Value = valuePutwithpolicyRuleID;
                            mcoRequest.AddMco(UpdateIPSecRules);
                        }
                    }
                    // The container is removed only after all its children have been translated,
                    // leaving just the split objects in the request.
                    mcoRequest.mcos.Remove(ipSecMco);
                }
            }
            catch (Exception e)
            {
                // Every failure returns false, so the caller reports the item as failed. A device
                // NotFound response also removes the IPSec object and gives the state object
                // Status NotFound.
                if (e.Message.Contains("HTTP status code: NotFound"))
                {
                    mcoRequest.mcos.Remove(ipSecMco);
                    IpSecStateResponse.AddParameter("Status", "NotFound");
                }
                return false;
            }
            // Reaching this line means every catalogue lookup and every translation step completed
            // without an exception.
            return true;
        }
        /// <summary>
        /// Method to set service IDs for Ipsec Service templates while setting
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private object IpSecServiceTemplatesValue(object value)
        {
            // Gives each distinct ServiceName a new number and writes that number back into the
            // fields. The input collection itself is changed and then returned.
            var dictServiceTemplates = new Dictionary<object, object>();
            // Numbering starts at the device's count of internal services plus 4. For example, 10
            // internal services make the first new name 14.
            var ServiceID = GetServiceIdValuesFromDevice();
            ServiceID += 4;
            var collectionValue = value as Collection<Mco>;
            collectionValue.ToList().ForEach(mco =>
            {
                foreach (var mcoName in mco.Value as Collection<Mco>)
                {
                    if (mcoName.Name.Equals("ServiceName"))
                    {
                        // A repeated name keeps the number it got on first sight, and ServiceID
                        // only grows when a new name is added. For example, names X, Y, X starting
                        // from 14 give 14, 15, 14.
                        if (!dictServiceTemplates.ContainsKey(mcoName.Value))
                            dictServiceTemplates.Add(mcoName.Value, ServiceID++);
                    }
                }
            });
            // The second pass replaces each ServiceName value in place with its number as text. By
            // then the first pass has filled the dictionary, so every name is present.
            collectionValue.ToList().ForEach(mco =>
            {
                foreach (var mcoName in mco.Value as Collection<Mco>)
                {
                    if (mcoName.Name.Equals("ServiceName"))
                    {
                        mcoName.Value = dictServiceTemplates[mcoName.Value].ToString();
                    }
                }
            });
            return collectionValue;
        }
        /// <summary>
        /// To get Service Id and count service templates from device
        /// </summary>
        /// <returns></returns>    
        private int GetServiceIdValuesFromDevice()
        {
            // Counts the services the device reports with ConfiguredBy set to internal; services
            // configured any other way are ignored.
            var serviceTemplateID = 0;
            XmlDocument doc = new XmlDocument();
            // This manager maps the prefixes used by the child queries below. DefaultTemplates
            // builds its own manager for the list query.
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            nsmgr.AddNamespace("ipsecdyn", "http://www.hp.com/schemas/imaging/con/ledm/ipsecdyn/2016/06/01");
            nsmgr.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            // Each call makes a live REST read of the device's service list.
            var lstOfNodeService = DefaultTemplates("/IPSec/Interface/Eth0/Services", "ipsecdyn:Services/ipsec:Service");
            foreach (XmlNode nodes in lstOfNodeService)
            {
                if (nodes.Name == "ipsec:Service")
                {
                    var isDefault = nodes.SelectSingleNode("ipsec:ConfiguredBy", nsmgr).InnerXml;
                    if (isDefault.Equals("internal"))
                    {
                        serviceTemplateID++;
                    }
                }
            }
            return serviceTemplateID;
        }
        /// <summary>
        /// To remove rule precedence mco from IpSecRules
        /// </summary>
        /// <param name="value"></param>
        private void RemoveRulePrecedence(object value)
        {
            // Removes the first RulePrecedence field from each rule list, changing the lists in
            // place. For a rule without that field, FirstOrDefault yields null and Remove finds
            // nothing to delete.
            var collection = value as Collection<List<Mco>>;
            collection.ToList().ForEach(mco =>
            {
                mco.Remove(mco.FirstOrDefault(x => x.Name.Equals("RulePrecedence")));
            });
        }
        /// <summary>
        /// To set values for IPSec Rules
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private object IpSecRulesValue(object value)
        {
            // Replaces the template names inside each rule with IDs. Templates already on the
            // device keep their device ID, certain fixed names get fixed IDs, and any other name
            // gets the next number after the device's count.
            var dictAddress = new Dictionary<object, object>();
            var serviceTemplateID = 0;
            var dictService = new Dictionary<object, object>();
            var iPsecTemplateID = 0;
            var dictIPsec = new Dictionary<object, object>();
            // The address dictionary comes back empty; only the count of non-custom address
            // templates on the device is used, as the base for new address IDs. The service and
            // IPsec dictionaries come back pre-filled with device names and IDs.
            var addressID = GetValuesFromDevice(out serviceTemplateID, out iPsecTemplateID, out dictAddress, out dictService, out dictIPsec);
            var collectionValue = value as Collection<List<Mco>>;
            collectionValue.ToList().ForEach(mco =>
            {
                mco.ForEach(collection =>
                {
                    if (collection.Name.Equals("AddressTemplateName"))
                    {

                        // Four built-in address names map to IDs 1 to 4 whatever the device holds.
                        if (collection.Value.ToString().Equals("All IP Addresses(All IPv4)"))
                        {
                            if (!dictAddress.ContainsKey(collection.Value))
                                dictAddress.Add(collection.Value, "1");
                        }
                        else if (collection.Value.ToString().Equals("All IP Addresses(All IPv6)"))
                        {
                            if (!dictAddress.ContainsKey(collection.Value))
                                dictAddress.Add(collection.Value, "2");
                        }
                        else if (collection.Value.ToString().Equals("All IPv4 Addresses"))
                        {
                            if (!dictAddress.ContainsKey(collection.Value))
                                dictAddress.Add(collection.Value, "3");
                        }
                        else if (collection.Value.ToString().Equals("All IPv6 Addresses"))
                        {
                            if (!dictAddress.ContainsKey(collection.Value))
                                dictAddress.Add(collection.Value, "4");
                        }
                        else
                        {
                            // For example, with 5 non-custom address templates on the device, the
                            // first new name gets 6 and the next gets 7. A repeated name reuses
                            // its earlier ID.
                            if (!dictAddress.ContainsKey(collection.Value))
                                dictAddress.Add(collection.Value, ++addressID);
                        }
                        // The field's value is overwritten in place with the ID as text.
                        // Dictionary values mix device strings and new integers, and ToString
                        // handles both.
                        collection.Value = dictAddress[collection.Value].ToString();
                    }
                    else if (collection.Name.Equals("ServiceTemplateName"))
                    {
                        // All Services maps to 1, unless the device list already holds that name,
                        // in which case the device's ID is used.
                        if (collection.Value.ToString().Equals("All Services"))
                        {
                            if (!dictService.ContainsKey(collection.Value))
                                dictService.Add(collection.Value, "1");
                        }
                        else
                        {
                            // Any other name not found on the device counts up from the number of
                            // non-custom service templates on the device.
                            if (!dictService.ContainsKey(collection.Value))
                                dictService.Add(collection.Value, ++serviceTemplateID);
                        }
                        collection.Value = dictService[collection.Value].ToString();
                    }
                    else if (collection.Name.Equals("IPsecTemplateName"))
                    {
                        // Default IPsec templates keep their device ID, and any other name
                        // continues from the count of defaults. For example, 3 defaults on the
                        // device make new names 4, 5 and so on.
                        if (!dictIPsec.ContainsKey(collection.Value))
                            dictIPsec.Add(collection.Value, ++iPsecTemplateID);

                        collection.Value = dictIPsec[collection.Value].ToString();
                    }
                });
            });
            return collectionValue;
        }
        /// <summary>
        /// To get values from device
        /// </summary>
        /// <param name="serviceTemplateID"></param>
        /// <param name="iPsecTemplateID"></param>
        /// <param name="dictAddress"></param>
        /// <param name="dictService"></param>
        /// <param name="dictIPsec"></param>
        private int GetValuesFromDevice(out int serviceTemplateID, out int iPsecTemplateID, out Dictionary<object, object> dictAddress, out Dictionary<object, object> dictService, out Dictionary<object, object> dictIPsec)
        {
            // Makes three REST reads, each filling its own counter. The address counter is the
            // return value, and the other two counters come back through out parameters.
            var addressTemplateID = 0;
            serviceTemplateID = 0;
            iPsecTemplateID = 0;
            dictAddress = new Dictionary<object, object>();
            dictService = new Dictionary<object, object>();
            dictIPsec = new Dictionary<object, object>();
            XmlDocument doc = new XmlDocument();
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            nsmgr.AddNamespace("ipsecdyn", "http://www.hp.com/schemas/imaging/con/ledm/ipsecdyn/2016/06/01");
            nsmgr.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            // Address templates only raise the counter when their type is not custom. Their names
            // and IDs are read but never stored, so dictAddress stays empty.
            var lstofNodeAddress = DefaultTemplates("/IPSec/Interface/Eth0/AddressTemplates", "ipsecdyn:AddressTemplates/ipsec:AddressTemplate");
            foreach (XmlNode nodes in lstofNodeAddress)
            {
                if (nodes.Name == "ipsec:AddressTemplate")
                {
                    var templateType = nodes.SelectSingleNode("dd:AddressTemplateType", nsmgr).InnerXml;
                    var templateName = nodes.SelectSingleNode("dd:AddressTemplateName", nsmgr).InnerXml;
                    var iD = nodes.SelectSingleNode("ipsec:ID", nsmgr).InnerXml;
                    if (!templateType.Equals("custom"))
                    {
                        addressTemplateID++;
                    }
                }
            }
            // Non-custom service templates are counted and their name-to-device-ID pairs recorded.
            // If a name appears twice, the first ID seen is kept.
            var lstOfNodeService = DefaultTemplates("/IPSec/Interface/Eth0/ServiceTemplates", "ipsecdyn:ServiceTemplates/ipsec:ServiceTemplate");
            foreach (XmlNode nodes in lstOfNodeService)
            {
                if (nodes.Name == "ipsec:ServiceTemplate")
                {
                    var templateType = nodes.SelectSingleNode("dd:ServiceTemplateType", nsmgr).InnerXml;
                    var templateName = nodes.SelectSingleNode("dd:ServiceTemplateName", nsmgr).InnerXml;
                    var iD = nodes.SelectSingleNode("ipsec:ID", nsmgr).InnerXml;
                    if (!templateType.Equals("custom"))
                    {
                        serviceTemplateID++;
                        if (!dictService.ContainsKey(templateName))
                            dictService.Add(templateName, iD);
                    }
                }
            }
            // For IPsec templates the test is that the type equals default, not that it differs
            // from custom, so only default templates are counted and recorded.
            var lstOfNodeIPSec = DefaultTemplates("/IPSec/Interface/Eth0/IPSecTemplates", "ipsecdyn:IPsecTemplates/ipsec:IPsecTemplate");
            foreach (XmlNode nodes in lstOfNodeIPSec)
            {
                if (nodes.Name == "ipsec:IPsecTemplate")
                {

                    var templateName = nodes.SelectSingleNode("dd:IPsecTemplateName", nsmgr).InnerXml;
                    var iD = nodes.SelectSingleNode("ipsec:ID", nsmgr).InnerXml;
                    var isDefault = nodes.SelectSingleNode("dd:IPsecTemplateType", nsmgr).InnerXml;
                    if (isDefault.Equals("default"))
                    {
                        iPsecTemplateID++;
                        if (!dictIPsec.ContainsKey(templateName))
                            dictIPsec.Add(templateName, iD);
                    }
                }
            }
            return addressTemplateID;

        }

        /// <summary>
        /// To get template nodes from device using REST
        /// </summary>
        /// <returns></returns>
        private XmlNodeList DefaultTemplates(string url, string xPath)
        {
            // Sends a REST GET for the given path to the request's device address, using the
            // request's credentials. It parses the reply and returns the nodes matched by xPath.
            var xrRest = new XmlRestManager(null);
            var Setting = new XmlRestSetting(url, ".");
            Setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
            var deviceObj = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };
            var xResponse = EapXmlRepository.EapXDocument.CreateXmlDocument(xrRest.GetSettingValue(deviceObj, Setting));
            var nsmgr = new XmlNamespaceManager(xResponse?.NameTable);
            nsmgr.AddNamespace("ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            nsmgr.AddNamespace("ipsecdyn", "http://www.hp.com/schemas/imaging/con/ledm/ipsecdyn/2016/06/01");
            nsmgr.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            // When parsing yields no document, the method returns null instead of a node list.
            if (xResponse == null)
                return null;
            // The xPath is evaluated from the document root with the three prefixes registered
            // above, so callers must write it with those same prefixes.
            var tempalteNodes = xResponse.SelectNodes(xPath, nsmgr);
            return tempalteNodes;
        }

        /// <summary>
        /// To frame mco for ipSec address templates
        /// </summary>
        /// <returns></returns>
        private Mco FramingValuesForSetIPsecAddressTemplates(Mco name)
        {
            // flag picks the XML shape to emit: Method for a single address, Prefix for an address
            // with a prefix length, and NewMethod for a start and end pair. flag and rangeType
            // live outside the loops, so they keep their last values from one range field to the
            // next.
            var flag = string.Empty;
            var rangeType = "";
            var addressTemplatesMco = name;
            var remotelst = "RemoteAddressRange";
            var locallst = "LocalAddressRange";
            var ipAddressStartVal = "";
            var ipAddressEndVal = "";
            var ipAddressVal = "";
            // A value that is not a collection of field lists is returned untouched.
            var mcoNames = addressTemplatesMco.Value as Collection<List<Mco>>;
            if (mcoNames != null)
            {

                mcoNames.ToList().ForEach(mco =>
                {
                    mco.ForEach(x =>
                    {
                        // Only the local and remote range fields are reshaped; their children are
                        // the parts of the range.
                        if (x.Name.Equals(locallst) ||
                                    x.Name.Equals(remotelst))
                        {
                            var nodeName = x.Name.ToString();
                            foreach (var value1 in x.Value as List<Mco>)
                            {
                                // Start and end are cleared before each child is read, so the
                                // values passed on are the ones left by the last child examined.
                                ipAddressStartVal = string.Empty;
                                ipAddressEndVal = string.Empty;
                                if (value1.Name.Equals("RangeType"))
                                {
                                    rangeType = value1.Value.ToString();
                                }
                                else if (value1.Name.Equals("IPAddress"))
                                {
                                    // A single address ends the scan at once, so a RangeType that
                                    // comes after it is never read.
                                    ipAddressVal = value1.Value.ToString();
                                    flag = "Method";
                                    break;
                                }
                                else if (value1.Name.Equals("IPAddressPrefix"))
                                {
                                    // In prefix form, IPAddress supplies the address and Prefix
                                    // supplies the length. The scan stops as soon as both are
                                    // non-empty.
                                    foreach (var value2 in value1.Value as List<Mco>)
                                    {
                                        {
                                            if (value2.Name.Equals("IPAddress"))
                                                ipAddressStartVal = value2.Value.ToString();
                                            else if (value2.Name.Equals("Prefix"))
                                                ipAddressEndVal = value2.Value.ToString();

                                        }
                                        if (!string.IsNullOrEmpty(ipAddressStartVal) && !string.IsNullOrEmpty(ipAddressEndVal))
                                        {
                                            flag = "Prefix";
                                            break;
                                        }
                                    }
                                }
                                else
                                {


                                    // Any other child is read as a start and end pair:
                                    // IpAddressStart fills the start, and a part with any other
                                    // name fills the end.
                                    foreach (var value2 in value1.Value as List<Mco>)
                                    {
                                        if (value2.Name.Equals("IpAddressStart"))
                                            ipAddressStartVal = value2.Value.ToString();
                                        else
                                            ipAddressEndVal = value2.Value.ToString();
                                        if (!string.IsNullOrEmpty(ipAddressStartVal) && !string.IsNullOrEmpty(ipAddressEndVal))
                                        {
                                            flag = "NewMethod";
                                            break;
                                        }
                                    }
                                }
                            }
                            // A fresh document is made for each field, so each field's XML string
                            // holds only its own element.
                            var doc = new XmlDocument();
                            // If no shape was found for this field and none carried over from an
                            // earlier one, the field keeps its original value.
                            if (flag == "NewMethod")
                            {
                                FramingAddressRangeMco(x, rangeType, nodeName, ipAddressStartVal, ipAddressEndVal, doc);
                            }
                            else if (flag == "Method")
                            {
                                FramingValuesForSetIPsecAddressTemplate(x, rangeType, nodeName, ipAddressVal, doc);
                            }
                            else if (flag == "Prefix")
                            {
                                FramingValuesForSetIPsecAddressPrefix(x, rangeType, nodeName, ipAddressStartVal, ipAddressEndVal, doc);

                            }
                        }
                    });

                });

            }
            return addressTemplatesMco;
        }

        /// <summary>
        /// To frame mco for ipsec address prefix mco.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="rangeType"></param>
        /// <param name="nodeName"></param>
        /// <param name="ipAddressVal"></param>
        /// <param name="ipAddressPrefix"></param>
        /// <param name="doc"></param>
        private void FramingValuesForSetIPsecAddressPrefix(Mco x, string rangeType, string nodeName, string ipAddressVal, string ipAddressPrefix, XmlDocument doc)
        {
            // Builds an element named after the range field, with a RangeType attribute, wrapping
            // an IPAddressPrefix element that holds IPAddress followed by Prefix.
            var originalElement = doc.CreateElement("ipsec", nodeName, "xmlns:http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            originalElement.SetAttribute("RangeType", rangeType);
            doc.AppendChild(originalElement);
            var host = doc.CreateElement("dd", "IPAddressPrefix", "dd:http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            originalElement.AppendChild(host);
            var startIP = doc.CreateElement("dd:IPAddress");
            startIP.InnerText = ipAddressVal;
            host.AppendChild(startIP);
            var endIP = doc.CreateElement("dd:Prefix");
            endIP.InnerText = ipAddressPrefix;
            host.InsertAfter(endIP, startIP);
            // The field's structured value is replaced by the XML text, and its type is set to
            // Simple to match the new string value.
            x.Value = doc.InnerXml;
            x.Type = McoType.Simple;
        }

        /// <summary>
        /// To frame mco for ipsec address range mco.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="rangeType"></param>
        /// <param name="nodeName"></param>
        /// <param name="ipAddressStartVal"></param>
        /// <param name="ipAddressEndVal"></param>
        /// <param name="doc"></param>
        private static void FramingAddressRangeMco(Mco x, string rangeType, string nodeName, string ipAddressStartVal, string ipAddressEndVal, XmlDocument doc)
        {
            // A start address of exactly FE80:: forces the IPv6 range type, whatever RangeType was
            // read. The comparison is case-sensitive, so fe80:: does not match.
            if (ipAddressStartVal.Equals("FE80::"))
                rangeType = "ipv6_address_range";

            var originalElement = doc.CreateElement("ipsec", nodeName, "xmlns:http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            originalElement.SetAttribute("RangeType", rangeType);
            doc.AppendChild(originalElement);
            // The range element holds IPAddressRange, which holds IPAddressStart followed by
            // IPAddressEnd.
            var host = doc.CreateElement("dd", "IPAddressRange", "dd:http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            originalElement.AppendChild(host);
            var startIP = doc.CreateElement("dd:IPAddressStart");
            startIP.InnerText = ipAddressStartVal;
            host.AppendChild(startIP);
            var endIP = doc.CreateElement("dd:IPAddressEnd");
            endIP.InnerText = ipAddressEndVal;
            host.InsertAfter(endIP, startIP);
            x.Value = doc.InnerXml;
            x.Type = McoType.Simple;
        }

        /// <summary>
        /// To frame mco for ipsec address template mco.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="rangeType"></param>
        /// <param name="nodeName"></param>
        /// <param name="ipAddressVal"></param>
        /// <param name="doc"></param>
        private static void FramingValuesForSetIPsecAddressTemplate(Mco x, string rangeType, string nodeName, string ipAddressVal, XmlDocument doc)
        {
            // In the single-address shape, the range element holds one IPAddress element
            // containing the address text.
            var originalElement = doc.CreateElement("ipsec", nodeName, "xmlns:http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            originalElement.SetAttribute("RangeType", rangeType);
            doc.AppendChild(originalElement);
            var host = doc.CreateElement("dd", "IPAddress", "dd:http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            host.InnerText = ipAddressVal;
            originalElement.AppendChild(host);
            x.Value = doc.InnerXml;
            x.Type = McoType.Simple;
        }

        /// <summary>
        /// To frame mco for ipsec services
        /// </summary>
        /// <param name="mcoName"></param>
        /// <returns></returns>
        public Mco FramingValuesForIPsecServices(Mco mcoName)
        {
            // Drops each service whose ServiceName matches an internal service on the device. It
            // then rewrites the send and receive port ranges of the remaining services as XML,
            // following the same scan as the address ranges.
            var flag = string.Empty;
            var rangeType = string.Empty;
            var portVal = string.Empty;
            var serviceSendPortRange = "ServiceSendPortRange";
            var serviceRecvPortRange = "ServiceRecvPortRange";
            var serviceName = "ServiceName";
            var portStartVal = string.Empty;
            var portEndVal = string.Empty;
            var values = new Collection<List<Mco>>();
            var servicesMco = mcoName;
            var listName = new List<string>();
            var mcoNames = servicesMco.Value as Collection<List<Mco>>;
            if (mcoNames != null)
            {
                // The device is queried only when the value has the expected shape.
                listName = CheckServiceName();
                mcoNames.ToList().ForEach(mco =>
                {
                    mco.ForEach(x =>
                    {
                        if (x.Name.Equals(serviceName))
                        {
                            // A service list is added once for each ServiceName field it holds
                            // whose value is not a built-in name.
                            if (!listName.Contains(x.Value))
                            {
                                values.Add(mco);
                            }
                        }
                    });
                });
                if (values != null)
                {
                    values.ToList().ForEach(mco =>
                {
                    mco.ForEach(x =>
                    {
                        if (x.Name.Equals(serviceSendPortRange) ||
                            x.Name.Equals(serviceRecvPortRange))
                        {
                            var nodeName = x.Name.ToString();
                            // RangeType must come before Port to be used, because the Port branch
                            // stops the scan.
                            foreach (var value1 in x.Value as List<Mco>)
                            {
                                if (value1.Name.Equals("RangeType"))
                                {
                                    rangeType = value1.Value.ToString();
                                }
                                else if (value1.Name.Equals("Port"))
                                {
                                    portVal = value1.Value.ToString();
                                    flag = "Method";
                                    break;
                                }
                                else
                                {
                                    // Unlike the address scan, start and end are cleared only when
                                    // a pair child begins, so a later RangeType does not wipe
                                    // them.
                                    portStartVal = string.Empty;
                                    portEndVal = string.Empty;
                                    foreach (var value2 in value1.Value as List<Mco>)
                                    {
                                        // PortStart fills the start, and a part with any other
                                        // name fills the end.
                                        if (value2.Name.Equals("PortStart"))
                                            portStartVal = value2.Value.ToString();
                                        else
                                            portEndVal = value2.Value.ToString();
                                        if (!string.IsNullOrEmpty(portStartVal) && !string.IsNullOrEmpty(portEndVal))
                                        {
                                            flag = "NewMethod";
                                            break;
                                        }
                                    }
                                }
                            }
                            var doc = new XmlDocument();
                            if (flag == "NewMethod")
                            {
                                FrameValuesForSetIPsecServices(x, rangeType, nodeName, portStartVal, portEndVal, doc);
                            }
                            else if (flag == "Method")
                            {
                                // For range type port_none the single port is written as 0,
                                // whatever value was sent.
                                if (rangeType.Equals("port_none"))
                                {
                                    portVal = "0";
                                }
                                PortValue(x, rangeType, portVal, nodeName, doc);
                            }
                        }
                    });
                });
                }
            }
            // The value becomes the filtered list. If the input was not a collection of field
            // lists, the value ends up as an empty collection.
            servicesMco.Value = values;
            return servicesMco;
        }

        /// <summary>
        /// To Check all built in service names
        /// </summary>
        /// <returns></returns>
        private List<string> CheckServiceName()
        {
            // Collects the ServiceName of every service the device reports with ConfiguredBy
            // internal. It runs the same query as GetServiceIdValuesFromDevice but returns names
            // instead of a count.
            var listName = new List<string>();
            XmlDocument doc = new XmlDocument();
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            nsmgr.AddNamespace("ipsecdyn", "http://www.hp.com/schemas/imaging/con/ledm/ipsecdyn/2016/06/01");
            nsmgr.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            var lstOfNodeService = DefaultTemplates("/IPSec/Interface/Eth0/Services", "ipsecdyn:Services/ipsec:Service");
            foreach (XmlNode nodes in lstOfNodeService)
            {
                if (nodes.Name == "ipsec:Service")
                {
                    var isDefault = nodes.SelectSingleNode("ipsec:ConfiguredBy", nsmgr).InnerXml;
                    if (isDefault.Equals("internal"))
                    {
                        listName.Add(nodes.SelectSingleNode("dd:ServiceName", nsmgr).InnerXml);
                    }

                }
            }
            return listName;
        }

        /// <summary>
        /// To frame ipsec services for set
        /// </summary>
        /// <param name="x"></param>
        /// <param name="rangeType"></param>
        /// <param name="nodeName"></param>
        /// <param name="portStartVal"></param>
        /// <param name="portEndVal"></param>
        /// <param name="doc"></param>
        private static void FrameValuesForSetIPsecServices(Mco x, string rangeType, string nodeName, string portStartVal, string portEndVal, XmlDocument doc)
        {
            // In the port range shape, the range element with its RangeType attribute holds
            // PortRange, which holds PortStart followed by PortEnd.
            var originalElement = doc.CreateElement("ipsec", nodeName, "xmlns:http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            originalElement.SetAttribute("RangeType", rangeType);
            doc.AppendChild(originalElement);
            var host = doc.CreateElement("dd", "PortRange", "dd:http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            originalElement.AppendChild(host);
            var startIP = doc.CreateElement("dd:PortStart");
            startIP.InnerText = portStartVal;
            host.AppendChild(startIP);
            var endIP = doc.CreateElement("dd:PortEnd");
            endIP.InnerText = portEndVal;
            host.InsertAfter(endIP, startIP);
            x.Value = doc.InnerXml;
            x.Type = McoType.Simple;
        }

        /// <summary>
        /// To frame mco for ipsec port value.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="rangeType"></param>
        /// <param name="portVal"></param>
        /// <param name="nodeName"></param>
        /// <param name="doc"></param>
        private static void PortValue(Mco x, string rangeType, string portVal, string nodeName, XmlDocument doc)
        {
            // In the single-port shape, the range element holds one Port element, and the field is
            // rewritten as that XML text with type Simple.
            var originalElement = doc.CreateElement("ipsec", nodeName, "xmlns:http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14");
            originalElement.SetAttribute("RangeType", rangeType);
            doc.AppendChild(originalElement);
            var host = doc.CreateElement("dd", "Port", "dd:http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            host.InnerText = portVal;
            originalElement.AppendChild(host);
            x.Value = doc.InnerXml;
            x.Type = McoType.Simple;
        }

        /// <summary>
        /// To frame Mco if not available.
        /// </summary>
        /// <param name="mcoName"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="mcoType"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            // Builds an object whose metadata carries the path as a relative identifier, an empty
            // relative category, version start 4.0, and read-write access with the given value
            // type.
            return new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new McoCommonLib.Metadata()
                {
                    Identifier = new McoCommonLib.Identifier()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = path
                    },
                    Category = new McoCommonLib.Category()
                    { relative = true, relativeSpecified = true, Value = "" },
                    MCVersion = new McoCommonLib.MCVersion()
                    { Start = "4.0" },
                    Capability = new McoCommonLib.Capability()
                    { Access = CapabilityAccess.ReadWrite, ValueType = mcoType },

                })
            };
        }

    }
}
