/*
 * Turns an IPsec request into a single IpsecDetails Mco. For a Get it only forwards that Mco. For
 * a Set it builds an XML policy document and stores the document's text as the Mco's value. Set
 * input comes from a JSON string on the IpSecConfig Mco (deserialized into IPSec), from a nested
 * Mco tree on the IPSec Mco, or from both, and each section goes to a matching FrameNode method.
 * GenerateXmlTicket must run first, because every FrameNode method inserts under elements it keeps
 * in fields and anchors on them. Sibling order in the output comes from InsertAfter and
 * InsertBefore against those shared fields, so call order decides layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using static EapNetworkLib.EapLog;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using Newtonsoft.Json;
using static MelteRo.Steps.IPSecConfig;

namespace McoTranslation.CustomProcessors.IpsecFeatureJedi
{
    /// <summary>
    /// Request processor that replaces the IPSec and IpSecConfig Mcos of a request with one
    /// IpsecDetails Mco. The framing methods share one XmlDocument and a set of element fields, so
    /// the layout of one section depends on what earlier sections left in those fields.
    /// </summary>
    public class IpsecRequestProcessorForJedi : McoRequestProcessor
    {
        /// <summary>
        /// Target document for a Set. Every element below is created from it, because XmlNode
        /// insertion rejects nodes that belong to a different document.
        /// </summary>
        private XmlDocument doc = new XmlDocument();
        /// <summary>
        /// AccessControlPolicy element built by GenerateXmlTicket. It is the parent of
        /// PolicyStatus, PolicyRules, AddressTemplates, Services, ServiceTemplates and
        /// IPsecTemplates, and it stays null until that method runs.
        /// </summary>
        private XmlElement accessControlPolicy;
        /// <summary>
        /// PolicyRules container. FormRulesMcoValue appends one PolicyRule per rule, and
        /// FrameNodeforStatus uses this element as its InsertBefore anchor, so PolicyStatus lands
        /// just ahead of it.
        /// </summary>
        private XmlElement policyRules;
        /// <summary>
        /// Latest PolicyStatus element. Each FrameNodeforStatus call creates a new one, and only
        /// the last one is held here.
        /// </summary>
        private XmlElement policyStatus;
        /// <summary>
        /// AddressTemplates container from GenerateXmlTicket. Address templates are appended to it,
        /// and Services is inserted directly after it.
        /// </summary>
        private XmlElement addressTemplates;
        /// <summary>
        /// AddressTemplateType element of the template being built. FrameXmlNodeForAddressTemplates
        /// places each range node directly after it, so it must belong to the same template as the
        /// addressTemplate field when that method is called.
        /// </summary>
        private XmlElement addressTemplateType;
        /// <summary>
        /// AddressTemplate being built, reassigned for each template.
        /// FrameXmlNodeForAddressTemplates adds range nodes to whichever template this field holds
        /// at call time.
        /// </summary>
        private XmlElement addressTemplate;
        /// <summary>
        /// Services container, set by FrameNodeforIpsecServices. ServiceTemplates goes before it
        /// and IPsecTemplates after it. While it is null, InsertBefore appends at the end of
        /// AccessControlPolicy and InsertAfter puts the node first.
        /// </summary>
        private XmlElement services;
        /// <summary>
        /// Service being built, reassigned for each service. FrameXmlNodeForServices adds port
        /// range nodes to it.
        /// </summary>
        private XmlElement service;
        /// <summary>
        /// ServiceTransportType of the current service. FrameXmlNodeForServices places each port
        /// range node directly after it.
        /// </summary>
        private XmlElement serviceTransportType;
        /// <summary>
        /// ServiceTemplates container, created anew by each FrameNodeforIpsecServiceTemplates call.
        /// </summary>
        private XmlElement serviceTemplates;
        /// <summary>
        /// IPsecTemplates container, created anew by each FrameNodeforIpsecTemplates call. Each
        /// IPsecTemplate is appended to it.
        /// </summary>
        private XmlElement ipSecTemplates;
        /// <summary>
        /// Last ServiceTemplateName written by FormRulesMcoValue. It may belong to an earlier
        /// PolicyRule, so that method checks its ParentNode before using it as an anchor.
        /// </summary>
        private XmlElement serviceTemplateName;
        /// <summary>
        /// Last DHGroup element created in FrameNodeforIpsecTemplates, either under the pes element
        /// or directly under IKEv1Config. Later steps test its ParentNode before anchoring on it.
        /// </summary>
        private XmlElement pesDHGroup;
        /// <summary>
        /// Last AuthenticationMethod element created in FrameNodeforIpsecTemplates, under either
        /// ProtocolInfo or IKEv1Config. Phase1Authentication is inserted directly after it.
        /// </summary>
        private XmlElement authenticationMethod;
        /// <summary>
        /// Last BroadcastMulticastBypassService element created. FrameNodeForSpecificSettings
        /// places IKEv1Retries directly after it. When none was created, the field is null and
        /// Retries goes first in AdvancedPolicyOptions.
        /// </summary>
        private XmlElement broadcastMulticastBypassService;
        /// <summary>
        /// Last EncryptionMethod element created in FrameNodeforIpsecTemplates. The IKEv1Config
        /// AuthenticationMethod step anchors on it only when it is a child of the current
        /// IKEv1Config.
        /// </summary>
        public XmlElement encryptionMethod;
        /// <summary>
        /// AdvancedPolicyOptions container from GenerateXmlTicket. It holds FailsafeOption, the
        /// bypass entries, IKEv1Retries and IKEv1RetransmitInterval.
        /// </summary>
        private XmlElement advancedPolicyOptions;
        /// <summary>
        /// Last IPsec state value seen. It is written from the JSON object and then from the Mco
        /// tree, so the tree's value wins when both are present.
        /// </summary>
        string ipsecStateVal = string.Empty;
        /// <summary>
        /// Text of the request's MC version, captured at the start of a Set before any framing.
        /// </summary>
        private string mcVersion;
        /// <summary>
        /// The version as a decimal. FrameNodeforIpsecTemplates writes the pre-shared key
        /// Description element only when this is at least 4.0.
        /// </summary>
        private decimal compareTo;
        /// <summary>
        /// Passes the request and operation type to the base class. All document state is built
        /// later, in Process.
        /// </summary>
        public IpsecRequestProcessorForJedi(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Dispatches on operationType, adds the IpsecDetails Mco, then removes both source Mcos
        /// and returns true. Any exception is logged and gives false; the source Mcos then stay in
        /// the request, and a Set adds no IpsecDetails. For an operation type other than Get or
        /// Set, nothing is added, but the source Mcos are still removed and true is returned.
        /// </summary>
        public override bool Process(string mcoName)
        {
            string ipSecState;
            string ipSecAdvancedSettings;
            string ipSecSpecificSettings;
            string ipSecAddressTemplates;
            string ipSecRules;
            string ipSecServices;
            string ipSecServiceTemplates;
            string ipSecTemplates;
            // Only the first Mco with each exact name is used. Either lookup may return null, and
            // each path below checks for that.
            Mco mcoIPSec = McoRequest.mcos.FirstOrDefault(x => x.Name.Equals("IPSec"));
            // IpSecConfig carries the JSON form and IPSec carries the nested Mco form. A request
            // may hold both, and then both feed the same document.
            Mco mcoIpsecConfig = McoRequest.mcos.FirstOrDefault(x => x.Name.Equals("IpSecConfig"));
            try
            {
                MelteRoraryLog.Debug("Started request in IpsecRequestProcessorForJedi");

                //Capabilities
                ipSecState = "IPsecState";
                // These names are compared with ordinal, case-sensitive Equals against the
                // children of the IPSec Mco in the dispatch loop further down.
                ipSecRules = "IPsecRules";
                ipSecServices = "IPsecServices";
                ipSecServiceTemplates = "IPsecServiceTemplates";
                ipSecAddressTemplates = "IPsecAddressTemplates";
                ipSecTemplates = "IPsecTemplates";
                ipSecAdvancedSettings = "IPsecAdvancedSettings";
                ipSecSpecificSettings = "IPsecSpecificSettings";

                // IpsecDetails is taken from McoHelper's list for the EnterpriseMfp family, not
                // from the request, and it carries the result back. If the lookup returns null,
                // its first use throws and the general catch turns that into false.
                Mco mcoIpsecDetails = McoTranslation.Utility.McoHelper.GetMcos(McoCommonLib.MCObjectModel.MCFamily.EnterpriseMfp).FirstOrDefault(mco => mco.Name.Equals("IpsecDetails"));

                //For Get Request
                if (operationType == RequestOperationType.Get)
                {
                    MelteRoraryLog.Debug("Started with the GET operation request");

                    // For a Get the JSON is not read. The parameter value Get only marks that an
                    // IpSecConfig Mco was present.
                    if (mcoIpsecConfig != null)
                    {                        
                        mcoIpsecDetails.AddParameter("IPSecConfigurationValue", "Get");
                    }
                    
                    // Added whether or not an IpSecConfig Mco was present.
                    mcoRequest.AddMco(mcoIpsecDetails);
                }

                //For Set Operation     
                if (operationType == RequestOperationType.Set)
                {
                    MelteRoraryLog.Debug("Started with the SET operation request");

                    // The version text must parse as a decimal under the invariant culture. For
                    // example, "4.2" gives 4.2, while a text with two dots such as "4.2.1" throws
                    // FormatException, and the request ends in the general catch.
                    mcVersion = mcoRequest.MCInfo.Version.ToString();
                    compareTo = Convert.ToDecimal(mcVersion, CultureInfo.InvariantCulture);

                    // Must come before every FrameNode call. Those methods use
                    // accessControlPolicy, advancedPolicyOptions, policyRules and
                    // addressTemplates, which stay null until this runs.
                    GenerateXmlTicket();

                    if (mcoIpsecConfig != null)
                    {
                        // The raw JSON text is attached as the IPSecConfigurationValue parameter
                        // before it is parsed; only its length is logged.
                        string val = mcoIpsecConfig?.Value.ToString();
                        MelteRoraryLog.Debug("IPSecConfiguration.Value received, length: " + (val?.Length ?? 0));
                        mcoIpsecDetails.AddParameter("IPSecConfigurationValue", val);

                        // Malformed or ill-typed JSON raises JsonReaderException or
                        // JsonSerializationException, and each is caught below. A JSON null
                        // literal gives a null object, and every section is skipped.
                        IPSec ipsecConfig = JsonConvert.DeserializeObject<IPSec>(val);

                        if (ipsecConfig != null)
                        {
                            if (ipsecConfig?.IPsecState != null)
                            {
                                // Also kept in the ipsecStateVal field, where a state from the Mco
                                // tree later overwrites it.
                                ipsecStateVal = ipsecConfig?.IPsecState;
                                FrameNodeforStatus(ipsecStateVal);
                            }

                            // Advanced settings are framed before specific settings, so the bypass
                            // element that IKEv1Retries anchors on already exists.
                            if (ipsecConfig?.IPsecAdvancedSettings != null)
                            {
                                FrameNodeforIPsecAdvancedSettings(null, ipsecConfig?.IPsecAdvancedSettings);
                            }

                            if (ipsecConfig?.IPsecSpecificSettings != null)
                            {
                                FrameNodeForSpecificSettings(null, ipsecConfig?.IPsecSpecificSettings);
                            }

                            // Address templates and rules fill containers that GenerateXmlTicket
                            // already made, so their position relative to the later sections does
                            // not depend on call order.
                            if (ipsecConfig?.IPsecAddressTemplates != null)
                            {
                                FrameNodeforIPsecAddressTemplates(null, ipsecConfig?.IPsecAddressTemplates);
                            }

                            if (ipsecConfig?.IPsecRules != null)
                            {
                                FrameNodeforIpsecRules(null, ipsecConfig?.IPsecRules);
                            }

                            // Services must come before service templates and IPsec templates,
                            // because both anchor on the services field. Called earlier, their
                            // containers would land at the end and at the start of
                            // AccessControlPolicy instead of around Services.
                            if (ipsecConfig?.IPsecServices != null)
                            {
                                FrameNodeforIpsecServices(null, ipsecConfig?.IPsecServices);
                            }

                            if (ipsecConfig?.IPsecServiceTemplates != null)
                            {
                                FrameNodeforIpsecServiceTemplates(null, ipsecConfig?.IPsecServiceTemplates);
                            }

                            if (ipsecConfig?.IPsecTemplates != null)
                            {
                                FrameNodeforIpsecTemplates(null, ipsecConfig?.IPsecTemplates);
                            }
                        }
                    }


                    // The Mco tree path runs after the JSON path. With both inputs, a section can
                    // be framed twice: Services, ServiceTemplates, IPsecTemplates and PolicyStatus
                    // are then created again, and the fields point at the newer elements.
                    if (mcoIPSec != null)
                    {
                        // The children must be a List<Mco>. Any other value type makes the cast
                        // yield null, and the whole tree is skipped.
                        var config = mcoIPSec.Value as List<Mco>;
                        if (config != null)
                        {
                            // Here sections run in the order the children appear, unlike the fixed
                            // JSON order. The anchoring rules noted above, advanced before
                            // specific and services before both template kinds, therefore depend
                            // on that child order.
                            config.ToList().ForEach(mco =>
                            {
                                if (mco.Name.Equals(ipSecState))
                                {
                                    ipsecStateVal = mco.Value.ToString();
                                    FrameNodeforStatus(ipsecStateVal);
                                }
                                else if (mco.Name.Equals(ipSecAdvancedSettings))
                                {
                                    // Each section expects its own container type, and the as
                                    // casts yield null on a mismatch. A null collection means no
                                    // entries, but the Services, ServiceTemplates and
                                    // IPsecTemplates methods still add their empty containers.
                                    FrameNodeforIPsecAdvancedSettings(mco.Value as Collection<Mco>, null);
                                }
                                else if (mco.Name.Equals(ipSecSpecificSettings))
                                {
                                    FrameNodeForSpecificSettings(mco.Value as List<Mco>, null);
                                }
                                else if (mco.Name.Equals(ipSecAddressTemplates))
                                {
                                    FrameNodeforIPsecAddressTemplates(mco.Value as Collection<List<Mco>>, null);
                                }
                                else if (mco.Name.Equals(ipSecRules))
                                {
                                    FrameNodeforIpsecRules(mco.Value as Collection<List<Mco>>, null);
                                }
                                else if (mco.Name.Equals(ipSecServices))
                                {
                                    FrameNodeforIpsecServices(mco.Value as Collection<List<Mco>>, null);
                                }
                                else if (mco.Name.Equals(ipSecServiceTemplates))
                                {
                                    FrameNodeforIpsecServiceTemplates(mco.Value as Collection<Mco>, null);
                                }
                                else if (mco.Name.Equals(ipSecTemplates))
                                {
                                    FrameNodeforIpsecTemplates(mco.Value as Collection<List<Mco>>, null);
                                }
                            });
                        }
                    }

                    // Serializes the whole document to a string with the default XmlTextWriter
                    // settings, so the text has no indentation. It also has no XML declaration,
                    // because the document holds none.
                    StringWriter sw = new StringWriter();
                    XmlTextWriter tx = new XmlTextWriter(sw);
                    doc.WriteTo(tx);

                    // The XML text replaces any earlier value of the IpsecDetails Mco.
                    mcoIpsecDetails.Value = sw.ToString();
                    MelteRoraryLog.Debug("Final result in IpsecRequestProcessorForJedi generated, length: " + (mcoIpsecDetails?.Value?.ToString()?.Length ?? 0));
                    mcoRequest.AddMco(mcoIpsecDetails);
                }

                // Runs for Get and Set alike, so on success the request leaves with IpsecDetails
                // in place of IPSec and IpSecConfig.
                mcoRequest.mcos.Remove(mcoIPSec);
                mcoRequest.mcos.Remove(mcoIpsecConfig);
                MelteRoraryLog.Debug("Completed request in IpsecRequestProcessorForJedi");
                return true;
            }
            catch (JsonSerializationException jex)
            {
                // Both JSON handlers log the message and attach it to the IpSecConfig Mco as a
                // JsonException parameter, where later code can read it. Process then returns
                // false.
                string msg = string.Format("Error in Json Serialization for IpsecRequestProcessorForJedi", jex.InnerException != null ? jex.InnerException.Message : jex.Message);
                MelteRoraryLog.Error(msg);

                mcoIpsecConfig.AddParameter("JsonException", msg);
            }
            catch (JsonReaderException jex)
            {
                string msg = string.Format("Error while Deserializing the input to IPSec in IpsecRequestProcessorForJedi", jex.InnerException != null ? jex.InnerException.Message : jex.Message);
                MelteRoraryLog.Error(msg);

                mcoIpsecConfig.AddParameter("JsonException", msg);
            }
            catch (Exception ex)
            {
                // Any other failure is only logged. Examples are an anchor that is not a child of
                // the target node, a direct cast on a value of another type, or a null reference.
                MelteRoraryLog.Error("Exception occured in IpsecRequestProcessorForJedi message : " + ex?.Message?.ToString());
            }

            // Reached only when one of the catch blocks has run.
            return false;
        }       

        /// <summary>
        /// Writes IKEv1Retries and IKEv1RetransmitInterval into AdvancedPolicyOptions, from the
        /// JSON object or from a List of named Mcos. Retries goes directly after the bypass element
        /// held in the field, and RetransmitInterval goes directly after Retries.
        /// </summary>
        private void FrameNodeForSpecificSettings(List<Mco> subMcosLists, IPsecSpecificSettings ipsecSpecificSettings)
        {
            MelteRoraryLog.Debug("Started request for ipSecSpecificSettings");

            string retriesMco = "Retries";
            string retransmitIntervalMco = "RetransmitInterval";

            // Both elements are created once per call. A repeated name in the Mco list only
            // overwrites the text and inserts the same node again, and XmlNode moves an attached
            // node rather than copying it.
            XmlElement retries = doc.CreateElement("dd", "IKEv1Retries", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            XmlElement retransmitInterval = doc.CreateElement("dd", "IKEv1RetransmitInterval", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

            if (ipsecSpecificSettings != null)
            {               
                retries.InnerText = ipsecSpecificSettings.Retries;
                // Example: with AdvancedPolicyOptions holding FailsafeOption and one bypass entry,
                // the result is FailsafeOption, bypass, IKEv1Retries, IKEv1RetransmitInterval.
                // With no bypass entry the anchor is null, and Retries becomes the first child.
                advancedPolicyOptions.InsertAfter(retries, broadcastMulticastBypassService);

                retransmitInterval.InnerText = ipsecSpecificSettings.RetransmitInterval;
                advancedPolicyOptions.InsertAfter(retransmitInterval, retries);
            }

            if (subMcosLists != null)
            {
                subMcosLists.ToList().ForEach(mcoValue =>
                {
                    if (mcoValue.Name.Equals(retriesMco))
                    {
                        retries.InnerText = mcoValue.Value.ToString();
                        advancedPolicyOptions.InsertAfter(retries, broadcastMulticastBypassService);
                    }
                    else if (mcoValue.Name.Equals(retransmitIntervalMco))
                    {
                        retransmitInterval.InnerText = mcoValue.Value.ToString();
                        // RetransmitInterval anchors on Retries, so Retries must come first in the
                        // list. Otherwise the anchor is not yet a child, InsertAfter throws
                        // ArgumentException, and Process returns false.
                        advancedPolicyOptions.InsertAfter(retransmitInterval, retries);
                    }
                });
            }
            MelteRoraryLog.Debug("Completed request for ipSecSpecificSettings");
        }

        /// <summary>
        /// Writes FailsafeOption and any number of BroadcastMulticastBypassService entries into
        /// AdvancedPolicyOptions. FailsafeOption is appended, and each bypass entry goes directly
        /// after it. The entries therefore end up in reverse input order: the list A, B gives
        /// FailsafeOption, B, A.
        /// </summary>
        private void FrameNodeforIPsecAdvancedSettings(Collection<Mco> subMcosLists, IPsecAdvancedSettings ipsecAdvancedSettings)
        {
            MelteRoraryLog.Debug("Started request for ipSecAdvancedSettings");

            string failsafeOptionMco = "FailsafeOption";
            string broadcastMulticastBypassServiceMco = "BroadcastMulticastBypassService";
            // One FailsafeOption element per call. A second FailsafeOption entry overwrites the
            // text and moves the element to the end.
            XmlElement failsafeOption = doc.CreateElement("dd", failsafeOptionMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            
            if (ipsecAdvancedSettings != null)
            {
                failsafeOption.InnerText = ipsecAdvancedSettings.FailsafeOption;
                advancedPolicyOptions.AppendChild(failsafeOption);

                // The JSON bypass list must be non-null, because ToList is called on it directly.
                // A fresh element is made for each item and kept in the shared field, so after the
                // loop the field holds the last item's element.
                ipsecAdvancedSettings.BroadcastMulticastBypassService.ToList().ForEach(item =>
                {                    
                    broadcastMulticastBypassService = doc.CreateElement("dd", broadcastMulticastBypassServiceMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    broadcastMulticastBypassService.InnerText = item;
                    advancedPolicyOptions.InsertAfter(broadcastMulticastBypassService, failsafeOption);
                });
                
            }

            if (subMcosLists != null)
            {
                subMcosLists.ToList().ForEach(mcoValue =>
                {
                    if (mcoValue.Name.Equals(failsafeOptionMco))
                    {
                        failsafeOption.InnerText = mcoValue.Value.ToString();
                        advancedPolicyOptions.AppendChild(failsafeOption);
                    }
                    else if (mcoValue.Name.Equals(broadcastMulticastBypassServiceMco))
                    {
                        // In the Mco list, FailsafeOption must appear before any bypass entry,
                        // since each entry is inserted after it. Otherwise the anchor is not yet
                        // in AdvancedPolicyOptions and InsertAfter throws.
                        broadcastMulticastBypassService = doc.CreateElement("dd", broadcastMulticastBypassServiceMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                        broadcastMulticastBypassService.InnerText = mcoValue.Value.ToString();
                        advancedPolicyOptions.InsertAfter(broadcastMulticastBypassService, failsafeOption);
                    }
                });
            }
            MelteRoraryLog.Debug("Completed request for ipSecAdvancedSettings");
        }

        /// <summary>
        /// Builds the IPsecTemplates section: one IPsecTemplate per input entry, holding a name, a
        /// type, ProtocolInfo, IKEv1Config and NegotiationMethod, from the Mco tree or from the
        /// JSON list. Each template gets fresh local elements. The DHGroup, EncryptionMethod and
        /// AuthenticationMethod fields carry over between templates, so several anchors check
        /// ParentNode before use.
        /// </summary>
        private void FrameNodeforIpsecTemplates(Collection<List<Mco>> subMcosLists, IList<IPsecTemplates> ipsecTemplates)
        {
            MelteRoraryLog.Debug("Started request for ipSecTemplates");

            // Version threshold that compareTo must reach before the pre-shared key Description
            // element is written.
            decimal valueIn = 4.0M;
            string templateNameMco = "TemplateName";
            string templateTypeMco = "TemplateType";
            string negotiationMethodMco = "NegotiationMethod";

            string protocolInfoMco = "ProtocolInfo";
            string encapsulationTypeMco = "EncapsulationType";
            string encapsulationTypeMcoVal = string.Empty;

            string compressionMethodMco = "CompressionMethod";
            string protocolTypeMco = "ProtocolType";

            string encryptionMethodMco = "EncryptionMethod";
            string authenticationMethodMco = "AuthenticationMethod";
            string keyEncodingTypeMco = "KeyEncodingType";
            string tunnelPeerAddressesMco = "TunnelPeerAddresses";
            string localAddressMco = "LocalAddress";
            string remoteAddressMco = "RemoteAddress";

            string iKEv1ConfigMco = "IKEv1Config";
            string pesMco = "PFS";
            string pesFlagsMco = "PFSFlags";
            string pesDHGroupMco = "DHGroup";

            string replayDetectionMco = "ReplayDetection";
            string phase1NegotiationModeMco = "Phase1NegotiationMode";

            string phase1AuthenticationMco = "Phase1Authentication";

            string authenticationTypeMco = "AuthenticationType";
            string preSharedKeyMco = "PreSharedKey";
            string preSharedKeyTypeMco = "PreSharedKeyType";

            string phase1SALifetimeMco = "Phase1SALifetime";
            string phase2SALifetimeMco = "Phase2SALifetime";
            string numberSecondsMco = "NumberSeconds";
            string numberKilobytesMco = "NumberKilobytes";

            // The container goes directly after Services. If FrameNodeforIpsecServices has not
            // run, the anchor is null and IPsecTemplates becomes the first child of
            // AccessControlPolicy.
            ipSecTemplates = doc.CreateElement("ipsec", "IPsecTemplates", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            accessControlPolicy.InsertAfter(ipSecTemplates, services);

            if (subMcosLists != null)
            {
                // Each entry is one template given as a List of named Mcos, handled in list order.
                // An element used as an anchor must therefore appear in the list before the
                // element placed after it.
                subMcosLists.ToList().ForEach(mcoValue =>
                {
                    // Elements are made fresh for each template, so building one template never
                    // moves nodes out of the previous one.
                    XmlElement templateName = doc.CreateElement("dd", "IPsecTemplateName", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement templateType = doc.CreateElement("dd", "IPsecTemplateType", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement negotiationMethod = doc.CreateElement("dd", negotiationMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement protocolInfo = doc.CreateElement("ipsec", "ProtocolInfo", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement encapsulationType = doc.CreateElement("dd", encapsulationTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement compressionMethod = doc.CreateElement("dd", compressionMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement protocolType = doc.CreateElement("dd", protocolTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement tunnelPeerAddresses = doc.CreateElement("dd", tunnelPeerAddressesMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement localAddress = doc.CreateElement("dd", localAddressMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement remoteAddress = doc.CreateElement("dd", remoteAddressMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement iKEv1Config = doc.CreateElement("ipsec", iKEv1ConfigMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement pes = doc.CreateElement("ipsec", pesMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement pesFlags = doc.CreateElement("dd", pesFlagsMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement replayDetection = doc.CreateElement("dd", replayDetectionMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement phase1NegotiationMode = doc.CreateElement("dd", phase1NegotiationModeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement phase1Authentication = doc.CreateElement("ipsec", phase1AuthenticationMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement phase1SALifetime = doc.CreateElement("ipsec", phase1SALifetimeMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement phase2SALifetime = doc.CreateElement("ipsec", phase2SALifetimeMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");

                    XmlElement authenticationType = doc.CreateElement("dd", authenticationTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement preSharedKey = doc.CreateElement("dd", preSharedKeyMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement preSharedKeyType = doc.CreateElement("dd", preSharedKeyTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement numberSeconds = doc.CreateElement("dd", numberSecondsMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement numberKilobytes = doc.CreateElement("dd", numberKilobytesMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement ipSecTemplate = doc.CreateElement("ipsec", "IPsecTemplate", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    // The template is attached before any of its children, so even an empty entry
                    // produces an empty IPsecTemplate.
                    ipSecTemplates.AppendChild(ipSecTemplate);

                    mcoValue.ForEach(mco =>
                    {
                        if (mco.Name.Equals(templateNameMco))
                        {
                            templateName.InnerText = mco.Value.ToString();
                            ipSecTemplate.AppendChild(templateName);
                        }
                        else if (mco.Name.Equals(templateTypeMco))
                        {
                            templateType.InnerText = mco.Value.ToString();
                            // TemplateType anchors on TemplateName, so TemplateName must come
                            // first in the list.
                            ipSecTemplate.InsertAfter(templateType, templateName);
                        }
                        else if (mco.Name.Equals(protocolInfoMco))
                        {
                            // ProtocolInfo follows TemplateType, and its value must be a
                            // Collection<Mco>, because the direct cast throws InvalidCastException
                            // on any other type.
                            ipSecTemplate.InsertAfter(protocolInfo, templateType);
                            ((Collection<Mco>)mco.Value).ToList().ForEach(config =>
                            {
                                if (config.Name.Equals(encapsulationTypeMco))
                                {
                                    // EncapsulationType is appended, then CompressionMethod and
                                    // ProtocolType each chain after the one before. These three
                                    // must arrive in that order, or an anchor is missing and
                                    // InsertAfter throws.
                                    encapsulationType.InnerText = config.Value.ToString();
                                    encapsulationTypeMcoVal = config.Value.ToString();
                                    protocolInfo.AppendChild(encapsulationType);

                                }
                                else if (config.Name.Equals(compressionMethodMco))
                                {
                                    compressionMethod.InnerText = config.Value.ToString();
                                    protocolInfo.InsertAfter(compressionMethod, encapsulationType);
                                }
                                else if (config.Name.Equals(protocolTypeMco))
                                {
                                    protocolType.InnerText = config.Value.ToString();
                                    protocolInfo.InsertAfter(protocolType, compressionMethod);
                                }
                                else if (config.Name.Equals(encryptionMethodMco))
                                {
                                    // The encryptionMethod and authenticationMethod fields are
                                    // reassigned on each match.
                                    encryptionMethod = doc.CreateElement("dd", encryptionMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                    encryptionMethod.InnerText = config.Value.ToString();
                                    // Each new entry goes directly after ProtocolType, so several
                                    // encryption entries come out in reverse input order.
                                    protocolInfo.InsertAfter(encryptionMethod, protocolType);
                                }
                                else if (config.Name.Equals(authenticationMethodMco))
                                {
                                    authenticationMethod = doc.CreateElement("dd", authenticationMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                    authenticationMethod.InnerText = config.Value.ToString();
                                    // Appended, so it follows every encryption entry of this
                                    // ProtocolInfo.
                                    protocolInfo.AppendChild(authenticationMethod);
                                }
                            }
                            );
                        }
                        else if (mco.Name.Equals(negotiationMethodMco))
                        {
                            negotiationMethod.InnerText = mco.Value.ToString();
                            // NegotiationMethod and IKEv1Config both go directly after
                            // ProtocolInfo, so the one handled later comes first. For example,
                            // IKEv1Config followed by NegotiationMethod in the list gives
                            // ProtocolInfo, NegotiationMethod, IKEv1Config.
                            ipSecTemplate.InsertAfter(negotiationMethod, protocolInfo);
                        }
                        else if (mco.Name.Equals(iKEv1ConfigMco))
                        {
                            // IKEv1Config is filled from a Collection<Mco>. Its children chain off
                            // one another as anchors, so the input order has to follow the element
                            // order built below.
                            ipSecTemplate.InsertAfter(iKEv1Config, protocolInfo);
                            ((Collection<Mco>)mco.Value).ToList().ForEach(config =>
                            {
                                if (config.Name.Equals(replayDetectionMco))
                                {
                                    replayDetection.InnerText = config.Value.ToString();
                                    // If no PFS entry has filled pes yet, pes is attached with an
                                    // empty PFSFlags so ReplayDetection has an anchor. A later PFS
                                    // entry appends pes again, which moves it to the end of
                                    // IKEv1Config.
                                    if (!pes.HasChildNodes)
                                    {
                                        iKEv1Config.AppendChild(pes);
                                        pes.AppendChild(pesFlags);
                                    }
                                    iKEv1Config.InsertAfter(replayDetection, pes);
                                }
                                else if (config.Name.Equals(pesDHGroupMco))
                                {
                                    // DHGroup is anchored after ReplayDetection and reassigns the
                                    // shared pesDHGroup field. Phase1NegotiationMode then anchors
                                    // on that same node when it is a child of this IKEv1Config,
                                    // and otherwise goes after its last child.
                                    pesDHGroup = doc.CreateElement("dd", pesDHGroupMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                    pesDHGroup.InnerText = config.Value.ToString();
                                    iKEv1Config.InsertAfter(pesDHGroup, replayDetection);
                                }
                                else if (config.Name.Equals(phase1NegotiationModeMco))
                                {
                                    // When pesDHGroup is null, InsertAfter with a null anchor puts
                                    // Phase1NegotiationMode first in IKEv1Config.
                                    phase1NegotiationMode.InnerText = config.Value.ToString();
                                    iKEv1Config.InsertAfter(phase1NegotiationMode, pesDHGroup == null || pesDHGroup.ParentNode == iKEv1Config ? pesDHGroup : iKEv1Config.LastChild);
                                }
                                else if (config.Name.Equals(encryptionMethodMco))
                                {
                                    encryptionMethod = doc.CreateElement("dd", encryptionMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                    encryptionMethod.InnerText = config.Value.ToString();
                                    // EncryptionMethod needs Phase1NegotiationMode already in
                                    // IKEv1Config, and several entries come out in reverse order.
                                    iKEv1Config.InsertAfter(encryptionMethod, phase1NegotiationMode);
                                }
                                else if (config.Name.Equals(authenticationMethodMco))
                                {
                                    authenticationMethod = doc.CreateElement("dd", authenticationMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                    authenticationMethod.InnerText = config.Value.ToString();
                                    // Falls back to Phase1NegotiationMode when the shared
                                    // encryptionMethod field still holds an entry under
                                    // ProtocolInfo or from an earlier template, because anchoring
                                    // on a node outside IKEv1Config would throw.
                                    iKEv1Config.InsertAfter(authenticationMethod, encryptionMethod != null && encryptionMethod.ParentNode == iKEv1Config ? encryptionMethod : phase1NegotiationMode);
                                }
                                else if (config.Name.Equals(phase1AuthenticationMco))
                                {
                                    // The shared authenticationMethod field must be null or a
                                    // child of this IKEv1Config here. When it is null,
                                    // Phase1Authentication becomes the first child.
                                    iKEv1Config.InsertAfter(phase1Authentication, authenticationMethod);
                                    ((List<Mco>)config.Value).ForEach(phase1Val =>
                                    {
                                        if (phase1Val.Name.Equals(authenticationTypeMco))
                                        {
                                            authenticationType.InnerText = phase1Val.Value.ToString();
                                            phase1Authentication.AppendChild(authenticationType);
                                        }

                                        // This test runs for every entry, and the type text stays
                                        // empty until AuthenticationType is seen.
                                        // AuthenticationType must come first for the certificates
                                        // value to suppress the pre-shared key.
                                        if (!authenticationType.InnerText.Equals("certificates"))
                                        {
                                            if (phase1Val.Name.Equals(preSharedKeyMco))
                                            {
                                                preSharedKey.InnerText = phase1Val.Value.ToString();
                                                phase1Authentication.InsertAfter(preSharedKey, authenticationType);
                                            }

                                            // The Description element depends on the version
                                            // parsed in Process: 3.9 skips it, while 4.0 and 4.2
                                            // write it.
                                            if (compareTo >= valueIn)
                                            {
                                                if (phase1Val.Name.Equals(preSharedKeyTypeMco))
                                                {
                                                    string keyEncodingType = string.Empty;
                                                    string authMethod = string.Empty;
                                                    foreach (var item in ((List<Mco>)phase1Val.Value))
                                                    {
                                                        if (item.Name.Equals(keyEncodingTypeMco))
                                                        {
                                                            keyEncodingType = item.Value.ToString();
                                                        }
                                                        else if (item.Name.Equals(authenticationMethodMco))
                                                        {
                                                            authMethod = item.Value.ToString();
                                                        }
                                                    }

                                                    XmlElement preSharedKeyXml = doc.CreateElement("dd", "Description", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                                                    // Description text: ascii with none gives BINARY,
                                                    // ascii with SHA1, SHA256 or SHA512 gives that name,
                                                    // and hex gives HEX whatever the method. Any other
                                                    // pairing writes no Description. The element goes
                                                    // after PreSharedKey, which must already be present.
                                                    if (keyEncodingType.Equals("ascii") && authMethod.Equals("none"))
                                                    {
                                                        preSharedKeyXml.InnerText = "BINARY";
                                                        phase1Authentication.InsertAfter(preSharedKeyXml, preSharedKey);
                                                    }
                                                    else if (keyEncodingType.Equals("ascii") && new string[] { "SHA1", "SHA256", "SHA512" }.Contains(authMethod))
                                                    {
                                                        preSharedKeyXml.InnerText = authMethod;
                                                        phase1Authentication.InsertAfter(preSharedKeyXml, preSharedKey);
                                                    }
                                                    else if (keyEncodingType.Equals("hex"))
                                                    {
                                                        preSharedKeyXml.InnerText = "HEX";
                                                        phase1Authentication.InsertAfter(preSharedKeyXml, preSharedKey);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    );
                                }
                                else if (config.Name.Equals(phase1SALifetimeMco))
                                {
                                    // A separate NumberSeconds for phase 1, so that phase 2 can
                                    // use the per-template one and the two lifetimes never share a
                                    // node.
                                    XmlElement numberSeconds1 = doc.CreateElement("dd", numberSecondsMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                    // Anchors on Phase1Authentication, which must already be in
                                    // IKEv1Config or InsertAfter throws.
                                    iKEv1Config.InsertAfter(phase1SALifetime, phase1Authentication);

                                    ((List<Mco>)config.Value).ForEach(phase1SAVal =>
                                    {
                                        if (phase1SAVal.Name.Equals(numberSecondsMco))
                                        {
                                            numberSeconds1.InnerText = phase1SAVal.Value.ToString();
                                            phase1SALifetime.AppendChild(numberSeconds1);
                                        }

                                        if (phase1SAVal.Name.Equals(numberKilobytesMco))
                                        {
                                            string numberKbytesVal = phase1SAVal.Value.ToString();
                                            // An empty kilobytes value leaves the element text
                                            // empty, but the element is still written after
                                            // NumberSeconds, which must come before it in the
                                            // list.
                                            if (!numberKbytesVal.Equals(string.Empty) && !string.IsNullOrEmpty(numberKbytesVal))
                                            {
                                                numberKilobytes.InnerText = numberKbytesVal;
                                            }

                                            phase1SALifetime.InsertAfter(numberKilobytes, numberSeconds1);
                                        }
                                    }
                                    );
                                }
                                else if (config.Name.Equals(phase2SALifetimeMco))
                                {
                                    // Phase2SALifetime follows Phase1SALifetime, which must
                                    // already be attached.
                                    iKEv1Config.InsertAfter(phase2SALifetime, phase1SALifetime);
                                    ((List<Mco>)config.Value).ForEach(phase2SAVal =>
                                    {
                                        if (phase2SAVal.Name.Equals(numberSecondsMco))
                                        {
                                            numberSeconds.InnerText = phase2SAVal.Value.ToString();
                                            phase2SALifetime.AppendChild(numberSeconds);
                                        }

                                        if (phase2SAVal.Name.Equals(numberKilobytesMco))
                                        {
                                            // A new kilobytes element for each entry, placed after
                                            // this lifetime's NumberSeconds.
                                            XmlElement numberKilobytesVal = doc.CreateElement("dd", numberKilobytesMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                            string numberKbytesVal = phase2SAVal.Value.ToString();
                                            if (!numberKbytesVal.Equals(string.Empty) && !string.IsNullOrEmpty(numberKbytesVal))
                                            {
                                                numberKilobytesVal.InnerText = numberKbytesVal;
                                            }

                                            phase2SALifetime.InsertAfter(numberKilobytesVal, numberSeconds);
                                        }
                                    }
                                 );
                                }
                                else if (config.Name.Equals(pesMco))
                                {
                                    // PFS is appended at the end of IKEv1Config, moving pes if
                                    // ReplayDetection already attached it. The value must be a
                                    // Collection<Mco>, because a null cast result makes the
                                    // foreach throw.
                                    Collection<Mco> pesCollection = config.Value as Collection<Mco>;
                                    iKEv1Config.AppendChild(pes);
                                    foreach (Mco item in pesCollection)
                                    {
                                        if (item.Name.Equals(pesFlagsMco))
                                        {
                                            pesFlags.InnerText = item.Value.ToString();
                                            pes.AppendChild(pesFlags);
                                        }
                                        else if (item.Name.Equals(pesDHGroupMco))
                                        {
                                            // A DHGroup of none writes no DHGroup and clears the
                                            // PFSFlags text. Any other value adds a DHGroup after
                                            // PFSFlags and stores it in the shared pesDHGroup
                                            // field, whose parent is then pes rather than
                                            // IKEv1Config.
                                            if (!item.Value.ToString().Equals("none"))
                                            {
                                                pesDHGroup = doc.CreateElement("dd", pesDHGroupMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                                pesDHGroup.InnerText = item.Value.ToString();
                                                pes.InsertAfter(pesDHGroup, pesFlags);
                                            }
                                            else
                                            {
                                                pesFlags.InnerText = "";
                                            }
                                        }
                                    }
                                }
                            });
                        }
                    });
                });
            }

            // The JSON path builds the same structure, but with a fixed order of steps instead of
            // input order. Absent optional parts are skipped by null checks rather than by the
            // order of names.
            if (ipsecTemplates != null)
            {
                ipsecTemplates.ToList().ForEach(item =>
                {
                    XmlElement templateName = doc.CreateElement("dd", "IPsecTemplateName", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement templateType = doc.CreateElement("dd", "IPsecTemplateType", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement negotiationMethod = doc.CreateElement("dd", negotiationMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement protocolInfo = doc.CreateElement("ipsec", "ProtocolInfo", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement encapsulationType = doc.CreateElement("dd", encapsulationTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement compressionMethod = doc.CreateElement("dd", compressionMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement protocolType = doc.CreateElement("dd", protocolTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement tunnelPeerAddresses = doc.CreateElement("dd", tunnelPeerAddressesMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement localAddress = doc.CreateElement("dd", localAddressMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement remoteAddress = doc.CreateElement("dd", remoteAddressMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement iKEv1Config = doc.CreateElement("ipsec", iKEv1ConfigMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement pes = doc.CreateElement("ipsec", pesMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement pesFlags = doc.CreateElement("dd", pesFlagsMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement replayDetection = doc.CreateElement("dd", replayDetectionMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement phase1NegotiationMode = doc.CreateElement("dd", phase1NegotiationModeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement phase1Authentication = doc.CreateElement("ipsec", phase1AuthenticationMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement phase1SALifetime = doc.CreateElement("ipsec", phase1SALifetimeMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    XmlElement phase2SALifetime = doc.CreateElement("ipsec", phase2SALifetimeMco, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");

                    XmlElement authenticationType = doc.CreateElement("dd", authenticationTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement preSharedKey = doc.CreateElement("dd", preSharedKeyMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement preSharedKeyType = doc.CreateElement("dd", preSharedKeyTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement numberSeconds = doc.CreateElement("dd", numberSecondsMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement numberKilobytes = doc.CreateElement("dd", numberKilobytesMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                    XmlElement ipSecTemplate = doc.CreateElement("ipsec", "IPsecTemplate", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
                    ipSecTemplates.AppendChild(ipSecTemplate);

                    // TemplateName and TemplateType are always written, even when they are null in
                    // the JSON.
                    templateName.InnerText = item.TemplateName;
                    ipSecTemplate.AppendChild(templateName);

                    templateType.InnerText = item.TemplateType;
                    ipSecTemplate.InsertAfter(templateType, templateName);

                    if (item.ProtocolInfo != null)
                    {
                        ipSecTemplate.InsertAfter(protocolInfo, templateType);

                        encapsulationType.InnerText = item.ProtocolInfo.EncapsulationType;
                        encapsulationTypeMcoVal = item.ProtocolInfo.EncapsulationType;
                        protocolInfo.AppendChild(encapsulationType);

                        compressionMethod.InnerText = item.ProtocolInfo.CompressionMethod;
                        protocolInfo.InsertAfter(compressionMethod, encapsulationType);

                        protocolType.InnerText = item.ProtocolInfo.ProtocolType;
                        protocolInfo.InsertAfter(protocolType, compressionMethod);

                        if (item.ProtocolInfo.EncryptionMethod != null)
                        {
                            item.ProtocolInfo.EncryptionMethod.ToList().ForEach(method =>
                            {
                                encryptionMethod = doc.CreateElement("dd", encryptionMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                encryptionMethod.InnerText = method;
                                // Each encryption entry goes directly after ProtocolType, so E1,
                                // E2 in the input gives ProtocolType, E2, E1.
                                protocolInfo.InsertAfter(encryptionMethod, protocolType);
                            });
                        }

                        if (item.ProtocolInfo.AuthenticationMethod != null)
                        {
                            // The anchor is captured once, before the loop. With E2, E1 already
                            // placed, the anchor is E1, and A1, A2 in the input gives E1, A2, A1.
                            XmlNode authAnchor = protocolInfo.LastChild;
                            item.ProtocolInfo.AuthenticationMethod.ToList().ForEach(method =>
                            {
                                authenticationMethod = doc.CreateElement("dd", authenticationMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                authenticationMethod.InnerText = method;
                                // Authentication methods anchor on the last child of this
                                // ProtocolInfo as it stood before them, which places them after
                                // every encryption entry.
                                protocolInfo.InsertAfter(authenticationMethod, authAnchor);
                            });
                        }
                    }

                    negotiationMethod.InnerText = item.NegotiationMethod;
                    // NegotiationMethod anchors on ProtocolInfo. A template whose ProtocolInfo is
                    // null leaves protocolInfo unattached, and this InsertAfter throws.
                    ipSecTemplate.InsertAfter(negotiationMethod, protocolInfo);

                    if (item.IKEv1Config != null)
                    {
                        // IKEv1Config also goes directly after ProtocolInfo, so the final order is
                        // ProtocolInfo, IKEv1Config, NegotiationMethod.
                        ipSecTemplate.InsertAfter(iKEv1Config, protocolInfo);

                        if (item.IKEv1Config.PFS != null)
                        {
                            // pes is attached first, and PFSFlags is written even when it is null
                            // in the JSON.
                            iKEv1Config.AppendChild(pes);
                            pesFlags.InnerText = item.IKEv1Config.PFS.PFSFlags;
                            pes.AppendChild(pesFlags);

                            if (item.IKEv1Config.PFS.DHGroup != null)
                            {
                                item.IKEv1Config.PFS.DHGroup.ToList().ForEach(group =>
                                {
                                    // Same rule as the Mco path: none clears the PFSFlags text
                                    // instead of adding a DHGroup. Several groups are placed
                                    // directly after PFSFlags in reverse order.
                                    if (!group.Equals("none"))
                                    {
                                        pesDHGroup = doc.CreateElement("dd", pesDHGroupMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                        pesDHGroup.InnerText = group;
                                        pes.InsertAfter(pesDHGroup, pesFlags);
                                    }
                                    else
                                    {
                                        pesFlags.InnerText = "";
                                    }
                                });
                            }
                        }

                        if (item.IKEv1Config.ReplayDetection != null)
                        {
                            replayDetection.InnerText = item.IKEv1Config.ReplayDetection;
                            // Without a PFS section pes has no children, so it is attached with an
                            // empty PFSFlags to give ReplayDetection its anchor.
                            if (!pes.HasChildNodes)
                            {
                                iKEv1Config.AppendChild(pes);
                                pes.AppendChild(pesFlags);
                            }

                            iKEv1Config.InsertAfter(replayDetection, pes);
                        }

                        if (item.IKEv1Config.DHGroup != null)
                        {
                            // When no DHGroup list is present, the field keeps its value from an
                            // earlier template or PFS step. Such a node is not a child of this
                            // IKEv1Config, so Phase1NegotiationMode then goes after its last child.
                            item.IKEv1Config.DHGroup.ToList().ForEach(group =>
                            {
                                pesDHGroup = doc.CreateElement("dd", pesDHGroupMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                pesDHGroup.InnerText = group;
                                // Each group needs ReplayDetection attached. A template with a
                                // DHGroup list but no ReplayDetection makes this InsertAfter
                                // throw.
                                iKEv1Config.InsertAfter(pesDHGroup, replayDetection);
                            });
                        }

                        phase1NegotiationMode.InnerText = item.IKEv1Config.Phase1NegotiationMode;
                        // A null anchor puts the element first in IKEv1Config. A DHGroup outside
                        // this IKEv1Config is not used as the anchor.
                        iKEv1Config.InsertAfter(phase1NegotiationMode, pesDHGroup == null || pesDHGroup.ParentNode == iKEv1Config ? pesDHGroup : iKEv1Config.LastChild);

                        if (item.IKEv1Config.EncryptionMethod != null)
                        {
                            item.IKEv1Config.EncryptionMethod.ToList().ForEach(method =>
                            {
                                encryptionMethod = doc.CreateElement("dd", encryptionMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                encryptionMethod.InnerText = method;
                                // Reverse order again, because each entry lands directly after
                                // Phase1NegotiationMode.
                                iKEv1Config.InsertAfter(encryptionMethod, phase1NegotiationMode);
                            });
                        }

                        if (item.IKEv1Config.AuthenticationMethod != null)
                        {
                            item.IKEv1Config.AuthenticationMethod.ToList().ForEach(method =>
                            {
                                authenticationMethod = doc.CreateElement("dd", authenticationMethodMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                authenticationMethod.InnerText = method;
                                // Checked against the current IKEv1Config because the field may
                                // still hold an entry from ProtocolInfo or from an earlier
                                // template.
                                iKEv1Config.InsertAfter(authenticationMethod, encryptionMethod != null && encryptionMethod.ParentNode == iKEv1Config ? encryptionMethod : phase1NegotiationMode);
                            });
                        }

                        if (item.IKEv1Config.Phase1Authentication != null)
                        {
                            // Needs the authenticationMethod field to be null or a child of this
                            // IKEv1Config, otherwise InsertAfter throws.
                            iKEv1Config.InsertAfter(phase1Authentication, authenticationMethod);
                            authenticationType.InnerText = item.IKEv1Config.Phase1Authentication.AuthenticationType;
                            phase1Authentication.AppendChild(authenticationType);

                            // With AuthenticationType certificates, neither PreSharedKey nor
                            // Description is written.
                            if (!authenticationType.InnerText.Equals("certificates"))
                            {
                                preSharedKey.InnerText = item.IKEv1Config.Phase1Authentication.PreSharedKey;
                                phase1Authentication.InsertAfter(preSharedKey, authenticationType);

                                // When PreSharedKeyType is absent, no Description element is
                                // written.
                                if (compareTo >= valueIn && item.IKEv1Config.Phase1Authentication.PreSharedKeyType != null)
                                {
                                    string keyEncodingType = string.Empty;
                                    string authenticationMethodVal = string.Empty;

                                    keyEncodingType = item.IKEv1Config.Phase1Authentication.PreSharedKeyType.KeyEncodingType;
                                    authenticationMethodVal = item.IKEv1Config.Phase1Authentication.PreSharedKeyType.AuthenticationMethod;

                                    XmlElement preSharedKeyTypeVal = doc.CreateElement("dd", "Description", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                                    // Same mapping as the Mco path. KeyEncodingType and
                                    // AuthenticationMethod must be non-null here, because Equals
                                    // is called on them directly.
                                    if (keyEncodingType.Equals("ascii") && authenticationMethodVal.Equals("none"))
                                    {
                                        preSharedKeyTypeVal.InnerText = "BINARY";
                                        phase1Authentication.InsertAfter(preSharedKeyTypeVal, preSharedKey);

                                    }
                                    else if (keyEncodingType.Equals("ascii") && new string[] { "SHA1", "SHA256", "SHA512" }.Contains(authenticationMethodVal))
                                    {
                                        preSharedKeyTypeVal.InnerText = authenticationMethodVal;
                                        phase1Authentication.InsertAfter(preSharedKeyTypeVal, preSharedKey);

                                    }
                                    else if (keyEncodingType.Equals("hex"))
                                    {
                                        preSharedKeyTypeVal.InnerText = "HEX";
                                        phase1Authentication.InsertAfter(preSharedKeyTypeVal, preSharedKey);
                                    }
                                }
                            }
                        }

                        if (item.IKEv1Config.Phase1SALifetime != null)
                        {
                            // A separate phase 1 NumberSeconds, so that phase 2 keeps using the
                            // per-template element.
                            XmlElement numberSeconds1 = doc.CreateElement("dd", numberSecondsMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                            iKEv1Config.InsertAfter(phase1SALifetime, phase1Authentication);
                            if (item.IKEv1Config.Phase1SALifetime.NumberSeconds != null)
                            {
                                numberSeconds1.InnerText = item.IKEv1Config.Phase1SALifetime.NumberSeconds;
                                phase1SALifetime.AppendChild(numberSeconds1);
                            }

                            if (item.IKEv1Config.Phase1SALifetime.NumberKilobytes != null)
                            {
                                string numberKbytesVal = item.IKEv1Config.Phase1SALifetime.NumberKilobytes;
                                if (!numberKbytesVal.Equals(string.Empty) && !string.IsNullOrEmpty(numberKbytesVal))
                                {
                                    numberKilobytes.InnerText = numberKbytesVal;
                                }

                                // If NumberSeconds is null, numberSeconds1 was never attached and
                                // this InsertAfter throws. An empty kilobytes value still writes
                                // an empty element.
                                phase1SALifetime.InsertAfter(numberKilobytes, numberSeconds1);
                            }
                        }

                        if (item.IKEv1Config.Phase2SALifetime != null)
                        {
                            // Phase2SALifetime anchors on Phase1SALifetime, so a template with
                            // phase 2 but no phase 1 lifetime throws here.
                            iKEv1Config.InsertAfter(phase2SALifetime, phase1SALifetime);
                            if (item.IKEv1Config.Phase2SALifetime.NumberSeconds != null)
                            {
                                numberSeconds.InnerText = item.IKEv1Config.Phase2SALifetime.NumberSeconds;
                                phase2SALifetime.AppendChild(numberSeconds);
                            }

                            if (item.IKEv1Config.Phase2SALifetime.NumberKilobytes != null)
                            {
                                XmlElement numberKilobytesVal = doc.CreateElement("dd", numberKilobytesMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                                string numberKbytesVal = item.IKEv1Config.Phase2SALifetime.NumberKilobytes;
                                if (!numberKbytesVal.Equals(string.Empty) && !string.IsNullOrEmpty(numberKbytesVal))
                                {
                                    numberKilobytesVal.InnerText = numberKbytesVal;
                                }

                                // Placed after this template's phase 2 NumberSeconds, which must
                                // be attached first.
                                phase2SALifetime.InsertAfter(numberKilobytesVal, numberSeconds);
                            }
                        }
                    }
                });
            }
            MelteRoraryLog.Debug("Completed request for ipSecTemplates");
        }

        /// <summary>
        /// Builds ServiceTemplates, where each ServiceTemplate holds a name, a type and its service
        /// ids. The Mco path makes one template per entry. The JSON object holds a single
        /// ServiceTemplate, so that path adds exactly one.
        /// </summary>
        private void FrameNodeforIpsecServiceTemplates(Collection<Mco> subMcosLists, IPsecServiceTemplates ipsecServiceTemplates)
        {
            MelteRoraryLog.Debug("Started request for ipSecServiceTemplates");

            string serviceTemplateNameMco = "ServiceTemplateName";
            string serviceTemplateNameMcoVal = string.Empty;
            string serviceTemplateTypeMco = "ServiceTemplateType";
            string serviceTemplateTypeMcoVal = string.Empty;
            string serviceIdMco = "ServiceId";

            serviceTemplates = doc.CreateElement("ipsec", "ServiceTemplates", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            // Placed before Services. While the services field is still null, InsertBefore appends
            // the container at the end of AccessControlPolicy.
            accessControlPolicy.InsertBefore(serviceTemplates, services);

            if (subMcosLists != null)
            {
                // Each entry's Value must be a Collection<Mco>, because the direct cast throws on
                // any other type.
                subMcosLists.ToList().ForEach(mcoValue =>
                {
                    XmlElement templateName = doc.CreateElement("dd", serviceTemplateNameMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement templateType = doc.CreateElement("dd", serviceTemplateTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    XmlElement serviceTemplate = doc.CreateElement("ipsec", "ServiceTemplate", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");

                    serviceTemplates.AppendChild(serviceTemplate);

                    ((Collection<Mco>)mcoValue.Value).ToList().ForEach(mco =>
                    {
                        if (mco.Name.Equals(serviceTemplateNameMco))
                        {
                            serviceTemplateNameMcoVal = mco.Value.ToString();

                            templateName.InnerText = serviceTemplateNameMcoVal;
                            serviceTemplate.AppendChild(templateName);
                        }
                        else if (mco.Name.Equals(serviceTemplateTypeMco))
                        {
                            serviceTemplateTypeMcoVal = mco.Value.ToString();
                            templateType.InnerText = serviceTemplateTypeMcoVal;
                            // The type anchors on the name, and each ServiceId anchors on the
                            // type. The name must therefore come before the type, and the type
                            // before any id.
                            serviceTemplate.InsertAfter(templateType, templateName);
                        }
                        else if (mco.Name.Equals(serviceIdMco))
                        {
                            XmlElement serviceId = doc.CreateElement("dd", serviceIdMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                            serviceId.InnerText = mco.Value.ToString();
                            // Ids land directly after the type in reverse order: X then Y gives
                            // type, Y, X.
                            serviceTemplate.InsertAfter(serviceId, templateType);
                        }
                    });
                });
            }

            if (ipsecServiceTemplates != null)
            {
                XmlElement templateName = doc.CreateElement("dd", serviceTemplateNameMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                XmlElement serviceTemplateType = doc.CreateElement("dd", serviceTemplateTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                XmlElement serviceTemplate = doc.CreateElement("ipsec", "ServiceTemplate", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");


                serviceTemplates.AppendChild(serviceTemplate);
                // ServiceTemplate must be non-null here. Its name and type are written even when
                // they are null.
                serviceTemplateNameMcoVal = ipsecServiceTemplates.ServiceTemplate.ServiceTemplateName;
                templateName.InnerText = serviceTemplateNameMcoVal;
                serviceTemplate.AppendChild(templateName);
                serviceTemplateTypeMcoVal = ipsecServiceTemplates.ServiceTemplate.ServiceTemplateType;
                serviceTemplateType.InnerText = serviceTemplateTypeMcoVal;
                serviceTemplate.InsertAfter(serviceTemplateType, templateName);

                // The ServiceId list must be non-null, and ids come out reversed as in the Mco
                // path.
                ipsecServiceTemplates.ServiceTemplate.ServiceId.ToList().ForEach(id =>
                {
                    XmlElement serviceId = doc.CreateElement("dd", serviceIdMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serviceId.InnerText = id;
                    serviceTemplate.InsertAfter(serviceId, serviceTemplateType);
                });
            }
            MelteRoraryLog.Debug("Completed request for ipSecServiceTemplates");
        }

        /// <summary>
        /// Builds Services. Each Service gets ServiceId, ServiceName, ServiceType and
        /// ServiceTransportType, then one node per send or receive port range from
        /// FrameXmlNodeForServices. That method works on the service and serviceTransportType
        /// fields, so it is called while they still hold the current service.
        /// </summary>
        private void FrameNodeforIpsecServices(Collection<List<Mco>> subMcosLists, IList<IPsecServices> ipsecServices)
        {
            MelteRoraryLog.Debug("Started request for ipSecServices");
            // Locals shared by every service and port range in this call. Each one is overwritten
            // only when its field appears in the input.
            string rangeType = string.Empty;
            string port = string.Empty;
            string serviceIDMco = "ServiceId";
            string serviceIDMcoVal = string.Empty;
            string serviceNameMco = "ServiceName";
            string serviceNameMcoVal = string.Empty;
            string serviceTypeMco = "ServiceType";
            string serviceTypeMcoVal = string.Empty;
            string serviceTransportTypeMco = "ServiceTransportType";
            string serviceTransportTypeMcoVal = string.Empty;
            string serviceSendPortRange = "ServiceSendPortRange";
            string serviceRecvPortRange = "ServiceRecvPortRange";
            string ipAddressStartVal = "";
            string ipAddressEndVal = "";

            services = doc.CreateElement("ipsec", "Services", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");

            // Services goes directly after AddressTemplates, which GenerateXmlTicket always
            // creates.
            accessControlPolicy.InsertAfter(services, addressTemplates);

            if (subMcosLists != null)
            {
                subMcosLists.ToList().ForEach(mco =>
                {
                    service = doc.CreateElement("ipsec", "Service", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");

                    services.AppendChild(service);
                    // The first pass collects the four scalar fields in any order, so the elements
                    // below always come out in the same fixed order.
                    mco.ForEach(x =>
                    {
                        if (x.Name.Equals(serviceIDMco))
                            serviceIDMcoVal = x.Value.ToString();
                        else if (x.Name.Equals(serviceNameMco))
                            serviceNameMcoVal = x.Value.ToString();
                        else if (x.Name.Equals(serviceTypeMco))
                            serviceTypeMcoVal = x.Value.ToString();
                        else if (x.Name.Equals(serviceTransportTypeMco))
                            serviceTransportTypeMcoVal = x.Value.ToString();
                    });

                    XmlElement serviceID = doc.CreateElement("dd", serviceIDMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serviceID.InnerText = serviceIDMcoVal;
                    service.AppendChild(serviceID);

                    XmlElement serviceName = doc.CreateElement("dd", serviceNameMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serviceName.InnerText = serviceNameMcoVal;
                    service.InsertAfter(serviceName, serviceID);

                    XmlElement serType = doc.CreateElement("dd", serviceTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serType.InnerText = serviceTypeMcoVal;
                    service.InsertAfter(serType, serviceName);

                    serviceTransportType = doc.CreateElement("dd", serviceTransportTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serviceTransportType.InnerText = serviceTransportTypeMcoVal;
                    service.InsertAfter(serviceTransportType, serType);

                    
                    // The second pass writes port ranges, each placed directly after
                    // ServiceTransportType. A send range followed by a receive range gives
                    // ServiceTransportType, ServiceRecvPortRange, ServiceSendPortRange.
                    mco.ForEach(x =>
                    {

                        if (x.Name.Equals(serviceSendPortRange) || x.Name.Equals(serviceRecvPortRange))
                        {
                            string nodeName = x.Name.ToString();
                            // Inside a range, RangeType and Port are scalars. Any other child is
                            // read as a List<Mco>, where PortStart sets the start and every other
                            // name sets the end.
                            foreach (var item in ((List<Mco>)x.Value))
                            {
                                if (item.Name.Equals("RangeType"))
                                {
                                    rangeType = item.Value.ToString();
                                }
                                else if (item.Name.Equals("Port"))
                                {
                                    port = item.Value.ToString();
                                }
                                else
                                {
                                    foreach (var val in ((List<Mco>)item.Value))
                                    {
                                        if (val.Name.Equals("PortStart"))
                                            ipAddressStartVal = val.Value.ToString();
                                        else
                                            ipAddressEndVal = val.Value.ToString();
                                    }
                                }                                
                            }
                            FrameXmlNodeForServices(port, x, rangeType, nodeName, ipAddressStartVal, ipAddressEndVal, doc);
                        }
                    });
                });
            }

            if (ipsecServices != null)
            {
                // The JSON path mirrors the Mco path. Port and PortRange values are copied only
                // when present.
                ipsecServices.ToList().ForEach(item =>
                {
                    service = doc.CreateElement("ipsec", "Service", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");

                    services.AppendChild(service);

                    serviceIDMcoVal = item.ServiceId;
                    serviceNameMcoVal = item.ServiceName;
                    serviceTypeMcoVal = item.ServiceType;
                    serviceTransportTypeMcoVal = item.ServiceTransportType;

                    XmlElement serviceID = doc.CreateElement("dd", serviceIDMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serviceID.InnerText = serviceIDMcoVal;
                    service.AppendChild(serviceID);

                    XmlElement serviceName = doc.CreateElement("dd", serviceNameMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serviceName.InnerText = serviceNameMcoVal;
                    service.InsertAfter(serviceName, serviceID);

                    XmlElement serType = doc.CreateElement("dd", serviceTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serType.InnerText = serviceTypeMcoVal;
                    service.InsertAfter(serType, serviceName);

                    serviceTransportType = doc.CreateElement("dd", serviceTransportTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    serviceTransportType.InnerText = serviceTransportTypeMcoVal;
                    service.InsertAfter(serviceTransportType, serType);

                    if (item.ServiceSendPortRange != null)
                    {
                        string nodeName = serviceSendPortRange;

                        rangeType = item.ServiceSendPortRange.RangeType;
                        if (item.ServiceSendPortRange.Port != null)
                        {
                            port = item.ServiceSendPortRange.Port;
                        }
                        if (item.ServiceSendPortRange.PortRange != null)
                        {
                            ipAddressStartVal = item.ServiceSendPortRange.PortRange.PortStart;
                            ipAddressEndVal = item.ServiceSendPortRange.PortRange.PortEnd;
                        }

                        FrameXmlNodeForServices(port, null, rangeType, nodeName, ipAddressStartVal, ipAddressEndVal, doc);
                    }

                    if (item.ServiceRecvPortRange != null)
                    {
                        string nodeName = serviceRecvPortRange;

                        rangeType = item.ServiceRecvPortRange.RangeType;
                        if (item.ServiceRecvPortRange.Port != null)
                        {
                            port = item.ServiceRecvPortRange.Port;
                        }
                        if (item.ServiceRecvPortRange.PortRange != null)
                        {
                            ipAddressStartVal = item.ServiceRecvPortRange.PortRange.PortStart;
                            ipAddressEndVal = item.ServiceRecvPortRange.PortRange.PortEnd;
                        }

                        FrameXmlNodeForServices(port, null, rangeType, nodeName, ipAddressStartVal, ipAddressEndVal, doc);
                    }
                });
            }
            MelteRoraryLog.Debug("Completed request for ipSecServices");
        }

        /// <summary>
        /// Appends one AddressTemplate per entry to AddressTemplates with its name and type, then
        /// one range node per local or remote range through FrameXmlNodeForAddressTemplates. The
        /// two All IP Addresses display names become all_0 and all_1. FrameNodeforIpsecRules
        /// applies the same rewrite, so rule references match template names.
        /// </summary>
        private void FrameNodeforIPsecAddressTemplates(Collection<List<Mco>> subMcosLists, IList<IPsecAddressTemplates> ipsecAddressTemplates)
        {
            MelteRoraryLog.Debug("Started request for ipSecAddressTemplates");

            string rangeType = "";
            string ipAddress = string.Empty;
            string addressTemplateNameMco = "AddressTemplateName";
            string addressTemplateTypeMco = "AddressTemplateType";
            string addressTemplateNameMcoVal = string.Empty;
            string addressTemplateTypeMcoVal = string.Empty;

            string remoteAddressRange = "RemoteAddressRange";
            string localAddressRange = "LocalAddressRange";
            string ipAddressStartVal = "";
            string ipAddressEndVal = "";

            if (subMcosLists != null)
            {
                subMcosLists.ToList().ForEach(mco =>
                {
                    // The first pass takes the name and type from anywhere in the list, so both
                    // are written before any range.
                    mco.ForEach(x =>
                    {
                        if (x.Name.Equals(addressTemplateNameMco))
                        {
                            addressTemplateNameMcoVal = x.Value.ToString();
                            if (addressTemplateNameMcoVal.Equals("All IP Addresses(All IPv4)"))
                            {
                                addressTemplateNameMcoVal = "all_0";
                            }
                            else if (addressTemplateNameMcoVal.Equals("All IP Addresses(All IPv6)"))
                            {
                                addressTemplateNameMcoVal = "all_1";
                            }
                        }
                        else if (x.Name.Equals(addressTemplateTypeMco))
                            addressTemplateTypeMcoVal = x.Value.ToString();
                    });

                    // The template and its type element go into the shared fields that
                    // FrameXmlNodeForAddressTemplates anchors on.
                    addressTemplate = doc.CreateElement("ipsec", "AddressTemplate", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");

                    addressTemplates.AppendChild(addressTemplate);

                    XmlElement addressName = doc.CreateElement("dd", addressTemplateNameMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    addressName.InnerText = addressTemplateNameMcoVal;
                    addressTemplate.AppendChild(addressName);

                    addressTemplateType = doc.CreateElement("dd", addressTemplateTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    addressTemplateType.InnerText = addressTemplateTypeMcoVal;
                    addressTemplate.InsertAfter(addressTemplateType, addressName);                    

                    // Each range node goes directly after AddressTemplateType, so a local range
                    // followed by a remote one gives type, RemoteAddressRange, LocalAddressRange.
                    mco.ForEach(x =>
                    {
                        if (x.Name.Equals(localAddressRange) || x.Name.Equals(remoteAddressRange))
                        {
                            string nodeName = x.Name.ToString();
                            foreach (var item in ((List<Mco>)x.Value))
                            {
                                if (item.Name.Equals("RangeType"))
                                {
                                    rangeType = item.Value.ToString();
                                    // ipv6_address_all becomes ipv6_address_range and
                                    // ipv4_address_all becomes all. Other range types pass through
                                    // unchanged.
                                    if (rangeType.Equals("ipv6_address_all"))
                                    {
                                        rangeType = "ipv6_address_range";
                                    }
                                    else if (rangeType.Equals("ipv4_address_all"))
                                    {
                                        rangeType = "all";
                                    }
                                }
                                else if (item.Name.Equals("IPAddress"))
                                {
                                    ipAddress = item.Value.ToString();
                                }
                                else if (item.Name.Equals("IPAddressPrefix"))
                                {
                                    // In a prefix, IPAddress sets the start value and any other
                                    // name sets the end value, which
                                    // FrameXmlNodeForAddressTemplates writes as Prefix.
                                    foreach (var elem in ((List<Mco>)item.Value))
                                    {
                                        if (elem.Name.Equals("IPAddress"))
                                            ipAddressStartVal = elem.Value.ToString();
                                        else
                                            ipAddressEndVal = elem.Value.ToString();
                                    }
                                }
                                else
                                {
                                    // Any other child is read as a range: IpAddressStart sets the
                                    // start and any other name sets the end.
                                    foreach (var val in ((List<Mco>)item.Value))
                                    {
                                        if (val.Name.Equals("IpAddressStart"))
                                            ipAddressStartVal = val.Value.ToString();
                                        else
                                            ipAddressEndVal = val.Value.ToString();
                                    }
                                }                               
                            }

                            FrameXmlNodeForAddressTemplates(x, rangeType, nodeName, ipAddress, ipAddressStartVal, ipAddressEndVal, doc);
                        }
                    });
                });
            }

            if (ipsecAddressTemplates != null)
            {
                // On the JSON path, AddressTemplateName and each RangeType must be non-null,
                // because Equals is called on them directly.
                ipsecAddressTemplates.ToList().ForEach(template =>
                {
                    addressTemplateNameMcoVal = template.AddressTemplateName;
                    if (addressTemplateNameMcoVal.Equals("All IP Addresses(All IPv4)"))
                    {
                        addressTemplateNameMcoVal = "all_0";
                    }
                    else if (addressTemplateNameMcoVal.Equals("All IP Addresses(All IPv6)"))
                    {
                        addressTemplateNameMcoVal = "all_1";
                    }
                   
                    addressTemplateTypeMcoVal = template.AddressTemplateType;
                    addressTemplate = doc.CreateElement("ipsec", "AddressTemplate", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");

                    addressTemplates.AppendChild(addressTemplate);

                    XmlElement addressName = doc.CreateElement("dd", addressTemplateNameMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    addressName.InnerText = addressTemplateNameMcoVal;
                    addressTemplate.AppendChild(addressName);

                    addressTemplateType = doc.CreateElement("dd", addressTemplateTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    addressTemplateType.InnerText = addressTemplateTypeMcoVal;
                    addressTemplate.InsertAfter(addressTemplateType, addressName);

                    if (template.LocalAddressRange != null)
                    {
                        string nodeName = localAddressRange;

                        rangeType = template.LocalAddressRange.RangeType;
                        if (rangeType.Equals("ipv6_address_all"))
                        {
                            rangeType = "ipv6_address_range";
                        }
                        else if (rangeType.Equals("ipv4_address_all"))
                        {
                            rangeType = "all";
                        }

                        if (template.LocalAddressRange.IPAddress != null)
                        {
                            ipAddress = template.LocalAddressRange.IPAddress;
                        }                        
                        if (template.LocalAddressRange.IPAddressPrefix != null)
                        {
                            ipAddressStartVal = template.LocalAddressRange.IPAddressPrefix.IPAddress;
                            ipAddressEndVal = template.LocalAddressRange.IPAddressPrefix.Prefix;
                        }
                        // If both IPAddressPrefix and IPAddressRange are present, the range values
                        // are read last and win.
                        if (template.LocalAddressRange.IPAddressRange != null)
                        {
                            ipAddressStartVal = template.LocalAddressRange.IPAddressRange.IpAddressStart;
                            ipAddressEndVal = template.LocalAddressRange.IPAddressRange.IpAddressEnd;
                        }

                        FrameXmlNodeForAddressTemplates(null, rangeType, nodeName, ipAddress, ipAddressStartVal, ipAddressEndVal, doc);
                    }
                    if (template.RemoteAddressRange != null)
                    {
                        string nodeName = remoteAddressRange;

                        rangeType = template.RemoteAddressRange.RangeType;
                        if (rangeType.Equals("ipv6_address_all"))
                        {
                            rangeType = "ipv6_address_range";
                        }
                        else if (rangeType.Equals("ipv4_address_all"))
                        {
                            rangeType = "all";
                        }

                        if (template.RemoteAddressRange.IPAddress != null)
                        {
                            ipAddress = template.RemoteAddressRange.IPAddress;
                        }
                        if (template.RemoteAddressRange.IPAddressPrefix != null)
                        {
                            ipAddressStartVal = template.RemoteAddressRange.IPAddressPrefix.IPAddress;
                            ipAddressEndVal = template.RemoteAddressRange.IPAddressPrefix.Prefix;
                        }
                        if (template.RemoteAddressRange.IPAddressRange != null)
                        {
                            ipAddressStartVal = template.RemoteAddressRange.IPAddressRange.IpAddressStart;
                            ipAddressEndVal = template.RemoteAddressRange.IPAddressRange.IpAddressEnd;
                        }

                        FrameXmlNodeForAddressTemplates(null, rangeType, nodeName, ipAddress, ipAddressStartVal, ipAddressEndVal, doc);
                    }


                });
            }

            MelteRoraryLog.Debug("Completed request for ipSecAddressTemplates");
        }

        /// <summary>
        /// Writes one port range node under the current service, directly after its
        /// ServiceTransportType, with RangeType as an attribute. single_port writes Port, all_ports
        /// and none write no child, and every other type writes PortRange with PortStart and
        /// PortEnd when their values are non-empty.
        /// </summary>
        private void FrameXmlNodeForServices(string port, Mco x, string rangeType, string nodeName, string ipAddressStartVal, string ipAddressEndVal, XmlDocument doc)
        {
            // port_none is written as none, and the none check below then skips any child.
            if (rangeType.Equals("port_none"))
            {
                rangeType = "none";
            }

            XmlElement nodeElement = doc.CreateElement("ipsec", nodeName, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            nodeElement.SetAttribute("RangeType", rangeType);
            service.InsertAfter(nodeElement, serviceTransportType);

            if (rangeType.Equals("single_port"))
            {
                XmlElement portElement = doc.CreateElement("dd", "Port", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                portElement.InnerText = port;
                nodeElement.AppendChild(portElement);
            }
            else if (!rangeType.Equals("all_ports") && !rangeType.Equals("none"))
            {
                XmlElement portRange = doc.CreateElement("dd", "PortRange", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                nodeElement.AppendChild(portRange);

                XmlElement portStart = doc.CreateElement("dd", "PortStart", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                // PortEnd is placed after PortStart, so a range with an end but no start makes
                // InsertAfter throw, since PortStart was never attached.
                if (!string.IsNullOrEmpty(ipAddressStartVal) && !ipAddressStartVal.Equals(string.Empty))
                {
                    portStart.InnerText = ipAddressStartVal;
                    portRange.AppendChild(portStart);
                }
                
                if (!string.IsNullOrEmpty(ipAddressEndVal) && !ipAddressEndVal.Equals(string.Empty))
                {
                    XmlElement portEnd = doc.CreateElement("dd", "PortEnd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                    portEnd.InnerText = ipAddressEndVal;
                    portRange.InsertAfter(portEnd, portStart);
                }  
            }
        }

        /// <summary>
        /// Writes one address range node under the current addressTemplate, directly after
        /// addressTemplateType. ipv4_address or ipv6_address writes IPAddress. Any type containing
        /// prefix writes IPAddressPrefix with IPAddress and Prefix. Every other type writes
        /// IPAddressRange with a start and an end.
        /// </summary>
        private void FrameXmlNodeForAddressTemplates(Mco x, string rangeType, string nodeName, string ipAddressVal, string ipAddressStartVal, string ipAddressEndVal, XmlDocument doc)
        {
            // A start value of exactly FE80:: forces ipv6_address_range whatever type was passed,
            // so such an entry always takes the IPAddressRange branch.
            if(ipAddressStartVal.Equals("FE80::"))
            {
                rangeType = "ipv6_address_range";
            }

            XmlElement nodeElement = doc.CreateElement("ipsec", nodeName, "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            nodeElement.SetAttribute("RangeType", rangeType);
            addressTemplate.InsertAfter(nodeElement, addressTemplateType);

            if (rangeType.Equals("ipv4_address") || rangeType.Equals("ipv6_address"))
            {
                XmlElement ipAddress = doc.CreateElement("dd", "IPAddress", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                ipAddress.InnerText = ipAddressVal;
                nodeElement.AppendChild(ipAddress);
            }
            else if (rangeType.Contains("prefix"))
            {
                XmlElement ipAddressRange = doc.CreateElement("dd", "IPAddressPrefix", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                nodeElement.AppendChild(ipAddressRange);

                XmlElement ipAddressStart = doc.CreateElement("dd", "IPAddress", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                ipAddressStart.InnerText = ipAddressStartVal;
                ipAddressRange.AppendChild(ipAddressStart);

                XmlElement ipAddressEnd = doc.CreateElement("dd", "Prefix", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                ipAddressEnd.InnerText = ipAddressEndVal;
                ipAddressRange.InsertAfter(ipAddressEnd, ipAddressStart);
            }
            else
            {
                // For example, all, which comes from ipv4_address_all, matches neither test above
                // and writes an IPAddressRange from the start and end values last set.
                XmlElement ipAddressRange = doc.CreateElement("dd", "IPAddressRange", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                nodeElement.AppendChild(ipAddressRange);

                XmlElement ipAddressStart = doc.CreateElement("dd", "IPAddressStart", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                ipAddressStart.InnerText = ipAddressStartVal;
                ipAddressRange.AppendChild(ipAddressStart);

                XmlElement ipAddressEnd = doc.CreateElement("dd", "IPAddressEnd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                ipAddressEnd.InnerText = ipAddressEndVal;
                ipAddressRange.InsertAfter(ipAddressEnd, ipAddressStart);
            }

            // Only the Mco path passes x. Its value becomes the whole document's XML as it stands
            // at this moment, not just this range node.
            if (x != null)
            {
                x.Value = doc.InnerXml;
            }
        }

        /// <summary>
        /// Reads each rule's fields from the Mco tree or the JSON list and passes them to
        /// FormRulesMcoValue, which appends one PolicyRule per rule. Values are collected into
        /// locals first, so rule fields may arrive in any order.
        /// </summary>
        private void FrameNodeforIpsecRules(Collection<List<Mco>> subMcosLists, IList<IPsecRules> ipsecRules)
        {
            MelteRoraryLog.Debug("Started request for ipSecRules");

            string actionTypeMco = "ActionType";
            string ruleTypeMco = "RuleType";
            string serviceTemplateNameMco = "ServiceTemplateName";
            string serviceTemplateNameVal = string.Empty;
            string rulePrecedenceMco = "RulePrecedence";
            string rulePrecedenceMcoVal = string.Empty;
            string addressTemplateNameMco = "AddressTemplateName";
            string addressTemplateNameVal = string.Empty;
            string actionTypeNodeVal = string.Empty;
            string ruleTypeMcoVal = string.Empty;
            string ruleStatusMco = "RuleStatus";
            string ruleStatusVal = string.Empty;
            string ipsecTemplateNameMco = "IPsecTemplateName";
            string ipsecTemplateNameMcoVal = string.Empty;

            if (subMcosLists != null)
            {
                subMcosLists.ToList().ForEach(mco =>
                {
                    mco.ForEach(x =>
                    {
                        if (x.Name.Equals(actionTypeMco))
                            actionTypeNodeVal = x.Value.ToString();
                        else if (x.Name.Equals(ruleTypeMco))
                            ruleTypeMcoVal = x.Value.ToString();
                        else if (x.Name.Equals(ipsecTemplateNameMco))
                            ipsecTemplateNameMcoVal = x.Value.ToString();
                        else if (x.Name.Equals(ruleStatusMco))
                            ruleStatusVal = x.Value.ToString();
                        else if (x.Name.Equals(rulePrecedenceMco))
                        {
                            rulePrecedenceMcoVal = x.Value.ToString();
                        }
                        else if (x.Name.Equals(serviceTemplateNameMco))
                        {
                            serviceTemplateNameVal = x.Value.ToString();
                        }
                        else if (x.Name.Equals(addressTemplateNameMco))
                        {
                            addressTemplateNameVal = x.Value.ToString();
                            // Same display-name rewrite as in the address templates, so the rule
                            // names the template the way it was written there.
                            if (addressTemplateNameVal.Equals("All IP Addresses(All IPv4)"))
                            {
                                addressTemplateNameVal = "all_0";
                            }
                            else if (addressTemplateNameVal.Equals("All IP Addresses(All IPv6)"))
                            {
                                addressTemplateNameVal = "all_1";
                            }
                        }
                    });

                    FormRulesMcoValue(ruleTypeMcoVal, actionTypeMco, serviceTemplateNameMco, serviceTemplateNameVal, addressTemplateNameMco, addressTemplateNameVal, actionTypeNodeVal, ruleStatusMco, ruleStatusVal, rulePrecedenceMcoVal, ipsecTemplateNameMcoVal);
                });
            }

            if (ipsecRules != null)
            {
                ipsecRules.ToList().ForEach(rules =>
                {
                    actionTypeNodeVal = rules.ActionType;
                    ruleTypeMcoVal = rules.RuleType;
                    ipsecTemplateNameMcoVal = rules.IPsecTemplateName;
                    ruleStatusVal = rules.RuleStatus;
                    rulePrecedenceMcoVal = rules.RulePrecedence;
                    serviceTemplateNameVal = rules.ServiceTemplateName;
                    // A missing address template name becomes empty, and FormRulesMcoValue writes
                    // no AddressTemplateName element for it.
                    addressTemplateNameVal = rules.AddressTemplateName ?? string.Empty;
                    if (addressTemplateNameVal.Equals("All IP Addresses(All IPv4)"))
                    {
                        addressTemplateNameVal = "all_0";
                    }
                    else if (addressTemplateNameVal.Equals("All IP Addresses(All IPv6)"))
                    {
                        addressTemplateNameVal = "all_1";
                    }

                    FormRulesMcoValue(ruleTypeMcoVal, actionTypeMco, serviceTemplateNameMco, serviceTemplateNameVal, addressTemplateNameMco, addressTemplateNameVal, actionTypeNodeVal, ruleStatusMco, ruleStatusVal, rulePrecedenceMcoVal, ipsecTemplateNameMcoVal);
                });
            }
            MelteRoraryLog.Debug("Completed request for ipSecRules");
        }

        /// <summary>
        /// Appends one PolicyRule to PolicyRules in the order RulePrecedence, RuleStatus, RuleType,
        /// RuleAction, followed by AddressTemplateName and ServiceTemplateName when non-empty. The
        /// parameters ending in Mco are element names, not values.
        /// </summary>
        private void FormRulesMcoValue(string ruleTypeVal, string actionTypeMco, string serviceTemplateNameMco, string serviceTemplateNameVal, string addressTemplateNameMco, string addressTemplateNameVal, string actionTypeNodeVal, string ruleStatusMco, string ruleStatusVal, string rulePrecedenceMcoVal, string ipsecTemplateNameMcoVal)
        {
            XmlElement ipsecTemplate = doc.CreateElement("dd", "IPsecTemplateName", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

            XmlElement policyRule = doc.CreateElement("ipsec", "PolicyRule", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            policyRules.AppendChild(policyRule);

            XmlElement rulePrecedence = doc.CreateElement("dd", "RulePrecedence", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            rulePrecedence.InnerText = rulePrecedenceMcoVal;
            policyRule.AppendChild(rulePrecedence);

            XmlElement ruleStatus = doc.CreateElement("dd", ruleStatusMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            ruleStatus.InnerText = ruleStatusVal;
            policyRule.AppendChild(ruleStatus);

            XmlElement ruleType = doc.CreateElement("dd", "RuleType", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            ruleType.InnerText = ruleTypeVal;
            // RuleType chains after RuleStatus, and RuleAction after RuleType, so this order holds
            // regardless of input order.
            policyRule.InsertAfter(ruleType, ruleStatus);

            XmlElement ruleAction = doc.CreateElement("ipsec", "RuleAction", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            policyRule.InsertAfter(ruleAction, ruleType);

            XmlElement actionType = doc.CreateElement("dd", actionTypeMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            actionType.InnerText = actionTypeNodeVal;
            ruleAction.AppendChild(actionType);

            // Only ipsec_required adds IPsecTemplateName to RuleAction. Any other action type
            // leaves ActionType as its only child.
            if (actionType.InnerText.Equals("ipsec_required"))
            {
                ipsecTemplate.InnerText = ipsecTemplateNameMcoVal;
                ruleAction.InsertAfter(ipsecTemplate, actionType);
            }

            if (!string.IsNullOrEmpty(serviceTemplateNameVal) && !serviceTemplateNameVal.Equals(string.Empty))
            {
                // Kept in the shared field so the address name step below can anchor on it.
                serviceTemplateName = doc.CreateElement("dd", serviceTemplateNameMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                serviceTemplateName.InnerText = serviceTemplateNameVal;
                policyRule.InsertAfter(serviceTemplateName, ruleAction);
            }
            if (!string.IsNullOrEmpty(addressTemplateNameVal) && !addressTemplateNameVal.Equals(string.Empty))
            {
                XmlElement addressTemplateName = doc.CreateElement("dd", addressTemplateNameMco, "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                addressTemplateName.InnerText = addressTemplateNameVal;
                // Goes before this rule's ServiceTemplateName when there is one. When the field is
                // null or holds an earlier rule's element, the null anchor makes InsertBefore
                // append, which still places the name after RuleAction.
                policyRule.InsertBefore(addressTemplateName, serviceTemplateName != null && serviceTemplateName.ParentNode == policyRule ? serviceTemplateName : null);
            }
        }

        /// <summary>
        /// Writes PolicyStatus with the given state directly before PolicyRules, so it follows
        /// AdvancedPolicyOptions. Each call adds a new element.
        /// </summary>
        private void FrameNodeforStatus(string ipsecStateVal)
        {
            MelteRoraryLog.Debug("Started requestfor ipsecStateVal");
            policyStatus = doc.CreateElement("dd", "PolicyStatus", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            policyStatus.InnerText = ipsecStateVal;
            accessControlPolicy.InsertBefore(policyStatus, policyRules);
            MelteRoraryLog.Debug("Completed request for ipsecStateVal");
        }

        /// <summary>
        /// Creates the skeleton: an Information root, a Component with componentType security and a
        /// fixed id, NetworkComponentType ipsec, and AccessControlPolicy holding
        /// AdvancedPolicyOptions, PolicyRules and AddressTemplates. With every JSON section framed,
        /// AccessControlPolicy ends up as AdvancedPolicyOptions, PolicyStatus, PolicyRules,
        /// AddressTemplates, ServiceTemplates, Services, IPsecTemplates.
        /// </summary>
        private void GenerateXmlTicket()
        {
            XmlElement xmlIpsecInformation = doc.CreateElement("xdm", "Information", "http://www.hp.com/schemas/imaging/con/xdm/1.1/");
            // XmlDocument allows one root element, so a second call on the same instance throws
            // here.
            doc.AppendChild(xmlIpsecInformation);

            XmlElement xmlIpsecComponent = doc.CreateElement("xdm", "Component", "http://www.hp.com/schemas/imaging/con/xdm/1.1/");
            xmlIpsecComponent.SetAttribute("componentType", "security");
            xmlIpsecComponent.SetAttribute("id", "jd2000"); 
            xmlIpsecInformation.AppendChild(xmlIpsecComponent);

            XmlElement xmlIpsecValue = doc.CreateElement("dd", "NetworkComponentType", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            xmlIpsecValue.InnerText = "ipsec";
            xmlIpsecComponent.AppendChild(xmlIpsecValue);

            accessControlPolicy = doc.CreateElement("ipsec", "AccessControlPolicy", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            accessControlPolicy.SetAttribute("PolicyType", "ipsec");
            // AccessControlPolicy follows NetworkComponentType inside Component.
            xmlIpsecComponent.InsertAfter(accessControlPolicy, xmlIpsecValue);

            advancedPolicyOptions = doc.CreateElement("ipsec", "AdvancedPolicyOptions", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            accessControlPolicy.AppendChild(advancedPolicyOptions);

            policyRules = doc.CreateElement("ipsec", "PolicyRules", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            // The three containers are chained with InsertAfter, which fixes their order. Later
            // sections are placed relative to them and to Services.
            accessControlPolicy.InsertAfter(policyRules, advancedPolicyOptions);

            addressTemplates = doc.CreateElement("ipsec", "AddressTemplates", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            accessControlPolicy.InsertAfter(addressTemplates, policyRules);
        }       
    }
}
