/*
 * Rewrites an IPSec device response so the client gets one of three things: failure results, a
 * single IpSecConfig simple Mco holding JSON, or a nested IPSec complex Mco tree. Process first
 * checks the IPSec and IpSecConfig results for processor failures. It then takes the IpsecDetails
 * Mco, whose value is device XML, parses it into the static document and stores the policy
 * sections as node lists in instance fields. Two parallel builder families read those fields: the
 * Frame…Mco methods build child Mcos through FrameMco, and the Frame…Json methods fill objects
 * that Newtonsoft.Json serializes.
 */
using MelteRo;
using static MelteRo.Steps.IPSecConfig;
using EapNetworkLib;
using EapXmlRepository;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using MCVersion = McoCommonLib.MCVersion;
using Mco = McoCommonLib.MCObjectModel.Mco;


namespace McoTranslation.CustomProcessors.IpsecFeatureJedi
{
    /// <summary>
    /// This class is used to process the MCHost Response and build the final response
    /// for MCuic client based on the operationType and the input xml file for the
    /// corresponding device supported models
    /// </summary>
    class IpsecResponseProcessorForJedi : McoResponseProcessor
    {
        /// <summary>
        /// Shared by every instance and by the static helpers. Process replaces it with the parsed
        /// device XML on each call, before any node is selected, so every XPath query in a call
        /// runs against the document parsed in that call.
        /// </summary>
        private static XmlDocument xmldoc = new XmlDocument();
        /// <summary>
        /// Namespace manager used by every XPath query in this class, including those in the static
        /// helpers. It is created once from the initial document's name table, and Process adds the
        /// xdm, dd and ipsec prefixes before the first query. A query that uses a prefix the
        /// manager does not define raises an XPathException, so the helpers may only run after
        /// Process has added the prefixes.
        /// </summary>
        private static XmlNamespaceManager ns = new XmlNamespaceManager(xmldoc.NameTable);
        /// <summary>
        /// PolicyRule nodes selected in Process. FrameIPsecRulesMco and FrameIPsecRulesJson iterate
        /// this list, so it must be loaded before either of them runs.
        /// </summary>
        private XmlNodeList ipSecRulesValue;
        /// <summary>
        /// Component nodes matched in Process. This list only drives the loop that fills the other
        /// section fields; no builder reads it.
        /// </summary>
        private XmlNodeList ipSecInfo;
        /// <summary>
        /// AddressTemplate nodes read by FrameAddressTemplateMco and FrameAddressTemplateJson, in
        /// document order.
        /// </summary>
        private XmlNodeList addressTemplatesValue;
        /// <summary>
        /// ServiceTemplate nodes read by FrameServiceTemplateMco and FrameServiceTemplateJson.
        /// </summary>
        private XmlNodeList serviceTemplatesValue;
        /// <summary>
        /// Service nodes read by FrameIPsecServicesMco and FrameIPsecServicesJson; each node
        /// becomes one entry.
        /// </summary>
        private XmlNodeList servicesValue;
        /// <summary>
        /// Inner XML of the PolicyStatus element. It becomes IPsecState both in the complex Mco and
        /// in the JSON output, passed on without any mapping.
        /// </summary>
        private string ipsecStateVal;
        /// <summary>
        /// IPsecTemplate nodes. Each one is passed to the ProtocolInfo and IKE config helpers,
        /// which read the template's own descendants.
        /// </summary>
        private XmlNodeList ipsecTemplatesValues;
        /// <summary>
        /// AdvancedPolicyOptions nodes. Both the advanced-settings builders and the
        /// specific-settings builders walk this list, so the retry values and the failsafe values
        /// come from the same nodes.
        /// </summary>
        private XmlNodeList ipSecAdvancedSettingsValue;
        /// <summary>
        /// Name of the Mco whose value carries the device XML. Every rewrite in Process removes
        /// that entry and adds its replacement.
        /// </summary>
        private string ipsecDetialMcoName = "IpsecDetails";

        /// <summary>
        /// This constructor is used to create object of IpsecResponseProcessorForJedi class
        /// </summary>
        /// <param name="mcoResponse">mcoResponse</param>
        /// <param name="operationType">operationType</param>
        public IpsecResponseProcessorForJedi(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {

        }

        /// <summary>
        /// This funtion process the MCHost Response and build the final response for MCUic client
        /// based on the operationType
        /// </summary>
        /// <param name="mcoName">mcoName</param>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            EapLog.MelteRoraryLog.Debug("Started request in IpsecResponseProcessorForJedi");
            IReadOnlyDictionary<Mco, McoResponseResult> list = this.mcoResponse.McoResponses;
            // FirstOrDefault over the dictionary yields a default pair when no key is named IPSec,
            // so mcoResult is null instead of throwing when that Mco was not part of the request.
            // The same holds for the IpSecConfig lookup below.
            McoResponseResult mcoResult = this.mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals("IPSec")).Value;
            McoResponseResult IPSecConfigResponse = this.mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals("IpSecConfig")).Value;
            /* if IPSec simple Mco failed */
            if (mcoResult != null && mcoResult.ResultReason.Equals(McoResultReason.ItemRequestProcessorFailed))
            {
                //Physical Device doesn't Support the request
                mcoResult.ResultCode = McoResultCode.Failed;
                // A processor failure on the IPSec Mco is reported as Failed with reason Unknown,
                // and Process stops without touching IpsecDetails. This check comes first, so when
                // both IPSec and IpSecConfig failed, only the IPSec result is rewritten.
                mcoResult.ResultReason = McoResultReason.Unknown;
                return true;
            }
            /* if IpSecConfig simple MCO failed */
            else if (IPSecConfigResponse != null && IPSecConfigResponse.ResultReason.Equals(McoResultReason.ItemRequestProcessorFailed))
            {
                //Physical Device doesn't Support the request
                var keyValuePair = this.mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name.Equals("IpSecConfig")).ParametersDictionary;
                // The IpSecConfig key exists here because its result was found above. If the Mco
                // carries parameters, the result changes only when one of them is keyed
                // JsonException; otherwise it keeps its ItemRequestProcessorFailed reason. With no
                // parameters at all, the result becomes Failed with reason Unknown.
                if (keyValuePair.Count > 0)
                {
                    keyValuePair.ToList().ForEach(param =>
                    {
                        // A JsonException parameter marks the client's input as invalid. The
                        // parameter's value text is sent back under FailureDetails, replacing any
                        // earlier result details.
                        if (param.Key.Equals("JsonException"))
                        {
                            IPSecConfigResponse.ResultCode = McoResultCode.Failed;
                            IPSecConfigResponse.ResultReason = McoResultReason.InvalidInput;
                            IPSecConfigResponse.ResultDetails = new NameValueCollection
                        {
                            {"FailureDetails", param.Value.ToString() }
                        };
                        }
                    });
                }
                else
                {
                    IPSecConfigResponse.ResultCode = McoResultCode.Failed;
                    IPSecConfigResponse.ResultReason = McoResultReason.Unknown;
                }
                // Returning here leaves the IpsecDetails entry in the response as it was; no XML
                // is parsed.
                return true;
            }
            /*Start framing MCuic output for IPSecComplexMCO*/
            Mco trapXmlMco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(x => x.Name.Equals(ipsecDetialMcoName));
            // Both lookups use the same name. trapXmlMco is the key that carries the XML and the
            // parameters, and mcoResultIpsec is its result, which is reused as the result of
            // whichever Mco replaces it.
            McoResponseResult mcoResultIpsec = this.mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals(ipsecDetialMcoName)).Value;
            if (trapXmlMco != null)
            {
                var keyValuePair = trapXmlMco.ParametersDictionary;
                // Only the first parameter's key is tested, so an IPSecConfigurationValue
                // parameter that is not enumerated first does not select the simple-Mco form. A
                // match means the request was for IpSecConfig and not for the IPSec complex Mco.
                if (keyValuePair.Count > 0 && keyValuePair.First().Key.Equals("IPSecConfigurationValue"))
                {
                    // A Set never needs the device XML, because the simple Mco echoes the client's
                    // input. A Get whose IpsecDetails result is not Success also returns here,
                    // before any parsing.
                    if (operationType.Equals(RequestOperationType.Set) || (operationType.Equals(RequestOperationType.Get) && mcoResultIpsec.ResultCode != McoResultCode.Success))
                    {
                        Mco ipsecConfigSimpleMco =
                                    FrameMco("IpSecConfig", null, McoType.Simple,
                                    CapabilityValueType.String, "");
                        // For Set, the value is the first parameter's value. For a failed Get it
                        // stays null, because FrameMco was given null when the Mco was created.
                        ipsecConfigSimpleMco.Value = operationType.Equals(RequestOperationType.Set) ? keyValuePair.First().Value : ipsecConfigSimpleMco.Value;
                        // Removing before adding replaces the IpsecDetails entry with IpSecConfig
                        // while keeping the same result object, so its code, reason and details
                        // reach the client unchanged.
                        this.mcoResponse.RemoveMcoResponse(trapXmlMco);
                        this.mcoResponse.AddMcoResponse(ipsecConfigSimpleMco, mcoResultIpsec);
                        EapLog.MelteRoraryLog.Debug("Completed request in IpsecResponseProcessorForJedi for Simple Mco IpSecConfig, OperationType-Set");
                        return true;
                    }
                }
                // A null value means no device XML arrived. Nothing is then rewritten, and
                // IpsecDetails stays in the response with its own result.
                if (trapXmlMco.Value != null)
                {
                    // Created before parsing but filled only on the complex path. The simple-Mco
                    // path returns without using it.
                    Mco ipsecComplexMco =
                    FrameMco("IPSec", "", McoType.Complex,
                                 CapabilityValueType.McoSet, "");

                    // Parsing replaces the shared static document; every query below and in the
                    // builders runs against this one.
                    xmldoc = EapXDocument.CreateXmlDocument(trapXmlMco.Value.ToString());

                    // The prefixes are added to the shared manager on every call. The static
                    // helpers ReturnValueForNode and the framing methods depend on them being
                    // defined.
                    ns.AddNamespace("xdm", "http://www.hp.com/schemas/imaging/con/xdm/1.1/");
                    ns.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    ns.AddNamespace("ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");


                    // Get responses are matched under the Device element, and Set responses under
                    // any Information element. Both look for the component whose id is jd2000. For
                    // any other operation type, ipSecInfo is not assigned here and keeps its
                    // earlier value.
                    if (this.operationType.Equals(RequestOperationType.Get))
                    {
                        ipSecInfo = xmldoc?.SelectNodes("//xdm:Device/xdm:Information/xdm:Component[@id='jd2000']", ns);
                    }
                    if (this.operationType.Equals(RequestOperationType.Set))
                    {
                        ipSecInfo = xmldoc?.SelectNodes("//xdm:Information/xdm:Component[@id='jd2000']", ns);
                    }
                    foreach (XmlNode node in ipSecInfo)
                    {
                        // Each path here starts with //, which searches from the document root and
                        // not from node, so every pass selects the same sections from the whole
                        // document. The fields hold those results after the loop. When no
                        // component matched, the loop does not run and the fields keep their
                        // earlier values. A PolicyStatus element must exist, since InnerXml is
                        // read without a null check.
                        ipsecStateVal = node.SelectSingleNode("//ipsec:AccessControlPolicy/dd:PolicyStatus", ns).InnerXml;
                        ipSecAdvancedSettingsValue = node.SelectNodes("//ipsec:AccessControlPolicy/ipsec:AdvancedPolicyOptions", ns);
                        ipSecRulesValue = node.SelectNodes("//ipsec:AccessControlPolicy/ipsec:PolicyRules/ipsec:PolicyRule", ns);
                        addressTemplatesValue = node.SelectNodes("//ipsec:AccessControlPolicy/ipsec:AddressTemplates/ipsec:AddressTemplate", ns);
                        serviceTemplatesValue = node.SelectNodes("//ipsec:AccessControlPolicy/ipsec:ServiceTemplates/ipsec:ServiceTemplate", ns);
                        servicesValue = node.SelectNodes("//ipsec:AccessControlPolicy/ipsec:Services/ipsec:Service", ns);
                        ipsecTemplatesValues = node.SelectNodes("//ipsec:AccessControlPolicy/ipsec:IPsecTemplates/ipsec:IPsecTemplate", ns);
                    }
                    // This repeats the earlier check. After the earlier returns, a Set request
                    // reaching this point cannot match, and a Get that matches means the
                    // IpsecDetails result was Success. When the check fails, control falls through
                    // to the complex-Mco path.
                    if (keyValuePair.Count > 0 && keyValuePair.First().Key.Equals("IPSecConfigurationValue"))
                    {
                        if (operationType.Equals(RequestOperationType.Get))
                        {
                            // Its value starts as an empty string. That is what the client
                            // receives if building or serializing the JSON throws, because the
                            // catches below do not change the value.
                            Mco ipsecConfigSimpleMco =
                                FrameMco("IpSecConfig", "", McoType.Simple,
                                CapabilityValueType.String, "");
                            try
                            {
                                if (mcoResultIpsec.ResultCode != McoResultCode.Success)
                                {
                                    ipsecConfigSimpleMco.Value = null;
                                }
                                else
                                {
                                    // Each Frame…Json method reads the node-list fields loaded by
                                    // the loop above. A section that comes back null, such as
                                    // advanced settings when no AdvancedPolicyOptions node exists,
                                    // is written as JSON null under the serializer's default
                                    // settings.
                                    string simpleMcoValue = JsonConvert.SerializeObject(new IPSec
                                    {
                                        IPsecState = ipsecStateVal,
                                        IPsecAdvancedSettings = this.FrameIPsecAdvancedSettingsJson(),
                                        IPsecSpecificSettings = this.FrameIPsecSpecificSettingsJson(),
                                        IPsecAddressTemplates = this.FrameAddressTemplateJson(),
                                        IPsecServices = this.FrameIPsecServicesJson(),
                                        IPsecServiceTemplates = this.FrameServiceTemplateJson(),
                                        IPsecTemplates = this.FrameIpsecTemplatesJson(),
                                        IPsecRules = this.FrameIPsecRulesJson()
                                    });
                                    // The whole policy travels as one JSON string in a
                                    // String-typed simple Mco, not as a Mco tree.
                                    ipsecConfigSimpleMco.Value = simpleMcoValue;
                                }

                            }
                            catch (JsonSerializationException ex)
                            {
                                // A serializer failure is reported as a device error along with
                                // the exception message. The replacement entry is still added
                                // below, with its empty-string value.
                                mcoResultIpsec.ResultCode = McoResultCode.Failed;
                                mcoResultIpsec.ResultReason = McoResultReason.DeviceError;
                                mcoResultIpsec.ResultDetails = new NameValueCollection
                                {
                                    { "FailureDetails", ex.Message.ToString() }
                                };
                            }
                            catch (Exception ex)
                            {
                                // Any other exception raised while building or serializing ends
                                // here, with reason Unknown and the exception message as
                                // FailureDetails.
                                mcoResultIpsec.ResultCode = McoResultCode.Failed;
                                mcoResultIpsec.ResultReason = McoResultReason.Unknown;
                                mcoResultIpsec.ResultDetails = new NameValueCollection
                                {
                                    { "FailureDetails", ex.Message.ToString() }
                                };
                            }
                            // The entry is swapped even after a caught exception. A Get with this
                            // parameter therefore always returns IpSecConfig, carrying either the
                            // JSON or the failure result.
                            this.mcoResponse.RemoveMcoResponse(trapXmlMco);
                            this.mcoResponse.AddMcoResponse(ipsecConfigSimpleMco, mcoResultIpsec);
                            EapLog.MelteRoraryLog.Debug("Completed request in IpsecResponseProcessorForJedi for Simple Mco IpSecConfig, OperationType-Get");
                            return true;
                        }
                    }

                    // Reached only when IpsecDetails has no parameters or its first parameter is
                    // not IPSecConfigurationValue. Children are added in a fixed order: state,
                    // advanced settings, specific settings, services, service templates, address
                    // templates, rules, then IPsec templates. Changing this order changes the
                    // order the client sees.
                    List<Mco> frameSysSettingsMcoForComplexIpsecMco = new List<Mco>();
                    // The raw PolicyStatus text becomes an Enumeration-typed simple Mco without
                    // validation.
                    Mco ipsecStateMco = FrameMco("IPsecState", ipsecStateVal, McoType.Simple, McoCommonLib.CapabilityValueType.Enumeration, "");
                    frameSysSettingsMcoForComplexIpsecMco.Add(ipsecStateMco);
                    Mco ipsecAdvancedSettingsMco = this.FrameIPsecAdvancedSettingsMco();
                    frameSysSettingsMcoForComplexIpsecMco.Add(ipsecAdvancedSettingsMco);
                    Mco ipSecSpecificSettingsMco = this.FrameIPsecSpecificSettingsMco();
                    frameSysSettingsMcoForComplexIpsecMco.Add(ipSecSpecificSettingsMco);
                    Mco ipSecServicesMco = this.FrameIPsecServicesMco();
                    frameSysSettingsMcoForComplexIpsecMco.Add(ipSecServicesMco);
                    Mco serviceTemplateMco = this.FrameServiceTemplateMco();
                    frameSysSettingsMcoForComplexIpsecMco.Add(serviceTemplateMco);
                    Mco addressTemplateMco = this.FrameAddressTemplateMco();
                    frameSysSettingsMcoForComplexIpsecMco.Add(addressTemplateMco);
                    Mco ipSecRulesMco = this.FrameIPsecRulesMco();
                    frameSysSettingsMcoForComplexIpsecMco.Add(ipSecRulesMco);
                    Mco ipsecTemplatesMco = this.FrameIpsecTemplatesMco();
                    frameSysSettingsMcoForComplexIpsecMco.Add(ipsecTemplatesMco);

                    // The list becomes the IPSec Mco's value, matching the McoSet value type given
                    // at creation.
                    ipsecComplexMco.Value = frameSysSettingsMcoForComplexIpsecMco;
                    // As on the simple path, the same result object is kept under the new key, so
                    // the client sees IpsecDetails' result against IPSec.
                    this.mcoResponse.RemoveMcoResponse(trapXmlMco);
                    this.mcoResponse.AddMcoResponse(ipsecComplexMco, mcoResultIpsec);
                    EapLog.MelteRoraryLog.Debug("Completed request in IpsecResponseProcessorForJedi for Complex Mco IPSec");
                }
            }
            // Every path through Process returns true, including the failure rewrites; the outcome
            // travels in the result objects.
            return true;
        }

        #region frame Complex mco For IPSEC simple and Complex mco's
        /// <summary>
        /// Method to frame IPSecSpecificSettings Complex mco
        /// </summary>
        /// <returns></returns>
        private Mco FrameIPsecSpecificSettingsMco()
        {
            EapLog.MelteRoraryLog.Debug("Started request in ipSecSpecificSettings");
            // Retries and RetransmitInterval are read from the AdvancedPolicyOptions nodes, the
            // same list the advanced-settings builder walks. Each node adds one pair: a single
            // node gives Retries then RetransmitInterval, and no node gives an empty list.
            List<Mco> templateList = new List<Mco>();
            foreach (XmlNode node in ipSecAdvancedSettingsValue)
            {
                /*For Retries*/
                EapLog.MelteRoraryLog.Debug("Started request inside ipSecSpecificSettings");
                // A missing IKEv1Retries element gives an empty string through ReturnValueForNode,
                // so the Integer-typed Mco can hold an empty value.
                string retriesValue = ReturnValueForNode(node, ".//dd:IKEv1Retries");
                var retriesMco = FrameMco("Retries", retriesValue, McoType.Simple,
                    CapabilityValueType.Integer, "");
                templateList.Add(retriesMco);
                /*For RetransmitInterval*/
                string retransmitIntervalVal = ReturnValueForNode(node, ".//dd:IKEv1RetransmitInterval");
                var retransmitIntervalMco = FrameMco("RetransmitInterval", retransmitIntervalVal, McoType.Simple,
                    CapabilityValueType.Integer, "");
                templateList.Add(retransmitIntervalMco);
            }
            // The list is wrapped as a McoSet complex Mco, whereas the advanced settings use a
            // Collection typed McoCollection.
            var special_AccountMco = FrameMco("IPsecSpecificSettings", templateList, McoType.Complex,
                CapabilityValueType.McoSet, "");
            EapLog.MelteRoraryLog.Debug("Completed request in ipSecSpecificSettings");
            return special_AccountMco;
        }
        /// <summary>
        /// Method to frame IPSecAdvancedSettings Complex mco
        /// </summary>
        /// <returns>ipSecAdvancedSettingsMco</returns>
        private Mco FrameIPsecAdvancedSettingsMco()
        {
            EapLog.MelteRoraryLog.Debug("Started request in ipSecAdvancedSettings");
            // For each options node, FailsafeOption comes first, followed by one Mco per
            // BroadcastMulticastBypassService element in document order. A node with two bypass
            // entries yields three children. The .// paths here are relative to node, so only that
            // node's descendants are read.
            Collection<Mco> templateList = new Collection<Mco>();
            foreach (XmlNode node in ipSecAdvancedSettingsValue)
            {
                /*For FailSafeOption*/
                EapLog.MelteRoraryLog.Debug("Started request Inside ipSecAdvancedSettings");
                string failSafeOptionValue = ReturnValueForNode(node, ".//dd:FailsafeOption");
                XmlNodeList broadcastValue = node.SelectNodes(".//dd:BroadcastMulticastBypassService", ns);
                var failSafeOptionMco = FrameMco("FailsafeOption", failSafeOptionValue, McoType.Simple,
                     CapabilityValueType.Enumeration, "");
                templateList.Add(failSafeOptionMco);
                foreach (var nodevalue in broadcastValue)
                {
                    // Each bypass element adds its own Mco, all with the same name; repeated
                    // elements become repeated children, not one combined value.
                    string BroadcastMulticastBypassServiceValue = ((XmlNode)nodevalue).InnerXml;
                    var BroadcastMulticastMco = FrameMco("BroadcastMulticastBypassService", BroadcastMulticastBypassServiceValue, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                    templateList.Add(BroadcastMulticastMco);
                }
            }
            // Typed McoCollection, matching the Collection it wraps.
            var ipsecAdvancedSettingsMco = FrameMco("IPsecAdvancedSettings", templateList, McoType.Complex,
                 CapabilityValueType.McoCollection, "");
            EapLog.MelteRoraryLog.Debug("Completed request in ipSecAdvancedSettings");
            return ipsecAdvancedSettingsMco;
        }
        /// <summary>
        /// Method to frame IpsecTemplates Complex mco
        /// </summary>
        /// <returns>ipsecTemplatesMco</returns>
        private Mco FrameIpsecTemplatesMco()
        {
            EapLog.MelteRoraryLog.Debug("Completed request in ipsecTemplates");
            // Each IPsecTemplate node becomes its own list of children, in this fixed order:
            // TemplateName, TemplateType, ProtocolInfo, IKEv1Config, iKEv2Config,
            // NegotiationMethod.
            var ipsecTemplateCollection = new Collection<List<Mco>>();
            foreach (XmlNode node in ipsecTemplatesValues)
            {
                EapLog.MelteRoraryLog.Debug("Completed request inside ipsecTemplates");
                List<Mco> templateList = new List<Mco>();
                string ipsecTemplateNameVal = ReturnValueForNode(node, ".//dd:IPsecTemplateName");
                var ipsecTemplateNameMco = FrameMco("TemplateName", ipsecTemplateNameVal, McoType.Simple,
                        CapabilityValueType.String, "");
                templateList.Add(ipsecTemplateNameMco);
                string ipsecTemplateTypeVal = ReturnValueForNode(node, ".//dd:IPsecTemplateType");
                var ipsecTemplateTypeMco = FrameMco("TemplateType", ipsecTemplateTypeVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                templateList.Add(ipsecTemplateTypeMco);
                // The helpers append to the list they receive, so the call order fixes where their
                // three complex children sit.
                FramingProtocolInfoMco(node, templateList);
                FramingIKEv1ConfigMco(node, templateList);
                FramingIKEv2ConfigMco(node, templateList);
                string NegotiationMethodVal = ReturnValueForNode(node, ".//dd:NegotiationMethod");
                var NegotiationMethodMco = FrameMco("NegotiationMethod", NegotiationMethodVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                templateList.Add(NegotiationMethodMco);
                ipsecTemplateCollection.Add(templateList);
            }
            // A collection of per-template lists is typed McoCollectionSet. With no template
            // nodes, the collection is empty and the Mco is still returned.
            var ipsecTemplatesMco = FrameMco("IPsecTemplates", ipsecTemplateCollection, McoType.Complex,
                 CapabilityValueType.McoCollectionSet, "");
            EapLog.MelteRoraryLog.Debug("Completed request in ipsecTemplates");
            return ipsecTemplatesMco;
        }
        /// <summary>
        /// Method to Frame IPSec IKEv2Config Mco for IpsecTemplate Mco
        /// </summary>
        /// <param name="node"></param>
        /// <param name="templateList"></param>
        private void FramingIKEv2ConfigMco(XmlNode node, List<Mco> templateList)
        {
            // Builds the iKEv2Config child from this template node and appends it to templateList.
            // Children are added in this order: PFS, ReplayDetection, DHGroup entries,
            // Phase1Authentication, Phase1NegotiationMode, EncryptionMethod entries,
            // AuthenticationMethod entries, Phase1SALifetime and Phase2SALifetime.
            var iKEv2ConfigMco = FrameMco("iKEv2Config", "", McoType.Complex, CapabilityValueType.McoCollection, "");
            Collection<Mco> node2CollectionContainer = new Collection<Mco>();
            /*PFS Complex Mco creation*/
            string ipSecPFSVal = "";
            var ipSecPFSMco = FrameMco("PFS", ipSecPFSVal, McoType.Complex, CapabilityValueType.McoCollection, "");
            Collection<Mco> ipSecPFSCollection = new Collection<Mco>();
            // PFS holds its PFSFlags first, then one DHGroup per element inside the PFS element.
            // The complex Mco starts with an empty-string value, which the collection later
            // replaces.
            string PFSFlagsVal = ReturnValueForNode(node, ".//ipsec:IKEv2Config/ipsec:PFS/dd:PFSFlags");
            var PFSFlagsMco = FrameMco("PFSFlags", PFSFlagsVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            ipSecPFSCollection.Add(PFSFlagsMco);
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv2Config/ipsec:PFS/dd:DHGroup", ns))
            {
                string DHGroupVal1 = ((XmlNode)innerNode).InnerXml;
                var DHGroupMco1 = FrameMco("DHGroup", DHGroupVal1, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                ipSecPFSCollection.Add(DHGroupMco1);
            }
            ipSecPFSMco.Value = ipSecPFSCollection;
            node2CollectionContainer.Add(ipSecPFSMco);
            /*Replay Detection Simple Mco creation*/
            string replayDetectionVal = ReturnValueForNode(node, ".//ipsec:IKEv2Config/ipsec:iKEv2Config/dd:ReplayDetection");
            // Lookups return an empty string when their path matches nothing, so a missing element
            // still produces a child Mco with an empty value.
            var replayDetectionMco = FrameMco("ReplayDetection", replayDetectionVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            node2CollectionContainer.Add(replayDetectionMco);
            /*Framing DHGroup into collection list*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:iKEv2Config/dd:DHGroup", ns))
            {
                // The path selects DHGroup elements that are direct children of the config
                // element. DHGroups inside PFS, already read above, are not collected again.
                string DHGroupVal = ((XmlNode)innerNode).InnerXml;
                var DHGroupMco = FrameMco("DHGroup", DHGroupVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                node2CollectionContainer.Add(DHGroupMco);
            }
            var PhaseAuthenticationMco =
                FrameMco("Phase1Authentication", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
            // Here Phase1Authentication holds only AuthenticationType and PreSharedKey; unlike the
            // IKEv1 builder, it gets no PreSharedKeyType child.
            List<Mco> phase1AuthCollection = new List<Mco>();
            string phaseAuthenticationAuthenticationTypeVal = ReturnValueForNode(node,
                ".//ipsec:IKEv2Config/ipsec:Phase1Authentication/dd:AuthenticationType");
            var phaseAuthenticationAuthenticationTypeMco =
                FrameMco("AuthenticationType", phaseAuthenticationAuthenticationTypeVal, McoType.Simple,
                              CapabilityValueType.Enumeration, "");
            phase1AuthCollection.Add(phaseAuthenticationAuthenticationTypeMco);
            string phase1AuthenticationPreSharedKeyVal = ReturnValueForNode(node, ".//ipsec:IKEv2Config/ipsec:Phase1Authentication/dd:PreSharedKey");
            var phase1AuthenticationPreSharedKey = FrameMco("PreSharedKey", phase1AuthenticationPreSharedKeyVal, McoType.Simple,
                CapabilityValueType.String, "");
            phase1AuthCollection.Add(phase1AuthenticationPreSharedKey);
            PhaseAuthenticationMco.Value = phase1AuthCollection;
            node2CollectionContainer.Add(PhaseAuthenticationMco);
            /*Phase1NegotiationMode  Simple Mco creation*/
            string phase1NegotiationModeVal = ReturnValueForNode(node, ".//ipsec:iKEv2Config/dd:Phase1NegotiationMode");
            var phase1NegotiationModeMco = FrameMco("Phase1NegotiationMode", phase1NegotiationModeVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            node2CollectionContainer.Add(phase1NegotiationModeMco);
            /*EncryptionMethod*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:iKEv2Config/dd:EncryptionMethod", ns))
            {
                string encryptionMethodVal = ((XmlNode)innerNode).InnerXml;
                var encryptionMethodMco = FrameMco("EncryptionMethod", encryptionMethodVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                node2CollectionContainer.Add(encryptionMethodMco);
            }
            /*AuthenticationMethodVal*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:iKEv2Config/dd:AuthenticationMethod", ns))
            {
                string AuthenticationMethodVal = ((XmlNode)innerNode).InnerXml;
                var AuthenticationMethodMco = FrameMco("AuthenticationMethod", AuthenticationMethodVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                node2CollectionContainer.Add(AuthenticationMethodMco);
            }
            /*Phase 1 SALifetime Mco*/
            var phase1SALifetimeMco =
                FrameMco("Phase1SALifetime", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
            // Each SA lifetime is a McoSet holding only NumberSeconds, typed Double.
            // NumberKilobytes is read only by the JSON builder.
            List<Mco> phase1SALifetimeMcoSetValue = new List<Mco>();
            string phase1SALifetimeNumberSecondsVal = ReturnValueForNode(node,
                ".//ipsec:iKEv2Config/ipsec:Phase1SALifetime/dd:NumberSeconds");
            var phase1SALifetimeNumberSecondsMco =
                FrameMco("NumberSeconds", phase1SALifetimeNumberSecondsVal, McoType.Simple,
                              CapabilityValueType.Double, "");
            phase1SALifetimeMcoSetValue.Add(phase1SALifetimeNumberSecondsMco);
            phase1SALifetimeMco.Value = phase1SALifetimeMcoSetValue;
            node2CollectionContainer.Add(phase1SALifetimeMco);
            /*Phase 2 SALifetime Mco*/
            var phase2SALifetimeMco =
                FrameMco("Phase2SALifetime", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
            List<Mco> phase2SALifetimeMcoSetValue = new List<Mco>();
            string phase2SALifetimeNumberSecondsVal = ReturnValueForNode(node,
                 ".//ipsec:iKEv2Config/ipsec:Phase2SALifetime/dd:NumberSeconds");
            var phase2SALifetimeNumberSecondsMco =
                FrameMco("NumberSeconds", phase2SALifetimeNumberSecondsVal, McoType.Simple,
                              CapabilityValueType.Double, "");
            phase2SALifetimeMcoSetValue.Add(phase2SALifetimeNumberSecondsMco);
            phase2SALifetimeMco.Value = phase2SALifetimeMcoSetValue;
            node2CollectionContainer.Add(phase2SALifetimeMco);


            // The finished collection becomes the value, and the Mco is appended after
            // ProtocolInfo and IKEv1Config, which the caller added first.
            iKEv2ConfigMco.Value = node2CollectionContainer;
            templateList.Add(iKEv2ConfigMco);
        }
        /// <summary>
        /// Method to Frame IPSec IKEv1Config for IpsecTemplate Mco
        /// </summary>
        /// <param name="node"></param>
        /// <param name="templateList"></param>
        private static void FramingIKEv1ConfigMco(XmlNode node, List<Mco> templateList)
        {
            // Same layout as the IKEv2 builder but reading IKEv1Config elements.
            // Phase1Authentication also gets a PreSharedKeyType child derived from the Description
            // element. The method is static and relies only on the shared namespace manager.
            var iKEv1ConfigMco =
                    FrameMco("IKEv1Config", "", McoType.Complex, CapabilityValueType.McoCollection, "");
            Collection<Mco> node1CollectionContainer = new Collection<Mco>();
            /*PFS Complex Mco creation*/
            string ipSecPFSVal = "";
            var ipSecPFSMco = FrameMco("PFS", ipSecPFSVal, McoType.Complex, CapabilityValueType.McoCollection, "");
            Collection<Mco> ipSecPFSCollection = new Collection<Mco>();
            string PFSFlagsVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/ipsec:PFS/dd:PFSFlags");
            var PFSFlagsMco = FrameMco("PFSFlags", PFSFlagsVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            ipSecPFSCollection.Add(PFSFlagsMco);
            // Only DHGroup elements inside the PFS element are read here; the ones directly under
            // IKEv1Config follow separately.
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv1Config/ipsec:PFS/dd:DHGroup", ns))
            {
                string DHGroupVal1 = ((XmlNode)innerNode).InnerXml;
                var DHGroupMco1 = FrameMco("DHGroup", DHGroupVal1, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                ipSecPFSCollection.Add(DHGroupMco1);
            }
            ipSecPFSMco.Value = ipSecPFSCollection;
            node1CollectionContainer.Add(ipSecPFSMco);
            /*Replay Detection Simple Mco creation*/
            string replayDetectionVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/dd:ReplayDetection");
            var replayDetectionMco = FrameMco("ReplayDetection", replayDetectionVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            node1CollectionContainer.Add(replayDetectionMco);
            /*Framing DHGroup into collection list*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv1Config/dd:DHGroup", ns))
            {
                // Child-axis path: DHGroup elements nested in PFS are excluded, so each group
                // appears in only one place.
                string DHGroupVal = ((XmlNode)innerNode).InnerXml;
                var DHGroupMco = FrameMco("DHGroup", DHGroupVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                node1CollectionContainer.Add(DHGroupMco);
            }
            var PhaseAuthenticationMco =
                FrameMco("Phase1Authentication", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
            List<Mco> phase1AuthCollection = new List<Mco>();
            string phaseAuthenticationAuthenticationTypeVal = ReturnValueForNode(node,
            ".//ipsec:IKEv1Config/ipsec:Phase1Authentication/dd:AuthenticationType");
            var phaseAuthenticationAuthenticationTypeMco =
                FrameMco("AuthenticationType", phaseAuthenticationAuthenticationTypeVal, McoType.Simple,
                              CapabilityValueType.Enumeration, "");
            phase1AuthCollection.Add(phaseAuthenticationAuthenticationTypeMco);
            string phase1AuthenticationPreSharedKeyVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/ipsec:Phase1Authentication/dd:PreSharedKey");
            var phase1AuthenticationPreSharedKey = FrameMco("PreSharedKey", phase1AuthenticationPreSharedKeyVal, McoType.Simple,
                CapabilityValueType.String, "");
            phase1AuthCollection.Add(phase1AuthenticationPreSharedKey);

            // Description decides the PreSharedKeyType pair. BINARY gives ascii and none; SHA1,
            // SHA256 or SHA512 gives ascii and that same name; HEX gives hex and none. The
            // comparisons are exact and case-sensitive, so sha1 or a missing Description leaves
            // both values as empty strings.
            string descriptionQuality = ReturnValueForNode(node, ".//ipsec:IKEv1Config/ipsec:Phase1Authentication/dd:Description");
            var keyEncodingType = string.Empty;
            var authenticationMethod = string.Empty;
            if (descriptionQuality.Equals("BINARY"))
            {
                keyEncodingType = "ascii";
                authenticationMethod = "none";
            }
            else if (new[] { "SHA1", "SHA256", "SHA512" }.Contains(descriptionQuality))
            {
                keyEncodingType = "ascii";
                authenticationMethod = descriptionQuality;
            }
            else if (descriptionQuality.Equals("HEX"))
            {
                keyEncodingType = "hex";
                authenticationMethod = "none";
            }

            // PreSharedKeyType is a McoSet holding KeyEncodingType then AuthenticationMethod. It
            // sits after AuthenticationType and PreSharedKey inside Phase1Authentication.
            string preSharedKeyTypeVal = "";
            var preSharedKeyMco =
                FrameMco("PreSharedKeyType", preSharedKeyTypeVal, McoType.Complex,
                              CapabilityValueType.McoSet, "");
            List<Mco> preSharedkeyMcoSetValue = new List<Mco>();
            var keyEncodingMco =
                FrameMco("KeyEncodingType", keyEncodingType, McoType.Simple,
                              CapabilityValueType.Enumeration, "");
            preSharedkeyMcoSetValue.Add(keyEncodingMco);
            // This AuthenticationMethod is the value derived from Description. It is separate from
            // the AuthenticationMethod elements listed later under IKEv1Config.
            var authenticationMethodMco =
                FrameMco("AuthenticationMethod", authenticationMethod, McoType.Simple,
                              CapabilityValueType.Enumeration, "");
            preSharedkeyMcoSetValue.Add(authenticationMethodMco);
            preSharedKeyMco.Value = preSharedkeyMcoSetValue;
            phase1AuthCollection.Add(preSharedKeyMco);


            PhaseAuthenticationMco.Value = phase1AuthCollection;
            node1CollectionContainer.Add(PhaseAuthenticationMco);
            /*Phase1NegotiationMode  Simple Mco creation*/
            string phase1NegotiationModeVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/dd:Phase1NegotiationMode");
            var phase1NegotiationModeMco = FrameMco("Phase1NegotiationMode", phase1NegotiationModeVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            node1CollectionContainer.Add(phase1NegotiationModeMco);
            /*EncryptionMethod*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv1Config/dd:EncryptionMethod", ns))
            {
                string encryptionMethodVal = ((XmlNode)innerNode).InnerXml;
                var encryptionMethodMco = FrameMco("EncryptionMethod", encryptionMethodVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                node1CollectionContainer.Add(encryptionMethodMco);
            }
            /*AuthenticationMethodVal*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv1Config/dd:AuthenticationMethod", ns))
            {
                string AuthenticationMethodVal = ((XmlNode)innerNode).InnerXml;
                var AuthenticationMethodMco = FrameMco("AuthenticationMethod", AuthenticationMethodVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                node1CollectionContainer.Add(AuthenticationMethodMco);
            }
            /*Phase 1 SALifetime Mco*/
            var phase1SALifetimeMco =
                FrameMco("Phase1SALifetime", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
            // NumberSeconds only, typed Double. The JSON form also reads NumberKilobytes for both
            // lifetimes.
            List<Mco> phase1SALifetimeMcoSetValue = new List<Mco>();
            string phase1SALifetimeNumberSecondsVal = ReturnValueForNode(node,
                ".//ipsec:IKEv1Config/ipsec:Phase1SALifetime/dd:NumberSeconds");
            var phase1SALifetimeNumberSecondsMco =
                FrameMco("NumberSeconds", phase1SALifetimeNumberSecondsVal, McoType.Simple,
                              CapabilityValueType.Double, "");
            phase1SALifetimeMcoSetValue.Add(phase1SALifetimeNumberSecondsMco);
            phase1SALifetimeMco.Value = phase1SALifetimeMcoSetValue;
            node1CollectionContainer.Add(phase1SALifetimeMco);
            /*Phase 2 SALifetime Mco*/
            var phase2SALifetimeMco =
                FrameMco("Phase2SALifetime", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
            List<Mco> phase2SALifetimeMcoSetValue = new List<Mco>();
            string phase2SALifetimeNumberSecondsVal = ReturnValueForNode(node,
                 ".//ipsec:IKEv1Config/ipsec:Phase2SALifetime/dd:NumberSeconds");
            var phase2SALifetimeNumberSecondsMco =
                FrameMco("NumberSeconds", phase2SALifetimeNumberSecondsVal, McoType.Simple,
                              CapabilityValueType.Double, "");
            phase2SALifetimeMcoSetValue.Add(phase2SALifetimeNumberSecondsMco);
            phase2SALifetimeMco.Value = phase2SALifetimeMcoSetValue;
            node1CollectionContainer.Add(phase2SALifetimeMco);


            // Appended after ProtocolInfo, so IKEv1Config takes the fourth position in the
            // template's list.
            iKEv1ConfigMco.Value = node1CollectionContainer;
            templateList.Add(iKEv1ConfigMco);
        }
        /// <summary>
        /// Method to Frmea Protocol Info for IpsecTemplate Mco
        /// </summary>
        /// <param name="node"> xmlnode</param>
        /// <param name="templateList"></param>
        private static void FramingProtocolInfoMco(XmlNode node, List<Mco> templateList)
        {
            // Builds ProtocolInfo in this order: EncapsulationType, CompressionMethod,
            // ProtocolType, then one EncryptionMethod and one AuthenticationMethod per matching
            // element. With two encryption elements and one authentication element, the collection
            // has six children.
            var protocolInfoMco =
                FrameMco("ProtocolInfo", "", McoType.Complex, CapabilityValueType.McoCollection, "");
            Collection<Mco> nodeCollectionContainer = new Collection<Mco>();
            /*EncapsulationType*/
            string encapsulationTypeVal = ReturnValueForNode(node, ".//ipsec:ProtocolInfo/dd:EncapsulationType");
            var encapsulationTypeMco = FrameMco("EncapsulationType", encapsulationTypeVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            nodeCollectionContainer.Add(encapsulationTypeMco);
            /*CompressionMethod*/
            string compressionMethodVal = ReturnValueForNode(node, ".//ipsec:ProtocolInfo/dd:CompressionMethod");
            var compressionMethodMco = FrameMco("CompressionMethod", compressionMethodVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            nodeCollectionContainer.Add(compressionMethodMco);
            /*ProtocolType*/
            string protocolTypeVal = ReturnValueForNode(node, ".//ipsec:ProtocolInfo/dd:ProtocolType");
            var protocolTypeMco = FrameMco("ProtocolType", protocolTypeVal, McoType.Simple,
                CapabilityValueType.Enumeration, "");
            nodeCollectionContainer.Add(protocolTypeMco);
            /*EncryptionMethods*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:ProtocolInfo/dd:EncryptionMethod", ns))
            {
                string encryptionMethodVal = ((XmlNode)innerNode).InnerXml;
                var encryptionMethodMco = FrameMco("EncryptionMethod", encryptionMethodVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                nodeCollectionContainer.Add(encryptionMethodMco);
            }
            /*AuthenticationMethod*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:ProtocolInfo/dd:AuthenticationMethod", ns))
            {
                string authenticationMethodVal = ((XmlNode)innerNode).InnerXml;
                var authenticationMethodMco = FrameMco("AuthenticationMethod", authenticationMethodVal, McoType.Simple,
                    CapabilityValueType.Enumeration, "");
                nodeCollectionContainer.Add(authenticationMethodMco);
            }
            protocolInfoMco.Value = nodeCollectionContainer;
            templateList.Add(protocolInfoMco);
        }
        /// <summary>
        /// Method to framing IpsecServices Complex MCO with template collection
        /// </summary>
        /// <returns>ipSecServicesMco</returns>
        private Mco FrameIPsecServicesMco()
        {
            EapLog.MelteRoraryLog.Debug("Started request in ipSecServices");
            // Each Service node becomes one list: ServiceId, ServiceName, ServiceType,
            // ServiceTransportType, ConfiguredBy, ServiceSendPortRange and ServiceRecvPortRange.
            // An empty services list yields an IPsecServices Mco over an empty collection.
            var ipSecServicesCollection = new Collection<List<Mco>>();
            foreach (XmlNode node in servicesValue)
            {
                EapLog.MelteRoraryLog.Debug("Started request inside ipSecServices");
                List<Mco> templateList = new List<Mco>();
                /* 1. For ServiceId */
                string serviceIdVal = ReturnValueForNode(node, ".//dd:ServiceId");
                var serviceIdMco = FrameMco("ServiceId", serviceIdVal, McoType.Simple,
                        CapabilityValueType.Integer, "");
                templateList.Add(serviceIdMco);
                /* 2. forServiceName */
                string serviceNameVal = ReturnValueForNode(node, ".//dd:ServiceName");
                var serviceNameMco = FrameMco("ServiceName", serviceNameVal, McoType.Simple,
                        CapabilityValueType.String, "");
                templateList.Add(serviceNameMco);
                /* 3.ServiceType*/
                string serviceTypeVal = ReturnValueForNode(node, ".//dd:ServiceType");
                var serviceTypeMco = FrameMco("ServiceType", serviceTypeVal, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                templateList.Add(serviceTypeMco);
                /* 4. For ServiceTransportType*/
                string serviceTransportTypeVal = ReturnValueForNode(node, ".//dd:ServiceTransportType");
                var serviceTransportTypeMco = FrameMco("ServiceTransportType", serviceTransportTypeVal, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                templateList.Add(serviceTransportTypeMco);
                /* 5. ForConfiguredBy*/
                string configuredByTypeVal = ReturnValueForNode(node, ".//dd:ConfiguredBy");
                var configuredByTypeMco = FrameMco("ConfiguredBy", configuredByTypeVal, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                templateList.Add(configuredByTypeMco);
                /* 6. ForServiceSendIpsecPort*/
                var serviceSendPortRangeMco =
                FrameMco("ServiceSendPortRange", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
                // The @RangeType step selects the attribute of the port-range element, whose inner
                // markup is its value text; if the attribute is missing, the result is an empty
                // string.
                string serviceSendIpsecPortTypeVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceSendPortRange/@RangeType");
                var serviceSendIpsecPortTypeMco =
                    FrameMco("RangeType", serviceSendIpsecPortTypeVal, McoType.Simple,
                                  CapabilityValueType.Enumeration, "");

                // Port, PortStart and PortEnd are all read whatever the range type. Values the XML
                // lacks stay as empty strings, and AddChildMcoForServices places all of them.
                string serviceSendPortVal = ReturnValueForNode(node, ".//ipsec:ServiceSendPortRange/dd:Port");
                var serviceSendPortMco = FrameMco("Port", serviceSendPortVal, McoType.Simple,
                        CapabilityValueType.Integer, "");

                var serviceSendPortRangeMcoVal =
                FrameMco("PortRange", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
                string serviceSendIpsecPortStartVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceSendPortRange/dd:PortRange/dd:PortStart");
                var serviceSendIpsecPortStartMco =
                    FrameMco("PortStart", serviceSendIpsecPortStartVal, McoType.Simple,
                                  CapabilityValueType.Integer, "");
                string serviceSendIpsecPortEndVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceSendPortRange/dd:PortRange/dd:PortEnd");
                var serviceSendIpsecPortEndMco =
                    FrameMco("PortEnd", serviceSendIpsecPortEndVal, McoType.Simple,
                                  CapabilityValueType.Integer, "");
                // Send side assembled and appended; the receive side below repeats the same steps
                // with ServiceRecvPortRange paths, so send always precedes receive.
                AddChildMcoForServices(serviceSendPortRangeMco,
                                            serviceSendIpsecPortTypeMco,
                                            serviceSendPortRangeMcoVal,
                                            serviceSendPortMco,
                                            serviceSendIpsecPortStartMco,
                                            serviceSendIpsecPortEndMco,
                                            templateList);
                /* 7. ForServiceRecvIpsecPort*/
                var serviceRecvPortRangeMco =
                FrameMco("ServiceRecvPortRange", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
                string serviceRecvIpsecPortTypeVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceRecvPortRange/@RangeType");
                var serviceRecvIpsecPortTypeMco =
                    FrameMco("RangeType", serviceRecvIpsecPortTypeVal, McoType.Simple,
                                  CapabilityValueType.Enumeration, "");

                string serviceRecvPortVal = ReturnValueForNode(node, ".//ipsec:ServiceRecvPortRange/dd:Port");
                var serviceRecvPortMco = FrameMco("Port", serviceRecvPortVal, McoType.Simple,
                        CapabilityValueType.Integer, "");

                var serviceRecvPortRangeMcoVal =
                FrameMco("PortRange", "", McoType.Complex,
                              CapabilityValueType.McoSet, "");
                string serviceRecvIpsecPortStartVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceRecvPortRange/dd:PortRange/dd:PortStart");
                var serviceRecvIpsecPortStartMco =
                    FrameMco("PortStart", serviceRecvIpsecPortStartVal, McoType.Simple,
                                  CapabilityValueType.Integer, "");
                string serviceRecvIpsecPortEndVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceRecvPortRange/dd:PortRange/dd:PortEnd");
                var serviceRecvIpsecPortEndMco =
                    FrameMco("PortEnd", serviceRecvIpsecPortEndVal, McoType.Simple,
                                  CapabilityValueType.Integer, "");
                AddChildMcoForServices(serviceRecvPortRangeMco,
                                            serviceRecvIpsecPortTypeMco,
                                            serviceRecvPortRangeMcoVal,
                                            serviceRecvPortMco,
                                            serviceRecvIpsecPortStartMco,
                                            serviceRecvIpsecPortEndMco,
                                            templateList);

                /* End */
                ipSecServicesCollection.Add(templateList);
            }
            var ipSecServicesMco = FrameMco("IPsecServices", ipSecServicesCollection, McoType.Complex,
                 CapabilityValueType.McoCollectionSet, "");
            EapLog.MelteRoraryLog.Debug("Completed request in ipSecServices");
            return ipSecServicesMco;
        }
        /// <summary>
        /// Method to framing serviceTemplates Complex mco with template collection
        /// </summary>
        /// <returns>serviceTemplateMco</returns>
        private Mco FrameServiceTemplateMco()
        {
            EapLog.MelteRoraryLog.Debug("Started request in serviceTemplates");
            // Unlike the other list sections, each template is wrapped in its own ServiceTemplate
            // complex Mco. The outer value is a Collection of Mcos typed McoCollection, not a
            // collection of lists typed McoCollectionSet.
            Collection<Mco> serviceTemplateMcoCollection = new Collection<Mco>();
            foreach (XmlNode node in serviceTemplatesValue)
            {
                EapLog.MelteRoraryLog.Debug("Started request inside serviceTemplates");
                Collection<Mco> templateList = new Collection<Mco>();
                /* 1. For ServiceTemplateName */
                string serviceTemplateNameVal = ReturnValueForNode(node, ".//dd:ServiceTemplateName");
                var serviceTemplateNameMco = FrameMco("ServiceTemplateName", serviceTemplateNameVal, McoType.Simple,
                        CapabilityValueType.String, "");
                templateList.Add(serviceTemplateNameMco);
                /* 2. forServiceTemplateType */
                string serviceTemplateTypeVal = ReturnValueForNode(node, ".//dd:ServiceTemplateType");
                var serviceTemplateTypeMco = FrameMco("ServiceTemplateType", serviceTemplateTypeVal, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                templateList.Add(serviceTemplateTypeMco);
                /* 3. ServiceIdVal*/
                foreach (var nodevalue in node.SelectNodes(".//dd:ServiceId", ns))
                {
                    // Every ServiceId descendant adds a child after the name and type, so a
                    // template naming two services has four children.
                    string serviceIdVal = ((XmlNode)nodevalue).InnerXml;
                    var serviceIdMco = FrameMco("ServiceId", serviceIdVal, McoType.Simple,
                        CapabilityValueType.Integer, "");
                    templateList.Add(serviceIdMco);
                }
                /* End */
                var serviceTemplateMcoSetValue = FrameMco("ServiceTemplate", templateList, McoType.Complex,
                        CapabilityValueType.McoCollection, "");
                serviceTemplateMcoCollection.Add(serviceTemplateMcoSetValue);
            }
            var serviceTemplateMco = FrameMco("IPsecServiceTemplates", serviceTemplateMcoCollection, McoType.Complex,
                 CapabilityValueType.McoCollection, "");
            EapLog.MelteRoraryLog.Debug("Started request in serviceTemplates");
            return serviceTemplateMco;
        }
        /// <summary>
        /// Method to framing AddressTemplates Complex mco with template collection
        /// </summary>
        /// <returns>addressTemplateMco</returns>
        private Mco FrameAddressTemplateMco()
        {
            EapLog.MelteRoraryLog.Debug("Started request in addressTemplates");
            // Each AddressTemplate node gives a list of AddressTemplateName, AddressTemplateType,
            // LocalAddressRange and RemoteAddressRange; AddChildMco builds the last two.
            XmlNodeList addressTemplatesNodeList = addressTemplatesValue;
            var addressTemplatesCollection = new Collection<List<Mco>>();
            foreach (XmlNode node in addressTemplatesNodeList)
            {
                EapLog.MelteRoraryLog.Debug("Started request inside addressTemplate");
                List<Mco> templateList = new List<Mco>();
                /* 1. For AddressTemplateName */
                string addressTemplateNameVal = ReturnValueForNode(node, ".//dd:AddressTemplateName");
                var addressTemplateNameMco = FrameMco("AddressTemplateName", addressTemplateNameVal, McoType.Simple,
                        CapabilityValueType.String, "");
                templateList.Add(addressTemplateNameMco);
                /* 2. forAddressTemplateType */
                string addressTemplateTypeVal = ReturnValueForNode(node, ".//dd:AddressTemplateType");
                var addressTemplateTypeMco = FrameMco("AddressTemplateType", addressTemplateTypeVal, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                templateList.Add(addressTemplateTypeMco);
                /* 3.LocalAddressRange */
                var localAddressMco =
                FrameMco("LocalAddressRange", "", McoType.Complex, CapabilityValueType.McoSet, "");
                string localAddressRangeTypeVal = ReturnValueForNode(node, ".//ipsec:LocalAddressRange/@RangeType");
                var addressRangeLocalTypeMco =
                    FrameMco("RangeType", localAddressRangeTypeVal, McoType.Simple,
                                  CapabilityValueType.Enumeration, "");
                /*3.1 IPAddressRange*/
                var ipAddressRangeLocalMcoSetValue =
                    FrameMco("IPAddressRange", "", McoType.Complex,
                                  CapabilityValueType.McoSet, "");
                // Every candidate value is read: range start and end, prefix address and length,
                // and single address. AddChildMco keeps only those that match the range type.
                string localIpAddressRangeStartVal =
                        ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddressRange/dd:IPAddressStart");
                string localIpRangePrefixVal =
                    ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddressPrefix/dd:IPAddress");
                var localTypeIpRangePrefixMco = FrameMco("IPAddress", localIpRangePrefixVal, McoType.Simple,
                        CapabilityValueType.String, "");
                string localTypeIpAddressVal =
                    ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddress");
                var localTypeIpAddressMco = FrameMco("IPAddress", localTypeIpAddressVal, McoType.Simple,
                        CapabilityValueType.String, "");
                /* 3.3.2 PrefixVal*/
                string localTypePrefixVal =
                        ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddressPrefix/dd:Prefix");
                var localTypePrefixMco = FrameMco("Prefix", localTypePrefixVal, McoType.Simple,
                        CapabilityValueType.Integer, "");
                var localIpAddressStartMco =
                    FrameMco("IpAddressStart", localIpAddressRangeStartVal, McoType.Simple,
                                  CapabilityValueType.String, "");
                string localIpAddressRangeEndVal =
                        ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddressRange/dd:IPAddressEnd");
                var localIpAddressEndMco =
                    FrameMco("IpAddressEnd", localIpAddressRangeEndVal, McoType.Simple,
                                  CapabilityValueType.String, "");
                if (addressRangeLocalTypeMco.Value.Equals("all"))
                {
                    addressRangeLocalTypeMco.Value = localIpAddressRangeEndVal.Equals("255.255.255.255") ? "ipv4_address_all" : "ipv6_address_all";
                }
                // The local range is appended before the remote range, so LocalAddressRange
                // precedes RemoteAddressRange in every template.
                AddChildMco(localTypePrefixMco,
                            localTypeIpAddressMco,
                            localTypeIpRangePrefixMco,
                            localAddressMco,
                            addressRangeLocalTypeMco,
                            ipAddressRangeLocalMcoSetValue,
                            localIpAddressStartMco,
                            localIpAddressEndMco,
                            templateList);
                /*4.RemoteAddressRange/@RangeType*/
                var remoteAddressMco =
                FrameMco("RemoteAddressRange", "", McoType.Complex, CapabilityValueType.McoSet, "");
                string remoteAddressRangeTypeVal = ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/@RangeType");
                var addressRangeRemoteTypeMco =
                    FrameMco("RangeType", remoteAddressRangeTypeVal, McoType.Simple,
                                  CapabilityValueType.Enumeration, "");
                /*4.1 IPAddressRange*/
                var ipAddressRangeRemoteMcoSetValue =
                    FrameMco("IPAddressRange", "", McoType.Complex,
                                  CapabilityValueType.McoSet, "");
                string remoteIpAddressRangeStartVal =
                        ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddressRange/dd:IPAddressStart");
                var remoteIpAddressRangeStartMco =
                    FrameMco("IpAddressStart", remoteIpAddressRangeStartVal, McoType.Simple,
                                  CapabilityValueType.String, "");
                string remoteIpAddressRangeEndVal =
                        ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddressRange/dd:IPAddressEnd");
                var remoteIpAddressRangeEndMco =
                    FrameMco("IpAddressEnd", remoteIpAddressRangeEndVal, McoType.Simple,
                                  CapabilityValueType.String, "");

                string remoteTypeIpAddressVal =
                    ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddress");
                var remoteTypeIpAddressMco = FrameMco("IPAddress", remoteTypeIpAddressVal, McoType.Simple,
                        CapabilityValueType.String, "");
                /* 4.2 PrefixVal*/
                string remoteTypeIpRangePrefixVal =
                    ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddressPrefix/dd:IPAddress");
                var remoteTypeIpRangePrefixMco = FrameMco("IPAddress", remoteTypeIpRangePrefixVal, McoType.Simple,
                        CapabilityValueType.String, "");
                string remoteTypePrefixVal =
                        ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddressPrefix/dd:Prefix");
                var remoteTypePrefixMco = FrameMco("Prefix", remoteTypePrefixVal, McoType.Simple,
                        CapabilityValueType.Integer, "");
                // Same all rewrite as for the local range, decided by the remote range end.
                if (addressRangeRemoteTypeMco.Value.Equals("all"))
                {
                    addressRangeRemoteTypeMco.Value = remoteIpAddressRangeEndVal.Equals("255.255.255.255") ? "ipv4_address_all" : "ipv6_address_all";
                }
                AddChildMco(remoteTypePrefixMco,
                            remoteTypeIpAddressMco,
                            remoteTypeIpRangePrefixMco,
                            remoteAddressMco,
                            addressRangeRemoteTypeMco,
                            ipAddressRangeRemoteMcoSetValue,
                            remoteIpAddressRangeStartMco,
                            remoteIpAddressRangeEndMco,
                            templateList);
                /* End */
                addressTemplatesCollection.Add(templateList);
            }
            var addressTemplateMco = FrameMco("IPsecAddressTemplates", addressTemplatesCollection, McoType.Complex,
                 CapabilityValueType.McoCollectionSet, "");
            EapLog.MelteRoraryLog.Debug("Completed request in addressTemplates");
            return addressTemplateMco;
        }

        /// <summary>
        /// Method to framing ipSecRules Complex mco with template collection
        /// </summary>
        /// <returns>ipSecRulesMco</returns>
        private Mco FrameIPsecRulesMco()
        {
            EapLog.MelteRoraryLog.Debug("Started request in ipSecRules");
            var ipSecRulesCollection = new Collection<List<Mco>>();
            // Counts custom rules in document order so their precedence can be renumbered.
            int ipSecRuleIndex = 0;
            foreach (XmlNode node in ipSecRulesValue)
            {
                EapLog.MelteRoraryLog.Debug("Started request inside ipSecRules");
                List<Mco> templateList = new List<Mco>();
                /* 1. For RulePrecedence */
                string rulePrecedenceVal = ReturnValueForNode(node, ".//dd:RulePrecedence");
                var rulePrecedenceMco = FrameMco("RulePrecedence", rulePrecedenceVal, McoType.Simple,
                        CapabilityValueType.Integer, "");
                templateList.Add(rulePrecedenceMco);
                /* 2. forRuleStatus */
                string ruleStatusVal = ReturnValueForNode(node, ".//dd:RuleStatus");
                var ruleStatusMco = FrameMco("RuleStatus", ruleStatusVal, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                templateList.Add(ruleStatusMco);
                /* 3. RuleType*/
                string ruleTypeVal = ReturnValueForNode(node, ".//dd:RuleType");
                var ruleTypeMco = FrameMco("RuleType", ruleTypeVal, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                templateList.Add(ruleTypeMco);
                // The precedence read from the XML is always replaced. Custom rules get 1, 2, 3 in
                // document order, and every other rule gets 11. For rules typed custom, X, custom,
                // the values are 1, 11, 2. Custom values are stored as int and the others as the
                // string 11.
                if (ruleTypeVal.Equals("custom"))
                {
                    ipSecRuleIndex++;
                    rulePrecedenceMco.Value = ipSecRuleIndex;
                }
                else
                {
                    rulePrecedenceMco.Value = "11";
                }
                /*4 forRuleAction/ActionType*/
                string ruleActionActionTypeVal = ReturnValueForNode(node, ".//ipsec:RuleAction/dd:ActionType");
                var ruleActionActionTypeMco = FrameMco("ActionType", ruleActionActionTypeVal, McoType.Simple,
                        CapabilityValueType.Enumeration, "");
                templateList.Add(ruleActionActionTypeMco);
                // IPsecTemplateName appears only when ActionType is exactly ipsec_required.
                // Otherwise the list goes straight from ActionType to AddressTemplateName, so the
                // child count differs between rules.
                if (ruleActionActionTypeVal.Equals("ipsec_required"))
                {
                    /* 4. forIPsecTemplateName*/
                    string ipSecTemplateNameVal = ReturnValueForNode(node, ".//ipsec:RuleAction/dd:IPsecTemplateName");
                    var ipSecTemplateNameMco = FrameMco("IPsecTemplateName", ipSecTemplateNameVal, McoType.Simple,
                            CapabilityValueType.String, "");
                    templateList.Add(ipSecTemplateNameMco);
                }
                /* 5. forAddressTemplateName*/
                string addressTemplateNameVal = ReturnValueForNode(node, ".//dd:AddressTemplateName");
                var addressTemplateNameMco = FrameMco("AddressTemplateName", addressTemplateNameVal, McoType.Simple,
                        CapabilityValueType.String, "");
                templateList.Add(addressTemplateNameMco);
                /* 6. forServiceTemplateName*/
                string serviceTemplateNameVal = ReturnValueForNode(node, ".//dd:ServiceTemplateName");
                var serviceTemplateNameMco = FrameMco("ServiceTemplateName", serviceTemplateNameVal, McoType.Simple,
                        CapabilityValueType.String, "");
                templateList.Add(serviceTemplateNameMco);
                ipSecRulesCollection.Add(templateList);
                /* End */
            }
            var ipSecRulesMco = FrameMco("IPsecRules", ipSecRulesCollection, McoType.Complex,
                 CapabilityValueType.McoCollectionSet, "");
            EapLog.MelteRoraryLog.Debug("Completed request in ipSecRules");
            return ipSecRulesMco;
        }
        /// <summary>
        /// Method to add child Mco for IpsecAddressTemplates
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="ipAddress"></param>
        /// <param name="ipAddressPrefix"></param>
        /// <param name="addressRange"></param>
        /// <param name="rangeType"></param>
        /// <param name="ipAddressRange"></param>
        /// <param name="ipAddressStart"></param>
        /// <param name="ipAddressEnd"></param>
        /// <param name="addressTemplateList"></param>
        private static void AddChildMco(Mco prefix,
                                        Mco ipAddress,
                                        Mco ipAddressPrefix,
                                        Mco addressRange,
                                        Mco rangeType,
                                        Mco ipAddressRange,
                                        Mco ipAddressStart,
                                        Mco ipAddressEnd,
                                        List<Mco> addressTemplateList)
        {
            // Chooses an address range's children from its RangeType text. Any value containing
            // prefix gives an IPAddressPrefix McoSet of IPAddress then Prefix. Exactly
            // ipv4_address or ipv6_address gives the lone IPAddress Mco. Anything else, including
            // the _all forms and an empty string, gives IPAddressRange with IpAddressStart then
            // IpAddressEnd.
            Collection<Mco> rangeTypeCollectionValue = new Collection<Mco>();
            List<Mco> ipAddressRangeValue = new List<Mco>();
            string rangeTypeForLocalAddressRangeValue = rangeType.Value.ToString();
            if (rangeTypeForLocalAddressRangeValue.Contains("prefix"))
            {
                ipAddressRangeValue.Add(ipAddressPrefix);
                ipAddressRangeValue.Add(prefix);
                var ipAddressPrefixMco =
                                    FrameMco("IPAddressPrefix", "", McoType.Complex,
                                                  CapabilityValueType.McoSet, "");
                rangeTypeCollectionValue.Add(ipAddressPrefixMco);
                ipAddressPrefixMco.Value = ipAddressRangeValue;
            }
            else if (rangeTypeForLocalAddressRangeValue.Equals("ipv6_address") ||
                rangeTypeForLocalAddressRangeValue.Equals("ipv4_address"))
            {
                rangeTypeCollectionValue.Add(ipAddress);
            }
            else
            {
                ipAddressRangeValue.Add(ipAddressStart);
                ipAddressRangeValue.Add(ipAddressEnd);
                // Only this branch assigns ipAddressRange its start and end. In the other two
                // branches, the passed-in IPAddressRange Mco keeps its empty-string value and is
                // not added.
                rangeTypeCollectionValue.Add(ipAddressRange);
                ipAddressRange.Value = ipAddressRangeValue;
            }
            // RangeType always goes last, after whichever address child was chosen.
            rangeTypeCollectionValue.Add(rangeType);
            addressRange.Value = rangeTypeCollectionValue;
            addressTemplateList.Add(addressRange);
        }

        /// <summary>
        /// Method to add child Mco for IpsecServices
        /// </summary>
        /// <param name="addressRange"></param>
        /// <param name="rangeType"></param>
        /// <param name="ipAddressRange"></param>
        /// <param name="serviceSendIpsecPortVal"></param>
        /// <param name="ipAddressStart"></param>
        /// <param name="ipAddressEnd"></param>
        /// <param name="addressTemplateList"></param>
        private static void AddChildMcoForServices(Mco addressRange,
                                        Mco rangeType,
                                        Mco ipAddressRange,
                                        Mco serviceSendIpsecPortVal,
                                        Mco ipAddressStart,
                                        Mco ipAddressEnd,
                                        List<Mco> addressTemplateList)
        {
            // Fixed layout whatever the range type: PortRange gets PortStart then PortEnd, and the
            // range Mco holds RangeType, PortRange, then Port. The callers pass port Mcos under
            // these address-named parameters; the third argument receives the PortRange Mco and
            // the fourth the Port Mco.
            List<Mco> ipAddressRangeValue = new List<Mco>();
            ipAddressRangeValue.Add(ipAddressStart);
            ipAddressRangeValue.Add(ipAddressEnd);
            ipAddressRange.Value = ipAddressRangeValue;
            Collection<Mco> rangeTypeCollectionValue = new Collection<Mco>();
            rangeTypeCollectionValue.Add(rangeType);
            rangeTypeCollectionValue.Add(ipAddressRange);
            rangeTypeCollectionValue.Add(serviceSendIpsecPortVal);
            addressRange.Value = rangeTypeCollectionValue;
            addressTemplateList.Add(addressRange);
        }

        /// <summary>
        /// This method return the corresponding node values
        /// which are taken from XmlNode object
        /// </summary>
        /// <param name="value">XmlNode object</param>
        /// <param name="nodeName">name of the node</param>
        /// <returns>returns the value of a node as in string format</returns>
        private static string ReturnValueForNode(XmlNode value, string nodeName)
        {
            // Runs the query twice, once to test and once to read. An unmatched path returns an
            // empty string, so every caller gets a non-null string and can call Equals on it. An
            // expression ending in an @ step selects an attribute.
            if (value.SelectSingleNode(nodeName, ns) == null)
            {
                return "";
            }
            else
            {
                // InnerXml returns markup, not decoded text: a value holding "&" comes back as
                // "&amp;", and child elements would come back as tags.
                return value.SelectSingleNode(nodeName, ns).InnerXml;
            }
        }

        /// <summary>
        /// This method is used to frame Mco for the corrsponding key and value
        /// pair
        /// </summary>
        /// <param name="mcoName">name of the Mco</param>
        /// <param name="value">value of the Mco</param>
        /// <param name="type">type of the Mco</param>
        /// <param name="mcoType">value type of the Mco capability</param>
        /// <param name="path">path</param>
        /// <returns></returns>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            // Wraps a name, value and kind in an Mco with metadata. The metadata holds a relative
            // Identifier containing path, an empty relative Category, a start version of 4.0, and
            // ReadWrite access with the given value type. Every caller in this class passes an
            // empty path. Complex Mcos receive their children later by assignment to Value.
            Mco systemMco = new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new Metadata
                {
                    Identifier = new Identifier
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = path
                    },
                    Category = new Category
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = ""
                    },
                    MCVersion = new MCVersion
                    {
                        Start = "4.0"
                    },
                    Capability = new Capability
                    {
                        Access = CapabilityAccess.ReadWrite,
                        ValueType = mcoType
                    }
                })
            };
            return systemMco;
        }
        #endregion
        #region FrameIpsecMcoJson for Simple mco
        /// <summary>
        /// Method to fram IpsecSpecificSettingsJson
        /// </summary>
        /// <returns>ipsecSpecificSetting</returns>
        private IPsecSpecificSettings FrameIPsecSpecificSettingsJson()
        {
            EapLog.MelteRoraryLog.Debug("Started request in ipSecSpecificSettings");
            // Each AdvancedPolicyOptions node replaces the object, so only the last node's Retries
            // and RetransmitInterval survive. With no nodes, the method returns a
            // default-constructed IPsecSpecificSettings, not null.
            string retriesVal;
            string retransmitIntervalVal;
            IPsecSpecificSettings ipsecSpecificSetting = new IPsecSpecificSettings();
            foreach (XmlNode node in ipSecAdvancedSettingsValue)
            {
                /*For Retries*/
                retriesVal = ReturnValueForNode(node, ".//dd:IKEv1Retries");
                /*For RetransmitInterval*/
                retransmitIntervalVal = ReturnValueForNode(node, ".//dd:IKEv1RetransmitInterval");
                ipsecSpecificSetting = new IPsecSpecificSettings()
                {
                    Retries = retriesVal,
                    RetransmitInterval = retransmitIntervalVal
                };
            }
            EapLog.MelteRoraryLog.Debug("Completed request in ipSecSpecificSettings");
            return ipsecSpecificSetting;
        }

        /// <summary>
        /// Method to fram IpsecAdvancedSettingsJson
        /// </summary>
        /// <returns>ipsecAdvancedSetting</returns>
        private IPsecAdvancedSettings FrameIPsecAdvancedSettingsJson()
        {
            EapLog.MelteRoraryLog.Debug("Started request in ipSecAdvancedSettings");
            // The bypass list is created once, outside the loop, and handed to each new settings
            // object. It therefore gathers the BroadcastMulticastBypassService values of every
            // node, while FailsafeOption comes from the last node. With no nodes, the method
            // returns null.
            List<string> BroadcastMulticastBypass = new List<string>();
            IPsecAdvancedSettings ipsecAdvancedSetting = null;
            foreach (XmlNode node in ipSecAdvancedSettingsValue)
            {
                /*For FailSafeOption*/
                string failSafeOptionValue = ReturnValueForNode(node, ".//dd:FailsafeOption");
                foreach (var nodevalue in node.SelectNodes(".//dd:BroadcastMulticastBypassService", ns))
                {
                    string BroadcastMulticastBypassServiceValue = ((XmlNode)nodevalue).InnerXml;
                    BroadcastMulticastBypass.Add(BroadcastMulticastBypassServiceValue);
                }
                ipsecAdvancedSetting = new IPsecAdvancedSettings()
                {
                    FailsafeOption = failSafeOptionValue,
                    BroadcastMulticastBypassService = BroadcastMulticastBypass
                };

            }
            return ipsecAdvancedSetting;
        }

        /// <summary>
        /// Method to framing IPsec IKEvConfigJson
        /// </summary>
        /// <param name="node"></param>
        /// <returns>IKEvConfig</returns>
        private IKEvConfig FramingIKEvConfigJson(XmlNode node)
        {
            // Reads only the template's IKEv1Config elements, mirroring FramingIKEv1ConfigMco, and
            // also reads NumberKilobytes for both SA lifetimes. Lists start empty, so a template
            // without a given element serializes an empty array for it.
            List<string> DHGroup = new List<string>();
            List<string> encriptionMethodList = new List<string>();
            List<string> AuthenticationMethodList = new List<string>();
            List<string> pfsDHGroup = new List<string>();
            PFS ipSecPFSJson;
            PhaseAuthentication Phase1AuthenticationJson;
            string keyEncodingType = string.Empty;
            string authenticationMethod = string.Empty;
            string PFSFlagsVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/ipsec:PFS/dd:PFSFlags");
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv1Config/ipsec:PFS/dd:DHGroup", ns))
            {
                string DHGroupVal1 = ((XmlNode)innerNode).InnerXml;
                pfsDHGroup.Add(DHGroupVal1);
            }
            ipSecPFSJson = new PFS()
            {
                PFSFlags = PFSFlagsVal,
                DHGroup = pfsDHGroup,
            };

            /*Replay Detection*/
            string replayDetectionVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/dd:ReplayDetection");

            /*DHGroup*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv1Config/dd:DHGroup", ns))
            {
                // Child-axis path, so DHGroups already collected under PFS are not repeated in
                // this list.
                string DHGroupVal = ((XmlNode)innerNode).InnerXml;
                DHGroup.Add(DHGroupVal);
            }

            /*PhaseAuthentication*/
            string phaseAuthenticationAuthenticationTypeVal = ReturnValueForNode(node,
                ".//ipsec:IKEv1Config/ipsec:Phase1Authentication/dd:AuthenticationType");
            string phase1AuthenticationPreSharedKeyVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/ipsec:Phase1Authentication/dd:PreSharedKey");
            string PreSharedKeyTypeVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/ipsec:Phase1Authentication/dd:Description");
            // Same Description mapping as the Mco form: BINARY gives ascii and none; SHA1, SHA256
            // or SHA512 gives ascii and that name; HEX gives hex and none. Any other value, or a
            // missing element, leaves both as empty strings.
            if (PreSharedKeyTypeVal.Equals("BINARY"))
            {
                keyEncodingType = "ascii";
                authenticationMethod = "none";
            }
            else if (new[] { "SHA1", "SHA256", "SHA512" }.Contains(PreSharedKeyTypeVal))
            {
                keyEncodingType = "ascii";
                authenticationMethod = PreSharedKeyTypeVal;
            }
            else if (PreSharedKeyTypeVal.Equals("HEX"))
            {
                keyEncodingType = "hex";
                authenticationMethod = "none";
            }
            Phase1AuthenticationJson = new PhaseAuthentication()
            {
                AuthenticationType = phaseAuthenticationAuthenticationTypeVal,
                PreSharedKey = phase1AuthenticationPreSharedKeyVal,
                PreSharedKeyType = new PreSharedKeyType() { AuthenticationMethod = authenticationMethod, KeyEncodingType = keyEncodingType }
            };

            /*Phase1NegotiationMode*/
            string phase1NegotiationModeVal = ReturnValueForNode(node, ".//ipsec:IKEv1Config/dd:Phase1NegotiationMode");
            /*EncryptionMethod*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv1Config/dd:EncryptionMethod", ns))
            {
                string encryptionMethodVal = ((XmlNode)innerNode).InnerXml;
                encriptionMethodList.Add(encryptionMethodVal);
            }
            /*AuthenticationMethodVal*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:IKEv1Config/dd:AuthenticationMethod", ns))
            {
                string AuthenticationMethodVal = ((XmlNode)innerNode).InnerXml;
                AuthenticationMethodList.Add(AuthenticationMethodVal);
            }
            /*Phase 1 SALifetime Mco*/
            string phase1SALifetimeNumberSecondsVal = ReturnValueForNode(node,
                ".//ipsec:IKEv1Config/ipsec:Phase1SALifetime/dd:NumberSeconds");
            // Kilobyte limits appear only in the JSON output; missing elements give empty strings.
            string phase1SALifetimeNumberKilobytes = ReturnValueForNode(node,
               ".//ipsec:IKEv1Config/ipsec:Phase1SALifetime/dd:NumberKilobytes");
            /*Phase 2 SALifetime Mco*/
            string phase2SALifetimeNumberKilobytes = ReturnValueForNode(node,
                ".//ipsec:IKEv1Config/ipsec:Phase2SALifetime/dd:NumberKilobytes");
            string phase2SALifetimeNumberSecondsVal = ReturnValueForNode(node,
                 ".//ipsec:IKEv1Config/ipsec:Phase2SALifetime/dd:NumberSeconds");
            return new IKEvConfig()
            {
                PFS = ipSecPFSJson,
                ReplayDetection = replayDetectionVal,
                DHGroup = DHGroup,
                Phase1NegotiationMode = phase1NegotiationModeVal,
                EncryptionMethod = encriptionMethodList,
                AuthenticationMethod = AuthenticationMethodList,
                Phase1Authentication = Phase1AuthenticationJson,
                Phase1SALifetime = new PhaseSALifetime() { NumberSeconds = phase1SALifetimeNumberSecondsVal, NumberKilobytes = phase1SALifetimeNumberKilobytes },
                Phase2SALifetime = new PhaseSALifetime() { NumberSeconds = phase2SALifetimeNumberSecondsVal, NumberKilobytes = phase2SALifetimeNumberKilobytes }
            };

        }

        /// <summary>
        /// Method to framing Protocol Info to Ipsec templatesJson 
        /// </summary>
        /// <param name="node"></param>
        /// <returns>ProtocolInfo</returns>
        private ProtocolInfo FramingProtocolInfoJson(XmlNode node)
        {
            // Same reads as FramingProtocolInfoMco, returned as one object with list properties.
            // With no matching method elements, those lists are empty, not null.
            List<string> encriptionMethodList = new List<string>();
            List<string> AuthenticationMethodList = new List<string>();
            /*EncapsulationType*/
            string encapsulationTypeVal = ReturnValueForNode(node, ".//ipsec:ProtocolInfo/dd:EncapsulationType");
            /*CompressionMethod*/
            string compressionMethodVal = ReturnValueForNode(node, ".//ipsec:ProtocolInfo/dd:CompressionMethod");
            /*ProtocolType*/
            string protocolTypeVal = ReturnValueForNode(node, ".//ipsec:ProtocolInfo/dd:ProtocolType");
            /*EncryptionMethods*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:ProtocolInfo/dd:EncryptionMethod", ns))
            {
                string encryptionMethodVal = ((XmlNode)innerNode).InnerXml;
                encriptionMethodList.Add(encryptionMethodVal);
            }
            /*AuthenticationMethod*/
            foreach (var innerNode in node.SelectNodes(".//ipsec:ProtocolInfo/dd:AuthenticationMethod", ns))
            {
                string authenticationMethodVal = ((XmlNode)innerNode).InnerXml;
                AuthenticationMethodList.Add(authenticationMethodVal);
            }
            return new ProtocolInfo()
            {
                EncapsulationType = encapsulationTypeVal,
                CompressionMethod = compressionMethodVal,
                ProtocolType = protocolTypeVal,
                EncryptionMethod = encriptionMethodList,
                AuthenticationMethod = AuthenticationMethodList
            };

        }
        /// <summary>
        /// Method to framing ipSecTemplatesJson
        /// </summary>
        /// <returns>ipsecTemplatesMco</returns>
        private IList<IPsecTemplates> FrameIpsecTemplatesJson()
        {
            EapLog.MelteRoraryLog.Debug("started request in ipsecTemplates");
            // Each template node becomes one entry with its name, type, negotiation method,
            // ProtocolInfo and IKEv1Config. No IKEv2 data is read for the JSON form.
            List<IPsecTemplates> ipsecTemplateCollection = new List<IPsecTemplates>();
            foreach (XmlNode node in ipsecTemplatesValues)
            {
                string ipsecTemplateNameVal = ReturnValueForNode(node, ".//dd:IPsecTemplateName");
                string ipsecTemplateTypeVal = ReturnValueForNode(node, ".//dd:IPsecTemplateType");
                string NegotiationMethodVal = ReturnValueForNode(node, ".//dd:NegotiationMethod");
                IPsecTemplates ipsecTemplate = new IPsecTemplates()
                {
                    TemplateName = ipsecTemplateNameVal,
                    TemplateType = ipsecTemplateTypeVal,
                    NegotiationMethod = NegotiationMethodVal,
                    ProtocolInfo = FramingProtocolInfoJson(node),
                    IKEv1Config = FramingIKEvConfigJson(node)
                };
                ipsecTemplateCollection.Add(ipsecTemplate);
            }

            EapLog.MelteRoraryLog.Debug("completed request in ipsecTemplates");
            return ipsecTemplateCollection;
        }
        /// <summary>
        /// Method to framing serviceTemplateJson
        /// </summary>
        /// <returns>serviceTemplateMco</returns>
        private IPsecServiceTemplates FrameServiceTemplateJson()
        {
            // The JSON holds a single ServiceTemplate object, not a list, while the Mco form keeps
            // one child per template.
            EapLog.MelteRoraryLog.Debug("Started request in serviceTemplates");
            // Stays null when there are no service templates. When there are several, each pass
            // replaces the object, so only the last template remains.
            IPsecServiceTemplates serviceTemplateMco = null;
            foreach (XmlNode node in serviceTemplatesValue)
            {
                EapLog.MelteRoraryLog.Debug("Started request inside serviceTemplates");
                // Each template gets its own list, so it carries only its own ServiceIds.
                List<string> serviceId = new List<string>();
                string serviceTemplateNameVal = ReturnValueForNode(node, ".//dd:ServiceTemplateName");
                string serviceTemplateTypeVal = ReturnValueForNode(node, ".//dd:ServiceTemplateType");
                foreach (var nodevalue in node.SelectNodes(".//dd:ServiceId", ns))
                {
                    string serviceIdVal = ((XmlNode)nodevalue).InnerXml;
                    serviceId.Add(serviceIdVal);
                }
                serviceTemplateMco = new IPsecServiceTemplates()
                {
                    ServiceTemplate = new ServiceTemplate()
                    {
                        ServiceTemplateName = serviceTemplateNameVal,
                        ServiceTemplateType = serviceTemplateTypeVal,
                        ServiceId = serviceId
                    }
                };
            }
            EapLog.MelteRoraryLog.Debug("Completed request in serviceTemplates");
            return serviceTemplateMco;
        }

        /// <summary>
        /// Method to framing IpsecServicesJson
        /// </summary>
        /// <returns>ipSecServicesMco</returns>
        private IList<IPsecServices> FrameIPsecServicesJson()
        {
            EapLog.MelteRoraryLog.Debug("Started request in ipSecServices");
            // Every port field is filled whatever the range type. A port range lacking PortRange
            // still gets a PortRange object whose values are empty strings. ConfiguredBy, part of
            // the Mco form, is not read here.
            List<IPsecServices> ipSecServicesCollection = new List<IPsecServices>();
            foreach (XmlNode node in servicesValue)
            {
                EapLog.MelteRoraryLog.Debug("Started request inside ipSecServices");
                string serviceIdVal = ReturnValueForNode(node, ".//dd:ServiceId");
                string serviceNameVal = ReturnValueForNode(node, ".//dd:ServiceName");
                string serviceTypeVal = ReturnValueForNode(node, ".//dd:ServiceType");
                string serviceTransportTypeVal = ReturnValueForNode(node, ".//dd:ServiceTransportType");
                string serviceSendIpsecPortVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceSendPortRange/@RangeType");
                string serviceSendPortVal = ReturnValueForNode(node, ".//ipsec:ServiceSendPortRange/dd:Port");
                string serviceSendIpsecPortStartVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceSendPortRange/dd:PortRange/dd:PortStart");
                string serviceSendIpsecPortEndVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceSendPortRange/dd:PortRange/dd:PortEnd");
                //For ServiceRecvIpsecPort
                string serviceRecvIpsecPortTypeVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceRecvPortRange/@RangeType");
                string serviceRecvPortVal = ReturnValueForNode(node, ".//ipsec:ServiceRecvPortRange/dd:Port");
                string serviceRecvIpsecPortStartVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceRecvPortRange/dd:PortRange/dd:PortStart");
                string serviceRecvIpsecPortEndVal =
                        ReturnValueForNode(node, ".//ipsec:ServiceRecvPortRange/dd:PortRange/dd:PortEnd");
                IPsecServices ipsecServiceval = new IPsecServices()
                {
                    ServiceId = serviceIdVal,
                    ServiceName = serviceNameVal,
                    ServiceTransportType = serviceTransportTypeVal,
                    ServiceType = serviceTypeVal,
                    ServiceSendPortRange = new ServicePortRange()
                    {
                        RangeType = serviceSendIpsecPortVal,
                        PortRange = new PortRange()
                        {
                            PortStart = serviceSendIpsecPortStartVal,
                            PortEnd = serviceSendIpsecPortEndVal
                        },
                        Port = serviceSendPortVal
                    },
                    ServiceRecvPortRange =
                        new ServicePortRange()
                        {
                            RangeType = serviceRecvIpsecPortTypeVal,
                            Port = serviceRecvPortVal,
                            PortRange = new PortRange()
                            {
                                PortStart = serviceRecvIpsecPortStartVal,
                                PortEnd = serviceRecvIpsecPortEndVal
                            }
                        }
                };

                ipSecServicesCollection.Add(ipsecServiceval);

                /* End */
            }
            EapLog.MelteRoraryLog.Debug("Completed request in ipSecServices");
            return ipSecServicesCollection;
        }

        private IList<IPsecAddressTemplates> FrameAddressTemplateJson()
        {
            EapLog.MelteRoraryLog.Debug("Started request in addressTemplates");
            // Unlike AddChildMco, which keeps only the children that match the range type, each
            // address range here always carries IPAddress, IPAddressRange and IPAddressPrefix,
            // with empty strings for values the XML lacks.
            XmlNodeList addressTemplatesNodeList = addressTemplatesValue;
            List<IPsecAddressTemplates> addressTemplatesCollection = new List<IPsecAddressTemplates>();
            foreach (XmlNode node in addressTemplatesNodeList)
            {
                EapLog.MelteRoraryLog.Debug("Started request inside addressTemplate");
                /* 1. For AddressTemplateName */
                string addressTemplateNameVal = ReturnValueForNode(node, ".//dd:AddressTemplateName");
                /* 2. forAddressTemplateType */
                string addressTemplateTypeVal = ReturnValueForNode(node, ".//dd:AddressTemplateType");
                /* 3.LocalAddressRange */
                string localAddressRangeTypeVal = ReturnValueForNode(node, ".//ipsec:LocalAddressRange/@RangeType");
                string localIpAddressRangeStartVal =
                        ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddressRange/dd:IPAddressStart");
                string localIpRangePrefixVal =
                    ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddressPrefix/dd:IPAddress");
                string localTypeIpAddressVal =
                    ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddress");
                /* 3.3.2 PrefixVal*/
                string localTypePrefixVal =
                        ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddressPrefix/dd:Prefix");
                string localIpAddressRangeEndVal =
                        ReturnValueForNode(node, ".//ipsec:LocalAddressRange/dd:IPAddressRange/dd:IPAddressEnd");
                /*4.RemoteAddressRange/@RangeType*/
                string remoteAddressRangeTypeVal = ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/@RangeType");
                string remoteIpAddressRangeStartVal =
                        ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddressRange/dd:IPAddressStart");
                string remoteIpAddressRangeEndVal =
                        ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddressRange/dd:IPAddressEnd");
                string remoteTypeIpAddressVal =
                    ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddress");
                /* 4.2 PrefixVal*/
                string remoteTypeIpRangePrefixVal =
                    ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddressPrefix/dd:IPAddress");
                string remoteTypePrefixVal =
                        ReturnValueForNode(node, ".//ipsec:RemoteAddressRange/dd:IPAddressPrefix/dd:Prefix");
                if (localAddressRangeTypeVal.Equals("all"))
                {
                    localAddressRangeTypeVal = localIpAddressRangeEndVal.Equals("255.255.255.255") ? "ipv4_address_all" : "ipv6_address_all";
                }
                if (remoteAddressRangeTypeVal.Equals("all"))
                {
                    remoteAddressRangeTypeVal = remoteIpAddressRangeEndVal.Equals("255.255.255.255") ? "ipv4_address_all" : "ipv6_address_all";
                }
                IPAddressPrefix localIPAddressPrefix = new IPAddressPrefix()
                {
                    IPAddress = localIpRangePrefixVal,
                    Prefix = localTypePrefixVal
                };
                IPAddressPrefix remoteIPAddressPrefix = new IPAddressPrefix()
                {
                    IPAddress = remoteTypeIpRangePrefixVal,
                    Prefix = remoteTypePrefixVal
                };
                IPsecAddressTemplates addressTemplateval = new IPsecAddressTemplates()
                {
                    AddressTemplateName = addressTemplateNameVal,
                    AddressTemplateType = addressTemplateTypeVal,
                    LocalAddressRange = new AddressRange()
                    {
                        RangeType = localAddressRangeTypeVal,
                        IPAddress = localTypeIpAddressVal,
                        IPAddressRange = new IPAddressRange()
                        {
                            IpAddressStart = localIpAddressRangeStartVal,
                            IpAddressEnd = localIpAddressRangeEndVal
                        },
                        IPAddressPrefix = localIPAddressPrefix
                    },
                    RemoteAddressRange = new AddressRange()
                    {
                        RangeType = remoteAddressRangeTypeVal,
                        IPAddress = remoteTypeIpAddressVal,
                        IPAddressRange = new IPAddressRange()
                        {
                            IpAddressStart = remoteIpAddressRangeStartVal,
                            IpAddressEnd = remoteIpAddressRangeEndVal
                        },
                        IPAddressPrefix = remoteIPAddressPrefix
                    },
                };
                addressTemplatesCollection.Add(addressTemplateval);
            }
            EapLog.MelteRoraryLog.Debug("Completed request in addressTemplates");
            return addressTemplatesCollection;
        }

        /// <summary>
        /// Method to framing ipSecRulesJson
        /// </summary>
        /// <returns>ipSecRulesMco</returns>
        private IList<IPsecRules> FrameIPsecRulesJson()
        {
            EapLog.MelteRoraryLog.Debug("Started request in ipSecRules");
            List<IPsecRules> ipSecRulesCollection = new List<IPsecRules>();
            // Counter for custom rules, shared across the loop so numbering follows document
            // order.
            int ipSecRuleIndex = 0;
            foreach (XmlNode node in ipSecRulesValue)
            {
                EapLog.MelteRoraryLog.Debug("Started request inside ipSecRules");
                string ipSecTemplateNameVal = string.Empty;
                /* 1. For RulePrecedence */
                string rulePrecedenceVal = ReturnValueForNode(node, ".//dd:RulePrecedence");
                /* 2. forRuleStatus */
                string ruleStatusVal = ReturnValueForNode(node, ".//dd:RuleStatus");
                /* 3. RuleType*/
                string ruleTypeVal = ReturnValueForNode(node, ".//dd:RuleType");
                /* 5. forAddressTemplateName*/
                string addressTemplateNameVal = ReturnValueForNode(node, ".//dd:AddressTemplateName");
                /* 6. forServiceTemplateName*/
                string serviceTemplateNameVal = ReturnValueForNode(node, ".//dd:ServiceTemplateName");
                // Same precedence renumbering as FrameIPsecRulesMco, but stored as strings: custom
                // rules get 1, 2 and so on in document order, and every other rule gets 11.
                if (ruleTypeVal.Equals("custom"))
                {
                    ipSecRuleIndex++;
                    rulePrecedenceVal = ipSecRuleIndex.ToString();
                }
                else
                {
                    rulePrecedenceVal = "11";
                }
                /*4 forRuleAction/ActionType*/
                string ruleActionActionTypeVal = ReturnValueForNode(node, ".//ipsec:RuleAction/dd:ActionType");

                // IPsecTemplateName stays an empty string unless ActionType is exactly
                // ipsec_required, whereas the Mco form omits that child entirely.
                if (ruleActionActionTypeVal.Equals("ipsec_required"))
                {
                    /* 4. forIPsecTemplateName*/
                    ipSecTemplateNameVal = ReturnValueForNode(node, ".//ipsec:RuleAction/dd:IPsecTemplateName");
                }
                IPsecRules ipsecRulesval = new IPsecRules()
                {
                    RulePrecedence = rulePrecedenceVal,
                    RuleStatus = ruleStatusVal,
                    RuleType = ruleTypeVal,
                    ActionType = ruleActionActionTypeVal,
                    AddressTemplateName = addressTemplateNameVal,
                    ServiceTemplateName = serviceTemplateNameVal,
                    IPsecTemplateName = ipSecTemplateNameVal
                };
                ipSecRulesCollection.Add(ipsecRulesval);
                /* End */
            }
            // With no rule nodes the list is empty, so IPsecRules serializes as an empty array.
            return ipSecRulesCollection;
        }
        #endregion
    }
}
