/*
 * Post-processes a device's firewall response in place. Process finds the requested Mco and its
 * response entry, then branches on the operation type. For Set it strips FirewallEnabled from each
 * adapter, and KnownService and ServiceIdentifier from each rule configuration. For Get it adds or
 * trims PortDetails on each rule configuration, using parameters carried on the
 * FirewallConfiguration key. At Cdm level the edited FirewallRules collection is also handed to
 * FirewallHelperMethod; afterwards NotFound or Unauthorized parameters on the requested Mco
 * rewrite the entry's result code and reason, and any exception in either branch is logged and
 * yields false.
 */
namespace McoTranslation.CustomProcessors.Firewall
{
    using MelteRo;
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    public class FirewallMcoResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Child Mco names are matched with string.Equals, which is ordinal and case-sensitive, so
        /// a child whose name differs only in case from the device is not processed.
        /// </summary>
        private readonly string interfaceSettings = "InterfaceSettings";
        private readonly string adapterList = "AdapterList";
        private readonly string firewallRules = "FirewallRules";
        private readonly string firewallEnabled = "FirewallEnabled";
        private readonly string ruleConfiguration = "RuleConfiguration";
        private readonly string knownService = "KnownService";
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public FirewallMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // firewallMco is the requested Mco itself, whose Value holds the child list, while
            // firewallConfiguration is the whole key/value entry whose Value carries the result
            // code and reason updated below.
            Mco firewallMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name.Equals(mcoName));
            var firewallConfiguration = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            if (operationType == RequestOperationType.Set)
            {
                try {
                    // A Set whose item request processor already failed skips all editing, but it
                    // still reaches the parameter mapping below and returns true.
                    if (firewallConfiguration.Value.ResultReason != McoResultReason.ItemRequestProcessorFailed && firewallMco.Value != null)
                    {
                        (firewallMco.Value as List<Mco>).ToList().ForEach(mco => {
                            if (mco.Name.Equals(interfaceSettings))
                            {
                                ProcessInterfaceSettingsMco(mco.Value as List<Mco>);
                            }
                            if(mco.Name.Equals(firewallRules))
                            {
                                ProcessFirewallRulesMco(mco.Value as Collection<List<Mco>>);
                                // The Cdm helper runs after ProcessFirewallRulesMco on the same
                                // collection, so it sees rule configurations that no longer
                                // contain KnownService or ServiceIdentifier.
                                if (mcoResponse.MCInfo.Level == McoTranslation.Message.MCLevel.Cdm)
                                {
                                FirewallHelperMethod.ProcessSetFirewallMco(mco.Value as Collection<List<Mco>>, Log, mcoResponse);
                                Log.Debug("Updated the response of portLists value");
				            }
				        }
					});
                }
                }
                catch (Exception ex)
                {
                    // Builds a single log line such as "exception type=NullReferenceException,
                    // message=...", with the inner exception's message appended when there is one;
                    // the Get branch uses the same format.
                    string exceptionDetails = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                    exceptionDetails = ex.InnerException != null ? exceptionDetails + " InnerException= " + ex.InnerException.Message : exceptionDetails;
                    Log.Error("The details of the error occured for FirewallMcoResponseProcessor: " + exceptionDetails);
                    // Returning here skips the NotFound/Unauthorized result mapping at the end of
                    // Process.
                    return false;
                }
            }
            // Get edits only FirewallRules; InterfaceSettings is left as the device returned it.
            if (operationType == RequestOperationType.Get) {
                    try
                    {
                        if (firewallMco.Value != null)
                        {
                            (firewallMco.Value as List<Mco>).ToList().ForEach(mco => {
                                if (mco.Name.Equals(firewallRules))
                                {
                                    // PortDetails are added or trimmed before the Cdm helper runs,
                                    // so the helper works on the patched rules.
                                    ProcessNetworkServiceMco(mco.Value as Collection<List<Mco>>);
                                    if (mcoResponse.MCInfo.Level == McoTranslation.Message.MCLevel.Cdm)
                                    {
                                        FirewallHelperMethod.ProcessFirewallRulesMco(mco.Value as Collection<List<Mco>>, Log, mcoResponse);
                        }
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        string exceptionDetails = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                        exceptionDetails = ex.InnerException != null ? exceptionDetails + " InnerException= " + ex.InnerException.Message : exceptionDetails;
                        Log.Error("The details of the error occured for FirewallMcoResponseProcessor: " + exceptionDetails);
                        return false;
                    }
                 }
            // Runs for every operation type once neither branch has thrown, and reads the flags
            // attached as parameters to the requested Mco.
            var parameter = firewallMco.ParametersDictionary;
            if (parameter.Count > 0)
            {
                // Only the keys matter, not their values; if both NotFound and Unauthorized are
                // present, whichever is enumerated later decides the final code and reason.
                parameter.ToList().ForEach(param =>
                {
                    // Example: a parameter dictionary holding only NotFound turns the entry into
                    // McoNotSupported with reason None, replacing whatever result the device gave.
                    if (param.Key.Equals("NotFound"))
                    {
                        firewallConfiguration.Value.ResultCode = McoResultCode.McoNotSupported;
                        firewallConfiguration.Value.ResultReason = McoResultReason.None;
                    }
                    if(param.Key.Equals("Unauthorized"))
                    {
                        firewallConfiguration.Value.ResultCode = McoResultCode.Failed;
                        firewallConfiguration.Value.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    }
                });
            }
            return true;
        }

        /// <summary>
        /// Process the interface settings mco
        /// </summary>
        /// <param name="interfaceSettingsMco">interface settings mco value</param>
        private void ProcessInterfaceSettingsMco(List<Mco> interfaceSettingsMco)
        {
            interfaceSettingsMco.ToList().ForEach(item => {
                if (item.Name.Equals(adapterList))
                {
                    // The response returns the data in a different format. Need to fetch the correct structure. 
                    (item.Value as Collection<List<Mco>>).ToList().ForEach(adapter =>
                    {
                        // AdapterList's value is a Collection with one List<Mco> per adapter. The
                        // loop runs over a ToList copy of each adapter's list, so adapter.Remove
                        // can drop FirewallEnabled from the real list mid-loop without
                        // invalidating the enumerator.
                        adapter.ToList().ForEach(adapterName =>
                        {
                            if(adapterName.Name.Equals(firewallEnabled))
                            {
                                adapter.Remove(adapterName);
                            }
                        });
                    });
                }
            });
        }

        /// <summary>
        /// Process firewallRules MCO to remove known service and service identifier from value.
        /// </summary>
        /// <param name="firewallRulesMco">firewallRules mco value</param>
        private void ProcessFirewallRulesMco(Collection<List<Mco>> firewallRulesMco)
        {
            firewallRulesMco.ToList().ForEach(rules =>
            {
                rules.ToList().ForEach(rule =>
                {
                    if (rule.Name.Equals(ruleConfiguration))
                    {
                        var ruleConfigurationMco = rule.Value as List<Mco>;
                        // As in the adapter loop, iteration runs over a copy, so both KnownService
                        // and ServiceIdentifier can be removed from the rule's configuration list
                        // in one pass.
                        ruleConfigurationMco.ToList().ForEach(item =>
                        {
                            if (item.Name.Equals(knownService))
                            {
                                ruleConfigurationMco.Remove(item);
                            }
                            else if (item.Name.Equals("ServiceIdentifier"))
                            {
                                ruleConfigurationMco.Remove(item);
                            }
                        });
                    }
                });
            });
        }
        /// <summary>
        /// Process NetworkService MCO and add portDetails to rules Mco.
        /// </summary>
        /// <param name="firewallRulesMco">firewallRules mco value</param>
        private void ProcessNetworkServiceMco(Collection<List<Mco>> firewallRulesMco)
        {
            // Reads the entry named FirewallConfiguration whatever mcoName was passed to Process;
            // if no such entry exists, FirstOrDefault yields a default pair with null Key and
            // Value.
            var firewallConfiguration = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("FirewallConfiguration"));
            object KnownServiceName = null;
            // The null-conditional call leaves KnownServiceName null when there is no such entry
            // or parameter, which later sends every rule down the trimming branch.
            firewallConfiguration.Key?.ParametersDictionary.TryGetValue("knownServiceName", out KnownServiceName);
            Log.Debug("Get the NetworkService name value from the parameter knownServiceName");
            if (firewallConfiguration.Value != null)
            {
                // The AddPortDetailsMco parameter is cast to Mco, and its Value is read as a
                // List<Mco> holding PortType and NetworkService children.
                firewallConfiguration.Key.ParametersDictionary.TryGetValue("AddPortDetailsMco", out object AddPortDetailsMco);
                Log.Debug("Get the newly created PortDetails mco through parameter to the response processor");
                firewallRulesMco.ToList().ForEach(rules =>
                {
                    rules.ToList().ForEach(rule =>
                    {

                        if (rule.Name.Equals(ruleConfiguration))
                        {
                            var ruleConfigurationMco = rule.Value as List<Mco>;
                            var hasMco = ruleConfigurationMco.Any(mco => mco.Name.Equals("PortDetails"));
                            // The collection wraps that single parameter object, so every rule
                            // needing PortDetails receives the same Mco instance, not a copy.
                            var addmco = new Collection<Mco>() {
                                    (Mco)AddPortDetailsMco
                                };
                            // Example: with knownServiceName present and a rule configuration
                            // lacking PortDetails, the template's PortType becomes
                            // "networkService", its NetworkService becomes the known service name,
                            // and the template is appended to that rule.
                            if (KnownServiceName != null && !hasMco)
                            {
                                foreach (var mco in addmco)
                                {
                                    foreach (var portMco in mco.Value as List<Mco>)
                                    {
                                        if (portMco.Name.Equals("PortType"))
                                        {
                                            portMco.Value = "networkService";
                                        }
                                        if (portMco.Name.Equals("NetworkService"))
                                        {
                                            portMco.Value = KnownServiceName;
                                            Log.Debug(string.Format("NetworkService value is {0}", KnownServiceName));
                                        }
                                    }

                                }
                                Log.Debug("Add portDetails to RuleConfiguration mco");
                                ruleConfigurationMco.AddRange(addmco.Cast<Mco>());
                            }
                            else
                            {
                                // Reached when PortDetails already exists or no knownServiceName
                                // was supplied; in the latter case a rule without PortDetails is
                                // left unchanged.
                                ruleConfigurationMco.ToList().ForEach(item =>
                                {
                                    if (item.Name.Equals("PortDetails"))
                                    {
                                        var portConfigurationMco = item.Value as List<Mco>;

                                        // Only a null NetworkService triggers the removal, but
                                        // RemoveAll then drops every NetworkService entry in that
                                        // PortDetails list.
                                        if (portConfigurationMco.Any(mco => mco.Name.Equals("NetworkService") && mco.Value == null))
                                        {
                                            portConfigurationMco.RemoveAll(mco => mco.Name.Equals("NetworkService"));
                                        }
                                    }

                                });
                            }

                        }
                    });
                });
            }
        }
    }
}
