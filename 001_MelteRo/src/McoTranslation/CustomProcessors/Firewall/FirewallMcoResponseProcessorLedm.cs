/*
 * Rewrites firewall entries in a device response after a Set request. When the response holds a
 * "FirewallCustomRulesDummy" placeholder, its XML value is parsed into Custom rules. Each rule
 * becomes a list of field copies taken from the family's FirewallCustomRules model. That
 * collection is added to the response with the placeholder's results, and the placeholder is then
 * removed. Without the placeholder, the entry named by the caller is checked instead and may be
 * marked Failed with InvalidInput. Every path returns true.
 */
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace McoTranslation.CustomProcessors.Firewall
{
    public class FirewallMcoResponseProcessorLedm : McoResponseProcessor
    {
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        
        public FirewallMcoResponseProcessorLedm (McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
                :base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // Both lookups fall back to a default pair whose Key and Value are null when no name
            // matches; the checks on Value below depend on that.
            KeyValuePair<Mco, McoResponseResult> firewallMcoResponse = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            KeyValuePair<Mco, McoResponseResult> customRuleDummy = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals("FirewallCustomRulesDummy"));


            if (operationType == MelteRo.RequestOperationType.Set)
            {
                // A placeholder entry takes priority: when it exists, the named entry is never
                // examined, because this branch returns early.
                if (customRuleDummy.Value != null)
                {
                    string data = customRuleDummy.Key.Value.ToString();
                    // XDocument.Parse throws on text that is not well-formed XML, so a malformed
                    // placeholder value ends the call with an exception.
                    XDocument xdoc = XDocument.Parse(data);

                    var xNamespace = (XNamespace)"http://www.vendor.example/schemas/imaging/con/firewall/2011/01/05";

                    // Counts every Custom element at any depth in the namespace, not just direct
                    // children of the root.
                    int count = xdoc.Descendants(xNamespace + "Custom").Count();

                    var mco = FirewallHelperMethod.FrameMco("FirewallCustomRules", null, McoType.Complex, CapabilityValueType.McoCollectionSet, "ledm-xpath:FirewallRules:/fwdyn:Rules/fw:Custom", null);
                    // Single throws unless the family model holds exactly one FirewallCustomRules
                    // entry.
                    var actualMco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("FirewallCustomRules")).Value as List<Mco>;

                    // Seeded with the model list, so a document with no Custom rule still yields
                    // the model's unfilled fields.
                    mco.Value = actualMco;
                    if (count > 0)
                    {
                        List<List<Mco>> resultList = new List<List<Mco>>();
                        // Take(count) keeps every Custom element, because count came from the same
                        // query over the same text.
                        var rules = XDocument.Parse(data).Descendants(xNamespace + "Custom").Take(count);
                        foreach (XElement rule in rules)
                        {
                            List<Mco> tempMCOList = new List<Mco>();
                            foreach (var modelMco in actualMco)
                            {
                                // Each rule fills its own copy, so the rules and the family model
                                // do not share one set of field values.
                                var mcotemp = new Mco(modelMco) { Metadata = modelMco.Metadata };
                                // A field whose element is missing from the rule keeps the value
                                // copied from the model. For example, a rule with ID 3 and an
                                // Action but no Precedence yields ID "3", its Action text and the
                                // model's Precedence.
                                if (mcotemp.Name.Equals("ID"))
                                {
                                    var ruleId = rule.Element(xNamespace + "ID");
                                    if (ruleId != null)
                                    {
                                        mcotemp.Value = ruleId.Value;
                                    }
                                }

                                if (mcotemp.Name.Equals("Status"))
                                {
                                    var status = rule.Element(xNamespace + "Status");
                                    if (status != null)
                                    {
                                        mcotemp.Value = status.Value;
                                    }
                                }
                                if (mcotemp.Name.Equals("AddressTemplate"))
                                {
                                    var addressTemplate = rule.Element(xNamespace + "AddressTemplate");
                                    if (addressTemplate != null)
                                    {
                                        mcotemp.Value = addressTemplate.Value;
                                    }
                                }
                                if (mcotemp.Name.Equals("ServiceTemplate"))
                                {
                                    var serviceTemplate = rule.Element(xNamespace + "ServiceTemplate");
                                    if (serviceTemplate != null)
                                    {
                                        mcotemp.Value = serviceTemplate.Value;
                                    }
                                }
                                if (mcotemp.Name.Equals("Precedence"))
                                {
                                    var precedence = rule.Element(xNamespace + "Precedence");
                                    if (precedence != null)
                                    {
                                        mcotemp.Value = precedence.Value;
                                    }
                                }
                                if (mcotemp.Name.Equals("Action"))
                                {
                                    var action = rule.Element(xNamespace + "Action");
                                    if (action != null)
                                    {
                                        mcotemp.Value = action.Value;
                                    }
                                }
                                tempMCOList.Add(mcotemp);
                            }
                            // Each rule adds one list of field copies, in document order, so two
                            // Custom elements give two lists.
                            resultList.Add(tempMCOList);
                        }
                        mco.Value = resultList;
                    }
                    // The new collection takes over the placeholder's result code, reason and
                    // details, so its outcome reflects what the device reported for the
                    // placeholder.
                    mcoResponse.AddMcoResponse(mco, new McoResponseResult()
                    {
                        ResultCode = customRuleDummy.Value.ResultCode,
                        ResultReason = customRuleDummy.Value.ResultReason,
                        ResultDetails = customRuleDummy.Value.ResultDetails
                    });

                    // The placeholder is removed only after its results have been copied into the
                    // new entry.
                    mcoResponse.RemoveMcoResponse(customRuleDummy.Key);
                    return true;
                }
                if (firewallMcoResponse.Value != null)
                {
                    // Stays null when the result has no details, which skips the BadRequest check
                    // below.
                    String resultdata = firewallMcoResponse.Value.ResultDetails?["FailureDetails"];
                    // A request that carries a CustomRulesID parameter is always marked as failed
                    // with an added reason entry, whatever the device returned.
                    if(firewallMcoResponse.Key.ParametersDictionary.Keys.Contains("CustomRulesID"))
                    {
                        firewallMcoResponse.Value.ResultCode = McoResultCode.Failed;
                        firewallMcoResponse.Value.ResultReason = McoResultReason.InvalidInput;
                        firewallMcoResponse.Value.ResultDetails?.Add("ResultReason", "max length is 10, Cannot add more than 10 CustomRules.");
                        PipelineLog.Debug($"DAT mcoresponse RequestOperation {MelteRo.RequestOperationType.Set} mcoName= {mcoName} mcoResultCode= {firewallMcoResponse.Value.ResultCode} mcoResultReason = {firewallMcoResponse.Value.ResultReason}");
                    }
                    // Both checks can apply to the same entry; since they set the same code and
                    // reason, their order does not change the outcome.
                    if (resultdata!=null && resultdata.Contains("BadRequest"))
                    {
                        firewallMcoResponse.Value.ResultCode = McoResultCode.Failed;
                        firewallMcoResponse.Value.ResultReason = McoResultReason.InvalidInput;
                        PipelineLog.Debug($"DAT mcoresponse RequestOperation {MelteRo.RequestOperationType.Set} mcoName= {mcoName} mcoResultCode= {firewallMcoResponse.Value.ResultCode} mcoResultReason = {firewallMcoResponse.Value.ResultReason}");
                    }
                }
            }
            // Any operation other than Set, or a Set with neither entry present, leaves the
            // response unchanged.
            return true;
        }
    }
}
