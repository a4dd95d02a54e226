/*
 * Reshapes a CDM firewall configuration JSON document from the pipeline's last result, in one
 * direction or the other depending on Operand. For "SetOperation" it flattens nested ip range,
 * port range and known-service objects into single properties and drops the version. It also drops
 * advancedSettings and each rule's ruleScope unless the FirewallCapability parameter reports them
 * as supported. For "GetOperation" it rebuilds the nested objects from the flat properties. Each
 * rewrite serializes one of the attribute-mapped classes below, parses it back into a JToken and
 * replaces the original subtree with it. The rewritten document is returned as a JSON string, and
 * a failed rewrite sets the config item response to Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepFirewallConfigForCdm : PipelineStep
    {
        #region Propoerties
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Returns the injected client, or NetworkManager.Instance when none has been set.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager.Instance; }
            set { xmlRest = value; }
        }
        #endregion
        #region Constants
        /// <summary>
        /// Selects each element of the top-level firewallRules array; the paths below are evaluated
        /// relative to one such rule.
        /// </summary>
        private const string firewallRulesPath = "firewallRules[*]";
        private const string advancedSettingsPath = "advancedSettings";
        /// <summary>
        /// Each plain path locates the nested form that Set reads and flattens, and its "New"
        /// partner locates the flat form that Get reads and nests again, e.g.
        /// ipDetails.ipRange.ipStart versus ipDetails.ipRangeStart.
        /// </summary>
        private const string ipRangeStartPath = "ruleConfiguration.ipDetails.ipRange.ipStart";
        private const string ipRangeStartPathNew = "ruleConfiguration.ipDetails.ipRangeStart";
        private const string ipRangeEndPath = "ruleConfiguration.ipDetails.ipRange.ipEnd";
        private const string ipRangeEndPathNew = "ruleConfiguration.ipDetails.ipRangeEnd";
        private const string portRangeStartPath = "ruleConfiguration.portDetails.portRange.rangeStart";
        private const string portRangeStartPathNew = "ruleConfiguration.portDetails.portRangeStart";
        private const string portRangeEndPath = "ruleConfiguration.portDetails.portRange.rangeEnd";
        private const string portRangeEndPathNew = "ruleConfiguration.portDetails.portRangeEnd";
        private const string knownServiceIdentifierPath = "ruleConfiguration.knownService.serviceIdentifier";
        private const string knownServiceIdentifierPathNew = "ruleConfiguration.knownServiceIdentifier";
        /// <summary>
        /// These paths have the same location in both shapes, so their values are copied across
        /// unchanged.
        /// </summary>
        private const string ipVersionPath = "ruleConfiguration.ipDetails.ipVersion";
        private const string ipTypePath = "ruleConfiguration.ipDetails.ipType";
        private const string ipDetailsPath = "ruleConfiguration.ipDetails";
        private const string portTypePath = "ruleConfiguration.portDetails.portType";
        private const string portListPath = "ruleConfiguration.portDetails.portList";
        private const string portDetailsPath = "ruleConfiguration.portDetails";
        private const string ruleScopePath = "ruleScope";
        
        #endregion

        #region  Methods 

        /// <summary>
        /// Returns true with the rewritten JSON string, or with an empty string when Operand
        /// matches neither operation; returns false with the untouched last result when a rewrite
        /// throws.
        /// </summary>
        protected override bool Execute(out Object stepResult)
        {
            Log.Debug("Started executing the PipelineStepFirewallConfigForCdm");
            var lastResult = Pipeline.LastResult;
            object firewallCapabilities;
            // The capability document is read only in the Set branch; when the parameter is absent
            // the variable stays null.
            Pipeline.Parameters.TryGetValue("FirewallCapability", out firewallCapabilities);
            var finalResponse = string.Empty;
            // This parse sits outside both try blocks, so last-result text that is not valid JSON
            // throws out of Execute instead of producing a Failed response.
            JToken jObject = JToken.Parse(lastResult?.ToString());
            IEnumerable<JToken> selectTokens = jObject?.SelectTokens(firewallRulesPath);
            var advancedSettings = jObject?.SelectToken(advancedSettingsPath);
            var version = jObject?.SelectToken("version");
            // Collects the rewritten rules; once the loop ends they replace the whole
            // firewallRules array.
            var modifiedFirewallRules = new JArray();
            JToken ipRangeStart, ipRangeEnd, portRangeStart, portRangeEnd;
            JToken knownService = null;
            JToken ruleScope = null;
            if (this.Operand.Equals("SetOperation"))
            {
                // Like the last-result parse, this one is outside the try block, so an unparsable
                // capability string escapes the step.
                JToken jObject1 =
                    JToken.Parse(firewallCapabilities != null ? firewallCapabilities.ToString() : null);
                JToken isAdvancedFirewallSettingsSupported =
                    jObject1?.SelectToken("advancedFirewallSettingsSupported");
                JToken isCustomRuleScopeSupported = jObject1?.SelectToken("customRuleScopeSupported");
                var supportedNetworkServices = jObject1?.SelectToken("supportedNetworkServices");
                try
                {
                    Log.Debug("Proceeding for Set operation");
                    // Removing the parent property rather than the value deletes the "version" key
                    // itself from the outgoing document.
                    version?.Parent?.Remove();
                    // A missing flag, or one whose text is "false" in any letter case, counts as
                    // unsupported; any other value keeps advancedSettings.
                    if (isAdvancedFirewallSettingsSupported == null ||
                        isAdvancedFirewallSettingsSupported.ToString().Equals("false", StringComparison.OrdinalIgnoreCase))
                    {
                        advancedSettings?.Parent?.Remove();
                    }

                    // Reads the nested forms. On a rule already in flat form all five lookups
                    // return null, and only ruleScope handling can change the rule.
                    foreach (var rule in selectTokens)
                    {
                        ipRangeStart = rule.SelectToken(ipRangeStartPath);
                        ipRangeEnd = rule.SelectToken(ipRangeEndPath);
                        portRangeStart = rule.SelectToken(portRangeStartPath);
                        portRangeEnd = rule.SelectToken(portRangeEndPath);
                        knownService = rule.SelectToken(knownServiceIdentifierPath);
                        // Either end alone triggers the rewrite, and an absent end is omitted
                        // because null members are ignored on serialization. Example: {ipVersion,
                        // ipType, ipRange:{ipStart:A, ipEnd:B}} becomes {ipVersion, ipType,
                        // ipRangeStart:A, ipRangeEnd:B}, and any other key under ipDetails is
                        // dropped.
                        if (ipRangeStart != null || ipRangeEnd != null)
                        {
                            var jObject2 = JToken.Parse(JsonConvert.SerializeObject(new IpDetails
                            {
                                IpVersion = rule.SelectToken(ipVersionPath),
                                IpType = rule.SelectToken(ipTypePath),
                                IpRangeStart = ipRangeStart,
                                IpRangeEnd = ipRangeEnd,
                            }));
                            // The range was found under ipDetails, so this token exists whenever
                            // this branch runs.
                            rule.SelectToken(ipDetailsPath).Replace(jObject2);
                        }

                        // Same flattening for ports: portRange.rangeStart and rangeEnd become
                        // portRangeStart and portRangeEnd beside portType and portList.
                        if (portRangeStart != null || portRangeEnd != null)
                        {
                            var jObject2 = JToken.Parse(JsonConvert.SerializeObject(new PortDetails
                            {
                                PortType = rule.SelectToken(portTypePath),
                                PortList = rule.SelectToken(portListPath),
                                PortRangeStart = portRangeStart,
                                PortRangeEnd = portRangeEnd,

                            }));
                            rule.SelectToken(portDetailsPath).Replace(jObject2);
                        }
                        // This rebuild must follow the ip and port rewrites because it re-reads
                        // ipDetails and portDetails and so carries their flattened forms. Only the
                        // seven listed keys survive, so knownService and any other key under
                        // ruleConfiguration are dropped.
                        if (knownService != null)
                        {
                            // A rule without a direction makes ToString throw on null, and the
                            // catch then fails the whole document with InvalidInput.
                            var direction = rule.SelectToken("ruleConfiguration.direction");
                            // Maps "from" to "inbound" and "to" to "outbound"; any other value is
                            // passed through as it is.
                            if (direction.ToString().Equals("from"))
                            {
                                direction = "inbound";
                            }
                            if (direction.ToString().Equals("to"))
                            {
                                direction = "outbound";
                            }
                            // The identifier is kept only when supportedNetworkServices is present
                            // and its text is not exactly "false". This test is case-sensitive,
                            // unlike the other two flags. Otherwise the member is null and
                            // omitted, so the rule goes out with no known service at all.
                            var jObject2 = JToken.Parse(JsonConvert.SerializeObject(new RuleConfiguration
                            {
                                ProtocolType = rule.SelectToken("ruleConfiguration.protocolType"),
                                Direction = direction,
                                Action = rule.SelectToken("ruleConfiguration.action"),
                                IcmpDetails = rule.SelectToken("ruleConfiguration.icmpDetails"),
                                IpDetails = rule.SelectToken(ipDetailsPath),
                                PortDetails = rule.SelectToken(portDetailsPath),
                                KnownServiceIdentifier = supportedNetworkServices!=null && !supportedNetworkServices.ToString().Equals("false") ? rule.SelectToken(knownServiceIdentifierPath) : null
                            }));
                            rule.SelectToken("ruleConfiguration").Replace(jObject2);
                        }
                        ruleScope = rule.SelectToken(ruleScopePath);
                        // Same rule as advancedSettings: ruleScope is removed from each rule
                        // unless customRuleScopeSupported is present and not "false".
                        if (isCustomRuleScopeSupported == null ||
                            isCustomRuleScopeSupported.ToString().Equals("false", StringComparison.OrdinalIgnoreCase))
                        {
                            ruleScope?.Parent?.Remove();
                        }
                        modifiedFirewallRules.Add(rule);
                    }
                    
                    // The null-conditional lets a document without firewallRules be serialized as
                    // it is.
                    jObject?.SelectToken("firewallRules")?.Replace(modifiedFirewallRules);

                    finalResponse = JsonConvert.SerializeObject(jObject);
                    Log.Debug($"The final response to be set on device is {finalResponse}");
                }
                catch (Exception exception)
                {
                    Log.Debug(string.Format("Unable to parse jsonObject for FirewallConfigForCdm: exception= {0}",
                        exception));
                    // Set failures are reported as InvalidInput; the Get branch uses DeviceError
                    // instead.
                    AddResultDetails("Unable to parse jsonObject for FirewallConfigForCdm");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    // The step's result stays the untransformed last result.
                    stepResult = Pipeline.LastResult;
                    return false;
                }
            }
            // This is not an else-if, but the two Operand strings differ, so at most one branch
            // runs.
            if (this.Operand.Equals("GetOperation"))
            {
                
                try
                {
                    Log.Debug("Proceeding for Get operation");
                    // Reads the flat forms that the Set branch produces; rules already in nested
                    // form pass through unchanged.
                    foreach (var rule in selectTokens)
                    {
                        ipRangeStart = rule.SelectToken(ipRangeStartPathNew);
                        ipRangeEnd = rule.SelectToken(ipRangeEndPathNew);
                        portRangeStart = rule.SelectToken(portRangeStartPathNew);
                        portRangeEnd = rule.SelectToken(portRangeEndPathNew);
                        knownService = rule.SelectToken(knownServiceIdentifierPathNew);
                        // Inverse of the Set rewrite. Example: {ipVersion, ipType, ipRangeStart:A,
                        // ipRangeEnd:B} becomes {ipVersion, ipType, ipRange:{ipStart:A, ipEnd:B}}.
                        if (ipRangeStart != null || ipRangeEnd != null)
                        {
                            var jObject2 = JToken.Parse(JsonConvert.SerializeObject(new IpDetailsGet
                            {
                                IpVersion = rule.SelectToken(ipVersionPath),
                                IpType = rule.SelectToken(ipTypePath),
                                IpRange = new IpRange
                                {
                                    IpStart = ipRangeStart,
                                    IpEnd = ipRangeEnd
                                }
                                
                            }));
                            rule.SelectToken(ipDetailsPath).Replace(jObject2);
                        }

                        // Ports are nested back as portRange.rangeStart and rangeEnd.
                        if (portRangeStart != null || portRangeEnd != null)
                        {
                            var jObject2 = JToken.Parse(JsonConvert.SerializeObject(new PortDetailsGet
                            {
                                PortType = rule.SelectToken(portTypePath),
                                PortList = rule.SelectToken(portListPath),
                                PortRange = new PortRange
                                {
                                    RangeStart = portRangeStart,
                                    RangeEnd = portRangeEnd
                                }

                            }));
                            rule.SelectToken(portDetailsPath).Replace(jObject2);
                        }
                        // Rebuilds ruleConfiguration with knownService.serviceIdentifier in place
                        // of the flat knownServiceIdentifier; direction is copied unchanged here,
                        // with no inbound/outbound mapping.
                        if (knownService != null)
                        {
                            var jObject2 = JToken.Parse(JsonConvert.SerializeObject(new RuleConfigurationGet
                            {
                                ProtocolType = rule.SelectToken("ruleConfiguration.protocolType"),
                                Direction = rule.SelectToken("ruleConfiguration.direction"),
                                Action = rule.SelectToken("ruleConfiguration.action"),
                                IcmpDetails = rule.SelectToken("ruleConfiguration.icmpDetails"),
                                IpDetails = rule.SelectToken(ipDetailsPath),
                                PortDetails = rule.SelectToken(portDetailsPath),
                                KnownService = new KnownService
                                {               
                                    ServiceIdentifier = knownService               
                                }
                            }));
                            rule.SelectToken("ruleConfiguration").Replace(jObject2);
                        }
                        modifiedFirewallRules.Add(rule);
                    }

                    // A document without firewallRules makes this line throw, which the catch
                    // below reports as a DeviceError failure.
                    jObject.SelectToken("firewallRules").Replace(modifiedFirewallRules);
                    
                    finalResponse = JsonConvert.SerializeObject(jObject);
                    Log.Debug($"The final response to provide is {finalResponse}");
                }
                catch (Exception exception)
                {
                    Log.Debug(String.Format("Unable to parse jsonObject for FirewallConfigForCdm: exception= {0}",
                        exception));
                    this.AddResultDetails("Unable to parse jsonObject for FirewallConfigForCdm");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    // Get failures are reported as DeviceError.
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    stepResult = Pipeline.LastResult;
                    return false;
                }
            }
            // When Operand is neither operation, finalResponse is still the empty string assigned
            // at the start.
            stepResult = finalResponse;
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Flat ip shape written by Set. Every member ignores null, so a range end absent from the
    /// input is left out of the JSON rather than written as null.
    /// </summary>
    internal class IpDetails
    {
        [JsonProperty(PropertyName = "ipVersion", NullValueHandling = NullValueHandling.Ignore)]
        public object IpVersion { get; set; }

        [JsonProperty(PropertyName = "ipType", NullValueHandling = NullValueHandling.Ignore)]
        public object IpType { get; set; }

        [JsonProperty(PropertyName = "ipRangeStart", NullValueHandling = NullValueHandling.Ignore)]
        public object IpRangeStart { get; set; }

        [JsonProperty(PropertyName = "ipRangeEnd", NullValueHandling = NullValueHandling.Ignore)]
        public object IpRangeEnd { get; set; }
    }
    /// <summary>
    /// Flat port shape written by Set, with the same omission of null members.
    /// </summary>
    internal class PortDetails
    {
        [JsonProperty(PropertyName = "portType", NullValueHandling = NullValueHandling.Ignore)]
        public object PortType { get; set; }

        [JsonProperty(PropertyName = "portList", NullValueHandling = NullValueHandling.Ignore)]
        public object PortList { get; set; }

        [JsonProperty(PropertyName = "portRangeStart", NullValueHandling = NullValueHandling.Ignore)]
        public object PortRangeStart { get; set; }

        [JsonProperty(PropertyName = "portRangeEnd", NullValueHandling = NullValueHandling.Ignore)]
        public object PortRangeEnd { get; set; }

    }
    /// <summary>
    /// ruleConfiguration shape written by Set when a known service is present; a null
    /// KnownServiceIdentifier drops that key.
    /// </summary>
    internal class RuleConfiguration
    {
        [JsonProperty(PropertyName = "protocolType", NullValueHandling = NullValueHandling.Ignore)]
        public object ProtocolType { get; set; }

        [JsonProperty(PropertyName = "direction", NullValueHandling = NullValueHandling.Ignore)]
        public object Direction { get; set; }

        [JsonProperty(PropertyName = "action", NullValueHandling = NullValueHandling.Ignore)]
        public object Action { get; set; }

        [JsonProperty(PropertyName = "icmpDetails", NullValueHandling = NullValueHandling.Ignore)]
        public object IcmpDetails { get; set; }

        [JsonProperty(PropertyName = "ipDetails", NullValueHandling = NullValueHandling.Ignore)]
        public object IpDetails { get; set; }

        [JsonProperty(PropertyName = "portDetails", NullValueHandling = NullValueHandling.Ignore)]
        public object PortDetails { get; set; }

        [JsonProperty(PropertyName = "knownServiceIdentifier", NullValueHandling = NullValueHandling.Ignore)]
        public object KnownServiceIdentifier { get; set; }
    }
    /// <summary>
    /// Nested ip shape written by Get, with the two ends wrapped in an ipRange object.
    /// </summary>
    internal class IpDetailsGet
    {
        [JsonProperty(PropertyName = "ipVersion", NullValueHandling = NullValueHandling.Ignore)]
        public object IpVersion { get; set; }

        [JsonProperty(PropertyName = "ipType", NullValueHandling = NullValueHandling.Ignore)]
        public object IpType { get; set; }

        [JsonProperty(PropertyName = "ipRange", NullValueHandling = NullValueHandling.Ignore)]
        public IpRange IpRange { get; set; }
    }

    /// <summary>
    /// Inner range object of IpDetailsGet; a null end is omitted.
    /// </summary>
    internal class IpRange
    {
        [JsonProperty(PropertyName = "ipStart", NullValueHandling = NullValueHandling.Ignore)]
        public object IpStart { get; set; }

        [JsonProperty(PropertyName = "ipEnd", NullValueHandling = NullValueHandling.Ignore)]
        public object IpEnd { get; set; }
    }
    /// <summary>
    /// Nested port shape written by Get, with the ends wrapped in a portRange object.
    /// </summary>
    internal class PortDetailsGet
    {
        [JsonProperty(PropertyName = "portType", NullValueHandling = NullValueHandling.Ignore)]
        public object PortType { get; set; }

        [JsonProperty(PropertyName = "portList", NullValueHandling = NullValueHandling.Ignore)]
        public object PortList { get; set; }

        [JsonProperty(PropertyName = "portRange", NullValueHandling = NullValueHandling.Ignore)]
        public PortRange PortRange { get; set; }

    }

    /// <summary>
    /// Inner range object of PortDetailsGet.
    /// </summary>
    internal class PortRange
    {
        [JsonProperty(PropertyName = "rangeStart", NullValueHandling = NullValueHandling.Ignore)]
        public object RangeStart { get; set; }

        [JsonProperty(PropertyName = "rangeEnd", NullValueHandling = NullValueHandling.Ignore)]
        public object RangeEnd { get; set; }
    }
    /// <summary>
    /// ruleConfiguration shape written by Get, holding the service identifier inside a knownService
    /// object.
    /// </summary>
    internal class RuleConfigurationGet
    {
        [JsonProperty(PropertyName = "protocolType", NullValueHandling = NullValueHandling.Ignore)]
        public object ProtocolType { get; set; }

        [JsonProperty(PropertyName = "direction", NullValueHandling = NullValueHandling.Ignore)]
        public object Direction { get; set; }

        [JsonProperty(PropertyName = "action", NullValueHandling = NullValueHandling.Ignore)]
        public object Action { get; set; }

        [JsonProperty(PropertyName = "icmpDetails", NullValueHandling = NullValueHandling.Ignore)]
        public object IcmpDetails { get; set; }

        [JsonProperty(PropertyName = "ipDetails", NullValueHandling = NullValueHandling.Ignore)]
        public object IpDetails { get; set; }

        [JsonProperty(PropertyName = "portDetails", NullValueHandling = NullValueHandling.Ignore)]
        public object PortDetails { get; set; }

        [JsonProperty(PropertyName = "knownService", NullValueHandling = NullValueHandling.Ignore)]
        public KnownService KnownService { get; set; }
    }

    /// <summary>
    /// Wrapper that turns the flat identifier back into knownService.serviceIdentifier.
    /// </summary>
    internal class KnownService
    {
        [JsonProperty(PropertyName = "serviceIdentifier", NullValueHandling = NullValueHandling.Ignore)]
        public object ServiceIdentifier { get; set; }
    }
}
