/*
 * Validates a firewall configuration payload, taken from the pipeline's last result, against a
 * device capability document supplied as the FirewallCapability parameter. It first checks the
 * adapter names under advancedSettings. It then walks each firewall rule, checking the rule's
 * scoped adapter list and, if the rule names a known service, that service's identifier, protocol,
 * direction, port type and port against the capability's supported services. The first failure
 * stops the walk, records a detail with the offending value and its JSON path, and fails the
 * pipeline with InvalidInput. On success the payload is passed through unchanged as the step
 * result.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using log4net;
    using Pipes;

    internal class PipelineStepCheckFirewallCapability : PipelineStep
    {
        #region Overrides

        /// <summary>
        /// Invoked by the Execute method to execute the data to MPS device.
        /// </summary>
        /// <param name="stepResult">
        /// A <c>string</c> containing the value to be logged after the operation is complete.
        /// </param>
        /// <returns>
        /// A <c>bool</c> containing the result of the operation.
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            bool flag = true;
            List<JToken> adapterFromRules = new List<JToken>();
            this.Pipeline.Parameters.TryGetValue("FirewallCapability", out var param);

            var res = this.Pipeline.LastResult;

            // Both documents are parsed up front, and parse exceptions are not caught in this
            // method, so a parameter or last result that is not valid JSON propagates out of the
            // step.
            JObject deviceCapResponse = JObject.Parse(param?.ToString());

            JObject eapFirewallRules = JObject.Parse(res?.ToString());

            adapterFromRules = eapFirewallRules.SelectTokens("advancedSettings.networkAdapters[*].adapterName")
                                                            .ToList();

            // Capability adapters are taken as the raw array elements, so rule adapter names are
            // matched against those elements as tokens.
            List<JToken> adapterFromCap = deviceCapResponse.SelectTokens("capability.supportedNetworkAdapters[*]")
                                                                                .ToList();


            //Function checking whether given adapter in payload is in valid range of capabilty
            flag = CheckAdapter(adapterFromRules, adapterFromCap);

            //if failed yet then return false with result reason as Invalid_input
            if (!flag)
            {
                // Adapter names in advancedSettings are checked before any rule; a failure here
                // ends the step without looking at the firewall rules.
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                stepResult = string.Empty;
                Log.Error(nameof(PipelineStepCheckFirewallCapability) + " failed invalidInput reason");
                return false;
            }


            // Each element of firewallRules is checked on its own against the same capability
            // document.
            List<JToken> firewallRules = eapFirewallRules.SelectTokens("firewallRules[*]").ToList();

            foreach (var rule in firewallRules)
            {
                //check if networkAdapterList from firewallrules payload is valid
                List<JToken> adapterListFromRules = rule.SelectTokens("ruleScope.adapterList[*]").ToList();
                // A rule with no adapterList is not restricted by adapter and counts as valid; a
                // non-empty list must be fully covered by the capability adapters.
                if (adapterListFromRules.Count >= 1)
                {
                    flag = CheckAdapter(adapterListFromRules, adapterFromCap);
                }
                else if(adapterListFromRules.Count == 0)
                {
                    flag = true;
                }
                

                // Known-service checks run only for rules whose adapter check passed; a failed
                // adapter check skips them, and the break below ends the loop.
                if (flag)
                {
                    
                    var knownServiceNameRules = rule.SelectToken("ruleConfiguration.knownService.name");

                    var knownServiceIdenRules = rule.SelectToken("ruleConfiguration.knownService.serviceIdentifier");

                    var knownServiceProtocolRules = rule.SelectToken("ruleConfiguration.knownService.protocol");

                    var knownServiceDirectionRules = rule.SelectToken("ruleConfiguration.knownService.direction");

                    var knownServicePortTypeRules = rule.SelectToken("ruleConfiguration.knownService.portType");

                    var knownServicePortRules = rule.SelectToken("ruleConfiguration.knownService.port");


                    //knownservice from capabilty of the device
                    IEnumerable<JToken> capListOfKnownServices = deviceCapResponse.SelectTokens("capability.supportedNetworkServices[*]");
                    // The full list of supported service names lets a rule be rejected only when
                    // its name matches no capability entry at all, not merely the entry currently
                    // being compared.
                    List<JToken> knownServiceNameByCap = deviceCapResponse.SelectTokens("capability.supportedNetworkServices[*].name").ToList();

                    if (knownServiceNameRules != null)
                    {

                        // Each capability entry is visited in order. For an entry with the same
                        // name, every field must match. The first differing field, checked in the
                        // order identifier, protocol, direction, portType, port, is reported and
                        // ends the search. For example, a rule naming a supported service with
                        // port 80, where the capability lists 443, fails on port.
                        foreach (JToken knownServiceCap in capListOfKnownServices)
                        {
                            var knownServiceNameCap = knownServiceCap.SelectToken("name");

                            var knownServiceIdenCap = knownServiceCap.SelectToken("serviceIdentifier");

                            var knownServiceProtocolCap = knownServiceCap.SelectToken("protocol");

                            var knownServiceDirectionCap = knownServiceCap.SelectToken("direction");

                            var knownServicePortTypeCap = knownServiceCap.SelectToken("portType");

                            var knownServicePortCap = knownServiceCap.SelectToken("port");


                            // Tokens are compared with Equals, which for JSON values compares
                            // their type and value rather than the object reference.
                            if (knownServiceNameRules != null && knownServiceNameRules.Equals(knownServiceNameCap))
                            {
                                //Value Not Supported Wrong Identifier
                                if (knownServiceIdenRules.Equals(knownServiceIdenCap) && knownServiceProtocolRules.Equals(knownServiceProtocolCap)
                                && knownServiceDirectionRules.Equals(knownServiceDirectionCap) && knownServicePortTypeRules.Equals(knownServicePortTypeCap)
                                && knownServicePortRules.Equals(knownServicePortCap))
                                {
                                    flag = true;
                                }
                                else if (!knownServiceIdenRules.Equals(knownServiceIdenCap))
                                {
                                    flag = false;
                                    AddResultDetails(string.Format("Invalid value is provided for the details under Knownservice. The invalid value for serviceIdentifier is: {0} and the Path is: {1}", knownServiceIdenRules, knownServiceIdenRules.Path));
                                    break;
                                }
                                else if(!knownServiceProtocolRules.Equals(knownServiceProtocolCap))
                                {
                                    flag = false;
                                    AddResultDetails(string.Format("Invalid value is provided for the details under Knownservice. The invalid value for protocol is: {0} and the Path is: {1}", knownServiceProtocolRules, knownServiceProtocolRules.Path));
                                    break;
                                }
                                else if (!knownServiceDirectionRules.Equals(knownServiceDirectionCap))
                                {
                                    flag = false;
                                    AddResultDetails(string.Format("Invalid value is provided for the details under Knownservice. The invalid value for direction is: {0} and the Path is: {1}", knownServiceDirectionRules, knownServiceDirectionRules.Path));
                                    break;
                                }
                                else if (!knownServicePortTypeRules.Equals(knownServicePortTypeCap))
                                {
                                    flag = false;
                                    AddResultDetails(string.Format("Invalid value is provided for the details under Knownservice. The invalid value for portType is: {0} and the Path is: {1}", knownServicePortTypeRules, knownServicePortTypeRules.Path));
                                    break;
                                }
                                else if (!knownServicePortRules.Equals(knownServicePortCap))
                                {
                                    flag = false;
                                    AddResultDetails(string.Format("Invalid value is provided for the details under Knownservice. The invalid value for port is: {0} and the Path is: {1}", knownServicePortRules, knownServicePortRules.Path));
                                    break;
                                }
                            }

                            else if (!knownServiceNameByCap.Contains(knownServiceNameRules))
                            {
                                flag = false;
                                AddResultDetails(string.Format("Knownservice value for knownservicename: {0} is provided out of capability range for the path: {1}", knownServiceNameRules, knownServiceNameRules.Path));
                                break;
                            }

                        }
                        
                    }

                }

                // Stop at the first rule that failed either check, so the recorded detail refers
                // to that rule.
                if(!flag)
                {
                    break;
                }

            }

            //if failed yet then return false with result reason as Invalid_input
            if (!flag)
            {
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                stepResult = string.Empty;
                Log.Error(nameof(PipelineStepCheckFirewallCapability) + " failed invalidInput reason");
                return false;
            }


            //if everything is valid then return passed
            stepResult = this.Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// Returns false at the first rule adapter not found in the capability list, adding a
        /// result detail with that value and its JSON path. An empty rule list returns true. An
        /// empty capability list also returns true, since no adapter is checked against it. Because
        /// it adds result details to the step, calling it has a side effect.
        /// </summary>
        public bool CheckAdapter(List<JToken> adapterFromRules, List<JToken> adapterFromCap)
        {
            bool flag = true;
            foreach (var item in adapterFromRules)
            {
                if (adapterFromCap.Count >= 1)
                {
                    if (adapterFromCap.Contains(item))
                    {
                        flag = true;
                        continue;
                    }
                    else
                    {
                        flag = false;
                        AddResultDetails(string.Format("Invalid value is passed for the networkAdapter. The invalid value is: {0} and the path is : {1}", item, item.Path));
                        break;
                    }
                }
            }

            return flag;
        }

        #endregion Overrides


        
    }
}
