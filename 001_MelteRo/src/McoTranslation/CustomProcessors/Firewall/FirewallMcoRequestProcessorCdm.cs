/*
 * Adjusts firewall requests for CDM devices so they carry only what the device reports it
 * supports. For a Set, Process reads the device's firewall capability JSON. It may first run the
 * generic FirewallMcoRequestProcessor on a FirewallConfiguration request. It then prunes
 * unsupported nodes from the request's value list in place, through RemoveFromMco and
 * RemoveKnownService. For a Get, it reads the device's firewall configuration and attaches the
 * port lists of list-type rules as a "portValue" parameter. All changes are made on the Mco
 * objects held by the shared request, so later stages see the pruned tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using EapXmlRepository;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.GetCdmUrl;
using McoTranslation.Message;
using Newtonsoft.Json.Linq;

namespace McoTranslation.CustomProcessors.Firewall
{
    public class FirewallMcoRequestProcessorCdm : McoRequestProcessor
    {
        /// <summary>
        /// Mco names, parameter names and JSON keys that Process matches. The lower-case values are
        /// keys looked up in the capability JSON, and serviceUrlPathFirewallCapability is the CDM
        /// path of that capability resource.
        /// </summary>
        internal const string Firewall = "Firewall";
        internal const string FirewallConfiguration = "FirewallConfiguration";
        internal const string RuleInterfaceSettings = "RuleInterfaceSettings";
        internal const string RuleScope = "RuleScope";
        internal const string FirewallRules = "FirewallRules";
        internal const string AdvancedSettings = "AdvancedSettings";
        internal const string InterfaceSettings = "InterfaceSettings";
        internal const string AdvancedFirewallSettingsSupported = "advancedFirewallSettingsSupported";
        internal const string CustomRuleScopeSupported = "customRuleScopeSupported";
        internal const string serviceUrlPathFirewallCapability = "firewall.capabilities";
        internal const string RuleConfiguration = "RuleConfiguration";
        internal const string PortDetails = "PortDetails";
        internal const string PortList = "PortList";
        internal const string NetworkService = "NetworkService";
        internal const string SupportedNetworkServices = "supportedNetworkServices";
        internal const string CdmCapabilities = "CdmCapabilities";
        private readonly string KnownService = "KnownService";

        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public FirewallMcoRequestProcessorCdm(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

// Suppress compiler/resharper warnings around possible null reference exceptions
#pragma warning disable 8600, 8601, 8602, 8604

        public override bool Process(string mcoName)
        {
            try
            {
                if (this.operationType == RequestOperationType.Set)
                {
                    // This is null when the request has no Mco named Firewall; the
                    // FirewallConfiguration fallback below then supplies it.
                    Mco setFirewallRequest = this.mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(Firewall));
                    FirewallMcoRequestProcessor fw = new FirewallMcoRequestProcessor(this.mcoRequest, this.operationType);
                    // The capability document is fetched on every Set, before the request shape is
                    // checked, so both the Firewall and the FirewallConfiguration path below
                    // filter against it.
                    var response = GetCdmUrlRequestProcessor.GetValuesFromDevice(GetCdmUrlRequestProcessor.GetCdmUrl(this.mcoRequest, FirewallMcoRequestProcessorCdm.serviceUrlPathFirewallCapability), mcoRequest);
                    Log.Debug($"Response from capability {response}");
                    JObject revisedJson = JObject.Parse(response);
                    // SelectToken returns null for an absent key. For example,
                    // {"advancedFirewallSettingsSupported": false} leaves customRuleScope null,
                    // and the checks below treat null as unsupported.
                    JToken advancedFWSettingSupported = revisedJson.SelectToken(AdvancedFirewallSettingsSupported);
                    JToken customRuleScope = revisedJson.SelectToken(CustomRuleScopeSupported);
                    Log.Debug($"Value of isAdvancedSettingsSupported {response}");
                    Log.Debug($"Value of iscustomRuleScopeSupported {customRuleScope}");
                    if (setFirewallRequest == null)
                    {
                        Log.Debug("firewall request is null");
                        // Without a Firewall Mco, the FirewallConfiguration Mco is used instead.
                        // It receives the whole capability JSON and a
                        // SupportsKnownServiceIdentifier flag before the generic processor runs on
                        // it, and the pruning below works on its value list. If neither Mco
                        // exists, these lookups throw a NullReferenceException, which is logged
                        // and rethrown.
                        setFirewallRequest = this.mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(FirewallConfiguration));
                        this.mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(FirewallConfiguration)).AddParameter(FirewallMcoRequestProcessorCdm.CdmCapabilities, revisedJson);
                        this.mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(FirewallConfiguration)).AddParameter("SupportsKnownServiceIdentifier", "true");
                        Log.Debug($"Added the parameter 'CdmCapabilities' for FirewallConfiguration");
                        fw.Process(FirewallConfiguration);
                    }

                    // This is the same list object the Mco holds, so every removal below changes
                    // the request itself.
                    List<Mco> mcoSetValues = setFirewallRequest.Value as List<Mco>;
                    // A missing capability flag is treated the same as "false". The comparison is
                    // on the token's string form, ignoring case, so 0 would not match.
                    if (advancedFWSettingSupported == null || advancedFWSettingSupported.ToString().Equals("false", StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Debug("Removing 'advancedSettings' as isAdvancedSettingsSupported is false");
                        // Both top-level nodes go together. With
                        // {"advancedFirewallSettingsSupported": "False"}, or with the key absent,
                        // any AdvancedSettings and InterfaceSettings entries are dropped.
                        this.RemoveFromMco(mcoSetValues, FirewallMcoRequestProcessorCdm.AdvancedSettings);
                        this.RemoveFromMco(mcoSetValues, FirewallMcoRequestProcessorCdm.InterfaceSettings);
                    }

                    if (customRuleScope == null || customRuleScope.ToString().Equals("false", StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Debug($"iscustomRuleScopeSupported value is {customRuleScope?.ToString()}");
                        // Each FirewallRules value is a collection of rules, and each rule is a
                        // list of Mcos. The loops run over ToList snapshots so entries can be
                        // removed from the underlying lists while looping.
                        mcoSetValues.ToList().ForEach(valuetoSet =>
                        {
                            if (valuetoSet.Name.Equals(FirewallMcoRequestProcessorCdm.FirewallRules))
                            {
                                (valuetoSet.Value as Collection<List<Mco>>).ToList().ForEach(firewallRule =>
                                {
                                    firewallRule.ToList().ForEach(ruleInterfaceSettings =>
                                  {
                                      // If a rule holds either node, both are removed from it; for
                                      // example, a rule [RuleConfiguration, RuleScope] becomes
                                      // [RuleConfiguration]. Rules with neither node are left as
                                      // they are.
                                      if (ruleInterfaceSettings.Name.Equals(FirewallMcoRequestProcessorCdm.RuleInterfaceSettings)
                                                      || ruleInterfaceSettings.Name.Equals(FirewallMcoRequestProcessorCdm.RuleScope))
                                      {
                                          Log.Debug("Removing 'ruleScope' as iscustomRuleScopeSupported is false");
                                          this.RemoveFromMco(firewallRule, FirewallMcoRequestProcessorCdm.RuleInterfaceSettings);
                                          this.RemoveFromMco(firewallRule, FirewallMcoRequestProcessorCdm.RuleScope);
                                          Log.Debug("Removing 'ruleScope' mco");
                                      }
                                  });
                                });
                            }
                        });
                        Log.Debug($"Mco name is {mcoName}");
                        // KnownService trimming and the port-list rewrite run only when the call
                        // is for Firewall, and only inside this unsupported-custom-scope branch; a
                        // FirewallConfiguration call skips both.
                        if (mcoName.Equals(FirewallMcoRequestProcessorCdm.Firewall) && setFirewallRequest != null)
                        {
                            Log.Debug("Removing KnownService");
                            this.RemoveKnownService(mcoSetValues, this.KnownService);
                        }

                        if (mcoName.Equals(FirewallMcoRequestProcessorCdm.Firewall) && setFirewallRequest != null)
                        {
                            string portDetailsUrl = string.Empty;
                            Log.Debug("Replacing the PortList mco");
                            // Passes the pruned values, an empty URL string, the logger and the
                            // request to FirewallHelperMethod.PortType, which rewrites the
                            // PortList node.
                            FirewallHelperMethod.PortType(mcoSetValues, portDetailsUrl, Log, this.mcoRequest);
                        }
                    }
                }

                if (this.operationType == RequestOperationType.Get)
                {
                    Mco getFirewallRequest = this.mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(Firewall));
                    Mco getFirewallConfigRequest = this.mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(FirewallConfiguration));
                    // Reads the device's firewall configuration JSON from the CDM path
                    // firewall.configuration.
                    JToken firewallConfig = JToken.Parse(GetCdmUrlRequestProcessor.GetValuesFromDevice(GetCdmUrlRequestProcessor.GetCdmUrl(this.mcoRequest, "firewall.configuration"), mcoRequest));
                    Log.Debug("Getting the response from url and parsing");
                    // The JSONPath filter takes the portList of each rule whose
                    // ruleConfiguration.portDetails.portType is 'list'. Rules with other port
                    // types add nothing, and no match yields an empty list.
                    List<JToken> portValue = firewallConfig.SelectTokens("firewallRules[?(@.ruleConfiguration.portDetails.portType == 'list')].ruleConfiguration.portDetails.portList").ToList();
                    if (getFirewallRequest != null && portValue != null)
                    {
                        // Each token is converted with Value<string>, and the same list content is
                        // attached to whichever of the Firewall and FirewallConfiguration Mcos is
                        // present.
                        List<string> setValue = new List<string>(portValue.Select(a => a.Value<string>()));
                        getFirewallRequest.AddParameter("portValue", setValue);
                    }

                    if (getFirewallConfigRequest != null && portValue != null)
                    {
                        List<string> setValue = new List<string>(portValue.Select(a => a.Value<string>()));
                        getFirewallConfigRequest.AddParameter("portValue", setValue);
                    }
                }

                // Returns true whenever no exception occurs. Operation types other than Set and
                // Get change nothing.
                return true;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged; the original exception is rethrown unchanged.
                Log.Debug("Caught exception in FirewallMcoRequestProcessorCdm " + ex.StackTrace);
                throw;
            }
        }

#pragma warning restore 8600, 8601, 8602, 8604

        /// <summary>
        /// Removes every entry named nodeName. It enumerates a ToList copy, because removing from a
        /// List&lt;T&gt; while enumerating that same list throws.
        /// </summary>
        public void RemoveFromMco(List<Mco> mcoSetValues, string nodeName)
        {
            mcoSetValues.ToList().ForEach(valuetoSet =>
            {
                if (valuetoSet.Name.Equals(nodeName))
                {
                    mcoSetValues.Remove(valuetoSet);
                }
            });
        }

        /// <summary>
        /// Inside every rule's RuleConfiguration, trims each KnownService node so its child list
        /// keeps only entries named ServiceIdentifier; for example, children [ServiceIdentifier, X,
        /// Y] become [ServiceIdentifier]. Nodes outside FirewallRules are left as they are.
        /// </summary>
        public void RemoveKnownService(List<Mco> mcoSetValues, string knownServiceName)
        {
            mcoSetValues.ToList().ForEach(valuetoSet =>
            {
                if (valuetoSet.Name.Equals(FirewallMcoRequestProcessorCdm.FirewallRules))
                {
                    (valuetoSet.Value as Collection<List<Mco>>).ToList().ForEach(firewallRule =>
                    {
                        firewallRule.ToList().ForEach(rule =>
                        {
                            if (rule.Name.Equals(FirewallMcoRequestProcessorCdm.RuleConfiguration))
                            {
                                (rule.Value as List<Mco>).ToList().ForEach(item =>
                                {
                                    if (item.Name.Equals("KnownService"))
                                    {
                                        (item.Value as List<Mco>).RemoveAll(p => !p.Name.Equals("ServiceIdentifier"));
                                    }
                                });
                            }
                        });
                    });
                }
            });
        }
    }
}
