/*
 * Folds the IPsec-related part objects of a device response into one "IPSec" object and records a
 * single result for it. ProcessIpSec finds eight part objects by name and rewrites the address and
 * service range XML into nested objects. On Set, it builds name-to-ID maps from the template parts
 * and swaps the IDs in the rules for template names. It then makes the parts the IPSec value and
 * removes them from the response. On Set, DeleteMcos also removes delete and update entries and
 * reports failure, not-supported or success. The maps must be filled before the rule rewrite, and
 * the end-tag field must be set before each range is formed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using MelteRo;
using EapNetworkLib;
using EapXmlRepository;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.IpSec
{
    /// <summary>
    /// Works on the response held by the base processor, changing object values in place and adding
    /// or removing response entries.
    /// </summary>
    class IpSecResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// IPsec template name to ID, filled only for Set and read backwards (ID to name) when
        /// rewriting rule items.
        /// </summary>
        Dictionary<string, string> ipsecTemplateDet = new Dictionary<string, string>();
        /// <summary>
        /// Service template name to ID, filled only for Set and read backwards when rewriting rule
        /// items.
        /// </summary>
        Dictionary<string, string> serviceTemplateDet = new Dictionary<string, string>();
        /// <summary>
        /// Address template name to ID, filled only for Set and read backwards when rewriting rule
        /// items.
        /// </summary>
        Dictionary<string, string> addressTemplateDet = new Dictionary<string, string>();
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Hold the converted helper values of the current row so the copy pass can write them into
        /// the matching plain range items.
        /// </summary>
        private object localaddressrangeValue;
        private object remoteaddressrangeValue;
        private object serviceSendPortRangeValue;
        private object serviceRecvPortRangeValue;
        /// <summary>
        /// Tag name of the range end element; "dd:"-prefixed for Set replies and plain otherwise.
        /// The Forming methods also use its prefix to choose the single-value tag, so it must be
        /// set before each call.
        /// </summary>
        private string nodeForEndAddr;
        private string nodeForPortEnd;
        private string mcoDefinitionName;
        /// <summary>
        /// Passes both arguments to the base processor; all work starts in Process.
        /// </summary>
        public IpSecResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {

        }

        /// <summary>
        /// This returns false when ProcessIpSec fails or an exception escapes it.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                // Any exception from ProcessIpSec, including one thrown from its own catch block,
                // is turned into false here.
                return ProcessIpSec(mcoName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool ProcessIpSec(string mcoName)
        {
            try
            {
                // Each part is looked up by exact name; a part the device did not return stays
                // null and is skipped later.
                Mco IpsecState = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPsecState");
                Mco IPsecRules = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPsecRules");
                Mco IPsecServiceTemplates = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPsecServiceTemplates");
                Mco IPsecTemplates = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPsecTemplates");
                Mco IPsecAdvancedSettings = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPsecAdvancedSettings");
                Mco IPsecSpecificSettings = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPsecSpecificSettings");
                Mco IPsecAddressTemplates = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPsecAddressTemplates");
                Mco IPsecServices = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPsecServices");

                // IpsecState must be present. If it is null, or has no parameter dictionary, the
                // exception path logs and returns false.
                var values = IpsecState.ParametersDictionary?.Values;
                
                // Stays empty when the state part has no values. DeleteMcos treats "" differently
                // from "NotFound" and from any other status.
                var mcoStatus = "";
                //added for checking if DSE is not equipped with specific IPsec OIDs
                if (values.Count > 0)
                {
                    // The first parameter value decides the path; for example "NotFound" leads to
                    // the not-supported result.
                    mcoStatus = values.FirstOrDefault().ToString();
                }
                // The order here is the order of the IPSec value. Rules come before the templates,
                // so the rule rewrite has to wait until after the loop.
                List<Mco> mcoResponses = new List<Mco>(new Mco[] { IpsecState,IPsecRules, IPsecServiceTemplates, IPsecTemplates, IPsecAdvancedSettings, IPsecSpecificSettings, IPsecAddressTemplates, IPsecServices });

                List<Mco> mcoRes = new List<Mco>();

                Mco IPSec = null;

                if (operationType == RequestOperationType.Set)
                {
                    // For Set a new container is framed whose value is the mcoRes list filled
                    // below. It is added to the response only by DeleteMcos.
                    IPSec = FrameMco("IPSec", mcoRes, McoType.Complex, CapabilityValueType.McoSet, "");
                    // The device lacks these IPsec items. Nothing is restructured, the container
                    // keeps an empty list, and DeleteMcos reports McoNotSupported.
                    if (mcoStatus == "NotFound")
                    {
                        DeleteMcos(mcoResponses, IPSec, mcoStatus);
                        return true;
                    }                    
                }
                else
                {
                    // Other operations reuse the IPSec entry already in the response. If none
                    // exists, the assignment after the loop throws and the method returns false.
                    IPSec = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPSec");
                }

                foreach (Mco mco in mcoResponses)
                {
                    if (mco != null)
                    {

                        if (mco.Name == "IPsecAddressTemplates")
                        {
                            // IpSecAddress looks up the same part by name again and returns it
                            // after restructuring. The name and ID items the next call reads are
                            // left in place.
                            Mco IpsecAddressList = IpSecAddress(operationType);
                            mcoRes.Add(IpsecAddressList);
                            GetDetailofAddressTemplate(mco, operationType);
                        }
                        else if (mco.Name == "IPsecServices")
                        {
                            // Service ranges are restructured the same way as address ranges;
                            // service template IDs come from the separate IPsecServiceTemplates
                            // part.
                            Mco IpsecServicesList = IPsecServicesStructure(operationType);
                            mcoRes.Add(IpsecServicesList);
                        }
                        else
                        {
                            // These two parts are added unchanged, but on Set their name and ID
                            // items are first recorded in the lookup maps.
                            if (mco.Name == "IPsecServiceTemplates")
                            {
                                GetDetailofServiceTemplate(mco, operationType);
                            }
                            else if (mco.Name == "IPsecTemplates")
                            {
                                GetDetailofIpsecTemplate(mco, operationType);
                            }
                            // State, rules and settings parts are added as they are; the Set rule
                            // rewrite below edits the rule items in place.
                            mcoRes.Add(mco);
                        }
                    }
                }
                // Runs after the loop because the three maps are only complete once every template
                // part has been read.
                if (operationType == RequestOperationType.Set)
                {
                    mcoRes.ForEach((Mco rulesMco) =>
                    {
                        if (rulesMco.Name.Equals("IPsecRules"))
                        {
                            (rulesMco.Value as Collection<List<Mco>>).ToList().ForEach(rulesSubMco =>
                            {
                                rulesSubMco.ForEach(item =>
                                {
                                    if (item.Name.Equals("AddressTemplateName"))
                                    {
                                        // Reverse lookup by ID: with addressTemplateDet
                                        // {"Office":"5"}, a rule value "5" becomes "Office". When
                                        // no entry has the ID, FirstOrDefault yields a default
                                        // pair and the value becomes null.
                                        item.Value = (addressTemplateDet.Where(x => x.Value == item.Value.ToString())).FirstOrDefault().Key;
                                    }
                                    else if (item.Name.Equals("ServiceTemplateName"))
                                    {
                                        item.Value = (serviceTemplateDet.Where(x => x.Value == item.Value.ToString())).FirstOrDefault().Key;
                                    }
                                    else if (item.Name.Equals("IPsecTemplates"))
                                    {
                                        item.Value = (ipsecTemplateDet.Where(x => x.Value == item.Value.ToString())).FirstOrDefault().Key;
                                    }
                                });
                            });
                        }
                    });
                }

                // For Set this assigns the list the container already holds. For other operations
                // it replaces the existing IPSec entry's value.
                IPSec.Value = mcoRes;
                // Runs on success for every operation type; only Set also records a result.
                DeleteMcos(mcoResponses, IPSec, mcoStatus);
            }
            catch(Exception e) 
            {
                // Failures inside this method are logged and reported to the caller as failed.
                Log.Debug("Error occured in response processor: exception " + e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads each template row's TemplateName and ID into ipsecTemplateDet. Rows with an empty
        /// name are skipped.
        /// </summary>
        private void GetDetailofIpsecTemplate (Mco item, RequestOperationType operationType)
        {
            string name = String.Empty;
            string id = String.Empty;
            // For other operations the map stays empty, which matches the rule rewrite running
            // only for Set.
            if (operationType == RequestOperationType.Set)
            {
                (item.Value as Collection<List<Mco>>).ToList().ForEach(subMco =>
                {
                    // name and id live outside the row lambda, so a row lacking one of these items
                    // keeps the value from the previous row.
                    subMco.ForEach(mco =>
                    {
                        if (mco.Name.Equals("TemplateName"))
                        {
                            name = mco.Value.ToString();
                        }
                        else if (mco.Name.Equals("ID"))
                        {
                            id = mco.Value.ToString();
                        }
                    });
                    // Only IPsec templates skip a name that is already present. The service and
                    // address maps use Add, which throws on a duplicate name. That throw is caught
                    // in ProcessIpSec, logged and reported as a failure.
                    if (!String.IsNullOrEmpty(name) && !(ipsecTemplateDet.Keys.Contains(name))){
                        ipsecTemplateDet.Add(name, id);
                    }
                    
                });
            }
        }
        /// <summary>
        /// Service template rows come as a Collection of Mco whose values are Collections of Mco,
        /// unlike the address and IPsec template parts, which are Collections of Lists.
        /// </summary>
        private void GetDetailofServiceTemplate(Mco value,RequestOperationType operationType)
        {
            string name = String.Empty;
            string id = String.Empty;
            if (operationType == RequestOperationType.Set)
            {
                (value.Value as Collection<Mco>).ToList().ForEach(mco =>
                {
                    (mco.Value as Collection<Mco>).ToList().ForEach(x =>
                    {
                        if (x.Name.Equals("ServiceTemplateName"))
                        {
                            name = x.Value.ToString();
                        }
                        else if (x.Name.Equals("ID"))
                        {
                            id = x.Value.ToString();
                        }
                    });
                    // Each row adds its ServiceTemplateName with its ID, so a rule's service ID
                    // can later be mapped back to this name.
                    serviceTemplateDet.Add(name, id);
                });
            }
        }

        /// <summary>
        /// Records AddressTemplateName to ID for each address template row. It is called after
        /// IpSecAddress has already restructured the same rows.
        /// </summary>
        private void GetDetailofAddressTemplate(Mco value,RequestOperationType operationType)
        {
            string name = String.Empty;
            string id = String.Empty;
            if (operationType == RequestOperationType.Set)
            {
                (value.Value as Collection<List<Mco>>).ToList().ForEach(subMco =>
                {
                    subMco.ForEach(mco =>
                    {
                        if (mco.Name.Equals("AddressTemplateName"))
                        {
                            name = mco.Value.ToString();
                        }
                        else if (mco.Name.Equals("ID"))
                        {
                            id = mco.Value.ToString();
                        }
                    });

                    addressTemplateDet.Add(name, id);

                });
            }
        }

        /// <summary>
        /// Takes the part objects out of the response so that they appear only inside the IPSec
        /// value, then on Set records the IPSec result.
        /// </summary>
        private void DeleteMcos(List<Mco> mco, Mco IPSec, string mcoStatus)
        {
            foreach (Mco mcos in mco)
            {
                // Parts that were not found are passed here as null as well.
                mcoResponse.RemoveMcoResponse(mcos);
            }
            // Other operations leave the result of the existing IPSec entry untouched.
            if (operationType == RequestOperationType.Set)
            {
                Mco DeleteIPSecRules = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "DeleteIPSecRules");
                Mco DeleteIPSecAddressTemplates = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "DeleteIPSecAddressTemplates");
                Mco DeleteIPSecTemplates = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "DeleteIPSecTemplates");
                Mco DeleteIPSecServices = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "DeleteIPSecServices");
                Mco DeleteIPSecServicesTemplates = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "DeleteIPSecServicesTemplates");
                Mco UpdateIPsec = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "UpdateIPsecRules");
                // Found before any IPSec is added here, so on Set this is an IPSec entry that was
                // already in the response, not the framed one.
                Mco removeIPSec = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "IPSec");

                // These delete and update entries are removed so they are not reported on their
                // own; any failure they carried is lost unless it is found first.
                mcoResponse.RemoveMcoResponse(DeleteIPSecRules);
                mcoResponse.RemoveMcoResponse(DeleteIPSecAddressTemplates);
                mcoResponse.RemoveMcoResponse(DeleteIPSecTemplates);
                mcoResponse.RemoveMcoResponse(DeleteIPSecServices);
                mcoResponse.RemoveMcoResponse(DeleteIPSecServicesTemplates);
                mcoResponse.RemoveMcoResponse(UpdateIPsec);

                // Searched after the removals above, so only results still in the response count;
                // the first failed one is used.
                McoResponseResult IpSecResponse = mcoResponse.McoResponses.Values.FirstOrDefault(x => x.ResultCode == McoResultCode.Failed);
                // A failure is copied only when the state value was empty. For example, status ""
                // with one failed entry gives Failed with that entry's reason.
                if (IpSecResponse != null && (mcoStatus).Equals(""))
                {
                    mcoResponse.AddMcoResponse(IPSec, new McoResponseResult() { ResultCode = IpSecResponse.ResultCode, ResultReason = IpSecResponse.ResultReason });
                }
                else if ((mcoStatus).Equals("NotFound"))
                {
                    // The earlier IPSec entry is removed before the new one is added with
                    // McoNotSupported.
                    mcoResponse.RemoveMcoResponse(removeIPSec);
                    // The device itself is still reported as supported, with an unknown-firmware
                    // reason, while only IPSec is marked not supported.
                    mcoResponse.DeviceResultCode = DeviceResultCode.DeviceSupported;
                    mcoResponse.DeviceResultReason = DeviceResultReason.UnknownDeviceFw;
                    mcoResponse.AddMcoResponse(IPSec, new McoResponseResult() { ResultCode = McoResultCode.McoNotSupported, ResultReason = McoResultReason.None });
                }
                else
                {
                    // Reached for any other status, such as a non-empty state value other than
                    // "NotFound", whether or not a failed entry exists.
                    mcoResponse.AddMcoResponse(IPSec, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
                }
            }
        }

        /// <summary>
        /// Builds a read-write object with path as its relative identifier, an empty relative
        /// category and an MC version starting at "4.0". All objects created in this processor
        /// share this metadata.
        /// </summary>
        static Mco FrameMco(string mcoName, Object value, McoType type, CapabilityValueType mcoType, string path)
        {
            Mco mco = new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new Metadata()
                {
                    Identifier = new Identifier()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = path
                    },
                    Category = new Category()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = ""
                    },
                    MCVersion = new MCVersion()
                    {
                        Start = "4.0"
                    },
                    Capability = new Capability()
                    {
                        Access = CapabilityAccess.ReadWrite,
                        ValueType = mcoType,
                    },
                })
            };
            return mco;
        }

        /// <summary>
        /// Rewrites the LocalAddressRange and RemoteAddressRange items of every address template
        /// row from XML text into nested objects. On Set it then drops the Helper items.
        /// </summary>
        public Mco IpSecAddress(RequestOperationType operationType)
        {
            Mco IPsecAddressTemplates = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals("IPsecAddressTemplates"));
            // Each row is a list of items; the range items in it hold XML text until converted.
            Collection<List<Mco>> rules = IPsecAddressTemplates.Value as Collection<List<Mco>>;
            string value = String.Empty;
            if (rules != null)
            {
                rules.ToList().ForEach(mco =>
                {
                    mco.ForEach(x =>
                    {
                        if (operationType == RequestOperationType.Set)
                        {
                            // In Set replies the range XML arrives in the Helper items. The Helper
                            // item is converted first and its value is then copied into the plain
                            // item.
                            if (x.Name.Equals("LocalAddressRangeHelper") || x.Name.Equals("RemoteAddressRangeHelper"))
                            {
                                // Strips the suffix, so "RemoteAddressRangeHelper" becomes
                                // "RemoteAddressRange", which names the RangeType path
                                // "ipsec:RemoteAddressRange".
                                mcoDefinitionName = x.Name.ToString().Replace("Helper", "");
                                nodeForEndAddr = "dd:IPAddressEnd";
                                value = FormingAddressRangeValues(x, mcoDefinitionName);

                                // Walks the row in item order, storing helper values in fields and
                                // writing them into plain items. A plain item gets its own row's
                                // converted value only if its helper comes earlier. The pass
                                // reruns for each helper, so after both helpers are handled both
                                // plain items are updated.
                                mco.ForEach(delegate (Mco mcoItems)
                                {
                                    if (mcoItems.Name.Equals("LocalAddressRangeHelper"))
                                    {
                                        localaddressrangeValue = mcoItems.Value;
                                    }
                                    else if (mcoItems.Name.Equals("RemoteAddressRangeHelper"))
                                    {
                                        remoteaddressrangeValue = mcoItems.Value;
                                    }
                                    else if (mcoItems.Name.Equals("LocalAddressRange"))
                                    {
                                        mcoItems.Value = localaddressrangeValue;
                                    }
                                    else if (mcoItems.Name.Equals("RemoteAddressRange"))
                                    {
                                        mcoItems.Value = remoteaddressrangeValue;
                                    }
                                });
                            }
                        }
                        else
                        {

                            // Other operations carry the XML in the plain items themselves, with
                            // unprefixed tags, and convert them in place.
                            if (x.Name.Equals("LocalAddressRange") || x.Name.Equals("RemoteAddressRange"))
                            {
                                string mcoDefName = x.Name.ToString();
                                nodeForEndAddr = "IPAddressEnd";
                                value = FormingAddressRangeValues(x, mcoDefName);
                            }
                        }
                    });
                });
            }

            // Removes the Helper items so each row keeps only the plain range items. Remove is
            // given null when a row has no helper and then changes nothing.
            rules.ToList().ForEach(mco =>
            {
                mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals("LocalAddressRangeHelper")));
                mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals("RemoteAddressRangeHelper")));
            });
            return IPsecAddressTemplates;
        }

        /// <summary>
        /// Parses x's XML and replaces x.Value with a RangeType object plus either a single
        /// IPAddress or a Start/End range. It reads nodeForEndAddr, which the caller sets.
        /// </summary>
        private string FormingAddressRangeValues(Mco x, string mcoDefinitionName)
        {
            // x.Value must be XML text whose root carries a RangeType attribute. Otherwise an
            // exception reaches ProcessIpSec's catch.
            string value = x.Value.ToString();
            XmlDocument doc = EapXDocument.CreateXmlDocument(value);
            XmlElement root = doc?.DocumentElement;
            Collection<Mco> mcoAddressRange = new Collection<Mco>();
            string rangeTypeValue = root.Attributes["RangeType"].Value;
            Mco rangetype = FrameMco("RangeType", rangeTypeValue, McoType.Simple, CapabilityValueType.Enumeration, "ipsec:" + mcoDefinitionName);
            string ipAddressStart = string.Empty;
            string ipAddressEnd = string.Empty;
            string ipAddress = string.Empty;
            string ipAddressSubnetMask = string.Empty;
            XmlNodeList xmlNode;
            // The start is the element just before the end element. For example, IPAddressStart
            // followed by IPAddressEnd gives both texts; if several end elements exist, the last
            // one wins.
            foreach (XmlNode ip in (doc != null) ? doc.GetElementsByTagName(nodeForEndAddr) : null)
            {
                ipAddressStart = ip.PreviousSibling.InnerXml;
                ipAddressEnd = ip.InnerXml;
            }

            // GetElementsByTagName matches the full qualified name, so "dd:IPAddress" does not
            // pick up "dd:IPAddressStart" or "dd:IPAddressEnd".
            xmlNode = doc != null ? doc.GetElementsByTagName(nodeForEndAddr.StartsWith("dd:") ? "dd:IPAddress" : "IPAddress") : null;
            // If a single IPAddress (dd:IPAddress in the Set reply) is present, the value becomes
            // the pair IPAddress and RangeType. Otherwise it becomes RangeType plus a nested
            // IPAddressRange set.
            if (xmlNode.Count != 0)
            {
                foreach (var add in xmlNode)
                {
                    ipAddress = ((XmlNode)add).InnerXml;
                }
                // When several address elements exist, the text of the last one is used.
                Mco IPAddress = FrameMco("IPAddress", ipAddress, McoType.Simple, CapabilityValueType.String, "dd:IPAddress");

                mcoAddressRange.Add(IPAddress);
                mcoAddressRange.Add(rangetype);
                x.Value = mcoAddressRange;
            }
            else
            {
                //added to set the value type MCOSET for LocalAddressRange and RemoteAddressRange(Complex value Types)
                x.Type = McoType.Complex;
                // Marks x as a set so its new nested value matches its declared value type.
                x.Metadata.Capabilities["ValueType"] = McoCommonLib.MCObjectModel.ValueType.McoSet;

                // The range container gets its start and end objects through its Value after
                // framing, because it is framed with an empty value.
                Mco IPAddressRange = FrameMco("IPAddressRange", "", McoType.Complex, CapabilityValueType.McoSet, "dd:IPAddressRange");
                Mco IpAddressStart = FrameMco("IpAddressStart", ipAddressStart, McoType.Simple, CapabilityValueType.String, "dd:IPAddressStart");
                Mco IpAddressEnd = FrameMco("IpAddressEnd", ipAddressEnd, McoType.Simple, CapabilityValueType.String, "dd:IPAddressEnd");
                List<Mco> IpAddressRange = new List<Mco>();
                IpAddressRange.Add(IpAddressStart);
                IpAddressRange.Add(IpAddressEnd);
                IPAddressRange.Value = IpAddressRange;

                mcoAddressRange.Add(rangetype);
                mcoAddressRange.Add(IPAddressRange);
                x.Value = mcoAddressRange;
            }

            // Returns the XML text read before x.Value was replaced; callers store it in a local
            // that nothing else reads.
            return value;
        }

        /// <summary>
        /// Rewrites the ServiceSendPortRange and ServiceRecvPortRange items of every service row
        /// from XML into nested objects, using the same helper and copy scheme as the address rows.
        /// </summary>
        public Mco IPsecServicesStructure(RequestOperationType operationType)
        {
            Mco IPsecServices = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals("IPsecServices"));
            Collection<List<Mco>> rules = IPsecServices.Value as Collection<List<Mco>>;
            string value = "";
            if (rules != null)
            {
                rules.ToList().ForEach(mco =>
                {
                    mco.ForEach(x =>
                    {
                        if (operationType == RequestOperationType.Set)
                        {
                            // Set replies hold the port XML in Helper items, which are converted
                            // and then copied to the plain items. The copy depends on each helper
                            // coming before its plain item in the row.
                            if (x.Name.Equals("ServiceSendPortRangeHelper") || x.Name.Equals("ServiceRecvPortRangeHelper"))
                            {
                                string mcoDefinitionName = x.Name.ToString().Replace("Helper", "");
                                nodeForPortEnd = "dd:PortEnd";
                                value = FormingServiceRangeValues(x, mcoDefinitionName);

                                // Reruns for each helper, so after both helpers are converted both
                                // plain items hold converted values.
                                mco.ForEach(delegate (Mco mcoItems)
                                {
                                    if (mcoItems.Name.Equals("ServiceSendPortRangeHelper"))
                                    {
                                        serviceSendPortRangeValue = mcoItems.Value;
                                    }
                                    else if (mcoItems.Name.Equals("ServiceRecvPortRangeHelper"))
                                    {
                                        serviceRecvPortRangeValue = mcoItems.Value;
                                    }
                                    else if (mcoItems.Name.Equals("ServiceSendPortRange"))
                                    {
                                        mcoItems.Value = serviceSendPortRangeValue;
                                    }
                                    else if (mcoItems.Name.Equals("ServiceRecvPortRange"))
                                    {
                                        mcoItems.Value = serviceRecvPortRangeValue;
                                    }
                                });
                            }
                        }
                        else
                        {
                            // Other operations convert the plain items directly and search for the
                            // unprefixed "PortEnd" tag.
                            if (x.Name.Equals("ServiceSendPortRange") || x.Name.Equals("ServiceRecvPortRange"))
                            {
                                string mcoDefinitionName = x.Name.ToString();
                                nodeForPortEnd = "PortEnd";
                                value = FormingServiceRangeValues(x, mcoDefinitionName);
                            }
                        }
                    });
                });
            }

            (IPsecServices.Value as Collection<List<Mco>>).ToList().ForEach(mco =>
            {
                // Drops the Helper items; Remove is given null when a row has none and then
                // changes nothing.
                mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals("ServiceSendPortRangeHelper")));
                mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals("ServiceRecvPortRangeHelper")));
            });
            return IPsecServices;
        }

        /// <summary>
        /// Converts port XML into RangeType, Port and a PortRange holding PortStart and PortEnd.
        /// Unlike addresses, all three objects are always built.
        /// </summary>
        private string FormingServiceRangeValues(Mco x, string mcoDefinitionName)
        {
            string value = x.Value.ToString();
            XmlDocument doc = EapXDocument.CreateXmlDocument(value);
            XmlElement root = doc?.DocumentElement;
            string rangeTypeValue = root.Attributes["RangeType"].Value;
            string port_NumberStart = string.Empty;
            string port_NumberEnd = string.Empty;
            string port_Number = string.Empty;
            XmlNodeList xmlNode;
            // The start comes from the element just before the end element. For example, PortStart
            // 1000 then PortEnd 2000 gives "1000" and "2000"; the last end element wins.
            foreach (XmlNode ip in (doc != null) ? doc.GetElementsByTagName(nodeForPortEnd) : null)
            {
                port_NumberStart = ip.PreviousSibling.InnerXml;
                port_NumberEnd = ip.InnerXml;
            }
            // The exact tag match means "Port" never matches "PortStart" or "PortEnd"; the prefix
            // follows nodeForPortEnd.
            xmlNode = doc != null ? doc.GetElementsByTagName(nodeForPortEnd.StartsWith("dd:") ? "dd:Port" : "Port") : null;
            // Missing elements leave empty strings. For a single port 443 there is no PortEnd, so
            // Port is "443" and PortStart and PortEnd are "".
            if (xmlNode.Count != 0)
            {
                foreach (var add in xmlNode)
                {
                    port_Number = ((XmlNode)add).InnerXml;
                }
            }
            //added to set the value type MCOSET for ServiceSendPortRange and ServiceRecvPortRange(Complex value Types)
            x.Type = McoType.Complex;
            x.Metadata.Capabilities["ValueType"] = McoCommonLib.MCObjectModel.ValueType.McoSet;

            // The port objects are typed Integer but carry the text read from the XML, possibly
            // empty.
            Mco rangetype = FrameMco("RangeType", rangeTypeValue, McoType.Simple, CapabilityValueType.Enumeration, "ipsec:" + mcoDefinitionName);
            Mco port = FrameMco("Port", port_Number, McoType.Simple, CapabilityValueType.Integer, "ipsec:" + mcoDefinitionName);
            Mco PortRange = FrameMco("PortRange", "", McoType.Complex, CapabilityValueType.McoSet, "dd:PortRange");
            Mco PortStart = FrameMco("PortStart", port_NumberStart, McoType.Simple, CapabilityValueType.Integer, "dd:PortStart");
            Mco PortEnd = FrameMco("PortEnd", port_NumberEnd, McoType.Simple, CapabilityValueType.Integer, "dd:PortEnd");
            List<Mco> ServicesRange = new List<Mco>();
            ServicesRange.Add(PortStart);
            ServicesRange.Add(PortEnd);
            PortRange.Value = ServicesRange;
            Collection<Mco> mcoAddressRange = new Collection<Mco>();

            mcoAddressRange.Add(rangetype);
            mcoAddressRange.Add(port);
            mcoAddressRange.Add(PortRange);
            // The order is RangeType, Port, PortRange; x becomes a set of these three.
            x.Value = mcoAddressRange;

            // Returns the XML text read before x.Value was replaced.
            return value;
        }
    
    }

}
