/*
 * Converts firewall rule port lists between two shapes inside an MCO tree. On the request side,
 * PortType folds each PortList's separate PortLists entries into one comma-separated PortLists
 * value. On the response side, ProcessSetFirewallMco and ProcessFirewallRulesMco split such
 * strings back into one PortLists MCO per port. ProcessFirewallRulesMco also drops empty IpRange
 * and PortRange entries. All of them walk the same nesting: FirewallRules, then rule groups, then
 * RuleConfiguration, then PortDetails, then PortList, then PortLists. RemoveFromMco deletes
 * entries by name, and FrameMco builds every replacement MCO with the metadata these paths need.
 */
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using EapNetworkLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McoTranslation.Message;
using System.Xml.Linq;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.Firewall
{
    /// <summary>
    /// Contains the Helper methods used to process firewall values in the Complex MCO
    /// </summary>
    public class FirewallHelperMethod
    {
        /// <summary>
        /// Name of the RuleConfiguration child that holds the port entries; the request and
        /// response methods both match on it.
        /// </summary>
        internal const string PortDetails = "PortDetails";

        /// <summary>
        /// Rewrites the tree in place and returns nothing, so callers see the change through the
        /// mcoSetValues entries themselves.
        /// </summary>
        public static void PortType(List<Mco> mcoSetValues, string ports, IEapLogger Log, McoDeviceRequest mcoRequest)
        {
            Log.Debug("Enter the method PortType");

            // This value is declared outside the rule loop and is reset for each PortList, so a
            // PortList with no PortLists children gets an empty string.
            string finalValue = "";
            // Originals collected across every PortDetails visited, so they can be removed after
            // the first pass over the list has finished.
            List<Mco> removePortMco = new List<Mco>();
            // Stays null until a PortList entry is met; the second pass only uses it inside a
            // PortList match, so it is set by then.
            Mco newPortListsMco = null;
            Mco FirewallRulesData = null;
            // FirstOrDefault takes only the first entry named FirewallRules; when there is none,
            // the method does nothing.
            Mco firewallRulesMco = mcoSetValues.FirstOrDefault(mco => mco.Name.Equals("FirewallRules"));
            if (firewallRulesMco != null)
            {
                // The FirewallRules value is a collection of rule groups, and each group is a list
                // of sibling MCOs.
                var portValues = (firewallRulesMco.Value as Collection<List<Mco>>);
                foreach (var fwRules in portValues)
                {
                    foreach (var rule in fwRules)
                    {
                        if (rule.Name.Equals("RuleConfiguration"))
                        {
                            foreach (var mco in rule.Value as List<Mco>)
                            {
                                if (mco.Name.Equals(PortDetails))
                                {
                                    var portDetailsMcos = mco.Value as List<Mco>;
                                    // Iterating a ToList copy keeps this loop valid if
                                    // portDetailsMcos is changed later.
                                    foreach (var portDetails in portDetailsMcos.ToList())
                                    {
                                        if (portDetails.Name.Equals("PortList"))
                                        {
                                            List<string> finalPortList = new List<string>();
                                            finalValue = "";
                                            List<Mco> portListMcoSet = new List<Mco>();
                                            var portLists = new Collection<Mco>();
                                            try
                                            {
                                                portLists = portDetails.Value as Collection<Mco>;
                                            }
                                            catch (Exception e)
                                            {
                                                Log.Debug("Caught exception while taking portLists " + e.StackTrace);
                                            }
                                            

                                            Log.Debug($"get the values of portList {portLists} {portLists.GetType()}");
                                            try
                                            {
                                                foreach (var portlists in portLists)
                                                {
                                                    if (portlists.Name.Equals("PortLists"))
                                                    {
                                                        // Each PortLists value is added as text and the
                                                        // joined string is rebuilt each time. For example,
                                                        // entries 80 and 443 give "80,443".
                                                        finalPortList.Add(portlists.Value?.ToString());
                                                        finalValue = string.Join(",", finalPortList);
                                                        Log.Debug("Combined the values into comma-separated string" + finalValue);
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                Log.Debug("Caught exception in 'foreach (var portlists in portLists)' " + e.StackTrace);
                                            }
                                            // The whole joined string goes into a single Simple
                                            // MCO, even though it is tagged Integer;
                                            // ProcessSetFirewallMco splits it again.
                                            newPortListsMco = FrameMco("PortLists", finalValue, McoType.Simple, CapabilityValueType.Integer, "cdm-path:FirewallCdm:portList");
                                            Log.Debug("Create a new PortLists MCO for each value");
                                            portListMcoSet.Add(newPortListsMco);
                                            // The rebuilt PortList is a Complex McoSet holding the
                                            // one combined PortLists. The value type is changed
                                            // back to McoCollection on the response side.
                                            FirewallRulesData = FrameMco("PortList", portListMcoSet, McoType.Complex, CapabilityValueType.McoSet, "cdm-path:FirewallCdm:NoTicket:NoIdentifier");
                                            Log.Debug("Creating a new PortList MCO and change the valueType, cdm path and update value");
                                            removePortMco.Add(portDetails);
                                            Log.Debug("Add the MCO to the list of MCOs to be removed");
                                        }
                                    }
                                    // Second pass over a fresh snapshot. The PortList appended
                                    // inside it is not in the snapshot, so it is not visited
                                    // again.
                                    foreach (var portDetails in portDetailsMcos.ToList())
                                    {
                                        if (portDetails.Name.Equals("PortList"))
                                        {
                                            // Removes every original collected so far. Items
                                            // already removed, or items that belong to another
                                            // PortDetails list, leave this list unchanged.
                                            foreach (var item in removePortMco)
                                            {
                                                portDetailsMcos.Remove(item);
                                                Log.Debug("Removing MCOs from portDetailsMco");
                                            }
                                            // Appends the most recently framed PortList, once for
                                            // each PortList entry found in the snapshot.
                                            portDetailsMcos.Add(FirewallRulesData);
                                            Log.Debug("Adding newly created PortList");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the port lists on a response from the per-group strings in the request's
        /// portValue parameter, and prunes empty ranges.
        /// </summary>
        public static void ProcessFirewallRulesMco(Collection<List<Mco>> firewallRulesMco, IEapLogger Log, McoDeviceResponse mcoResponse)
        {
            // Index into portList; it advances once per rule group, not once per PortList.
            int portListIndex = 0;
            // McoResponses is searched as key/value pairs; when nothing matches, the default pair
            // has a null Value, which the next check relies on.
            var mcoTypeWithPortValue = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("Firewall") || a.Key.Name.Equals("FirewallConfiguration"));
            if (mcoTypeWithPortValue.Value != null)
            {
                mcoTypeWithPortValue.Key.ParametersDictionary.TryGetValue("portValue", out object value);
                Log.Debug($"Get the parameter portValue to the response processor  {value} ");

                // Any portValue that is not a List<string>, including a missing one, skips all
                // processing.
                if (value is List<string> portList)
                {
                    // ToList snapshots let RemoveFromMco delete from the underlying lists while
                    // they are being enumerated.
                    firewallRulesMco.ToList().ForEach(rules => {
                        
                        rules.ToList().ForEach(rule => {
                            if (rule.Name.Equals("RuleConfiguration"))
                            {
                                (rule.Value as List<Mco>).ToList().ForEach(item =>
                                {
                                    if (item.Name.Equals("IpDetails"))
                                    {
                                        var ipDetailsMco = (item.Value as List<Mco>);
                                        ipDetailsMco.ToList().ForEach(ip => {
                                            // Only IpRange entries whose list value is empty are
                                            // removed; filled ranges are kept.
                                            if (ip.Name.Equals("IpRange") && (ip.Value as List<Mco>).Count == 0)
                                            {
                                                RemoveFromMco(ipDetailsMco, "IpRange");
                                            }
                                        });
                                    }
                                    if (item.Name.Equals(PortDetails))
                                    {
                                        var portDetailsMco = (item.Value as List<Mco>);
                                        portDetailsMco.ToList().ForEach(ports => {
                                            if (ports.Name.Equals("PortRange") && (ports.Value as List<Mco>).Count == 0)
                                            {
                                                RemoveFromMco(portDetailsMco, "PortRange");
                                            }
                                            // Uses Equals on the value, so this only matches a
                                            // PortList whose value is the boolean false, not an
                                            // empty list.
                                            if(ports.Name.Equals("PortList") && ports.Value.Equals(false))
                                            {
                                                List<Mco> newList = new List<Mco>();
                                                Mco portListMco = null;
                                                
                                                // When there are more rule groups than portValue
                                                // strings, the PortList gets an empty list.
                                                if (portListIndex < portList.Count)
                                                {
                                                    // For example, portList ["80,443", "22"] gives the
                                                    // first group PortLists "80" and "443", and the
                                                    // second group "22".
                                                    var portLists = portList[portListIndex].Split(',');
                                                    foreach (var val in portLists)
                                                    {
                                                        portListMco = FrameMco("PortLists", val, McoType.Simple, CapabilityValueType.Integer, "cdm-path:FirewallCdm:NoTicket:NoIdentifier");
                                                        newList.Add(portListMco);
                                                    }
                                                }
                                                // Replaces the false marker with the rebuilt list of
                                                // PortLists MCOs.
                                                ports.Value = newList;
                                            }
                                        });
                                    }
                                });
                            }
                        });
                        // Runs after each rule group, whether or not that group had a PortList.
                        portListIndex++;
                    });
                }
            }
        }

        /// <summary>
        /// Reverses PortType on the MCO tree. Each combined PortLists string becomes separate
        /// PortLists MCOs, and the PortList value type is set back.
        /// </summary>
        public static void ProcessSetFirewallMco(Collection<List<Mco>> firewallRulesMco, IEapLogger Log, McoDeviceResponse mcoResponse)
        {
            Log.Debug("Enter the method ProcessSetFirewallMco");
            var mcoTypeWithPortValue = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("Firewall") || a.Key.Name.Equals("FirewallConfiguration"));
            if (mcoTypeWithPortValue.Value != null)
            {
                Mco portListsMco = null;
                firewallRulesMco.ToList().ForEach(rules => {
                    rules.ToList().ForEach(rule => {
                        if (rule.Name.Equals("RuleConfiguration"))
                        {
                            (rule.Value as List<Mco>).ToList().ForEach(item =>
                            {
                                if (item.Name.Equals(PortDetails))
                                {
                                    var portDetailsMco = (item.Value as List<Mco>);
                                    foreach (var portDetails in portDetailsMco)
                                    {
                                        if (portDetails.Name.Equals("PortList"))
                                        {
                                            Log.Debug("ValueType changed to McoCollection because before McoSet in requestProcessor");
                                            // The value type is changed through the Capabilities
                                            // dictionary on the existing metadata; other metadata
                                            // fields stay as they were.
                                            portDetails.Metadata.Capabilities["ValueType"] = McoCommonLib.MCObjectModel.ValueType.McoCollection;
                                            var portListsMcos = portDetails.Value as List<Mco>;
                                            List<Mco> newList = new List<Mco>();
                                            foreach (var portList in portListsMcos)
                                            {
                                                if (portList.Name.Equals("PortLists"))
                                                {
                                                    var finalValue = portList.Value?.ToString();
                                                    Log.Debug("Splitting the comma-seperated values");
                                                    // For example, "80,443" gives two PortLists MCOs,
                                                    // "80" and "443".
                                                    var values = finalValue.Split(',');
                                                    foreach (var val in values)
                                                    {
                                                        Log.Debug("finalValue from the comma-seperated string is" + val);
                                                        portListsMco = FrameMco("PortLists", val, McoType.Simple, CapabilityValueType.Integer, "cdm-path:FirewallCdm:NoTicket:NoIdentifier");
                                                        Log.Debug("Creating a new PortLists MCO for each value");
                                                        newList.Add(portListsMco);
                                                        Log.Debug("Adding the newly created PortLists to a list");
                                                    }
                                                }
                                            }
                                            // Entries in the old value that are not named
                                            // PortLists are not copied into the new list.
                                            portDetails.Value = newList;
                                        }
                                    }
                                }
                            });
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Removes every entry whose name equals nodeName, not just the first one.
        /// </summary>
        public static void RemoveFromMco(List<Mco> mcoSetValues, string nodeName)
        {
            // Enumerating a ToList copy lets Remove change mcoSetValues without invalidating the
            // iteration.
            mcoSetValues.ToList().ForEach(valuetoSet => {
                if (valuetoSet.Name.Equals(nodeName))
                {
                    mcoSetValues.Remove(valuetoSet);
                }
            });
        }
        /// <summary>
        /// The selector is only used for McoCollectionSet value types and is ignored otherwise.
        /// </summary>
        public static Mco FrameMco(string mcoName, Object value, McoType type, CapabilityValueType mcoType, string path, string selector = null)
        {
            Mco fMco = new Mco(mcoName, value, type);
            // Uses an absolute identifier holding the CDM path, an empty relative category,
            // version start "0.0", and ReadWrite access with the requested value type.
            fMco.Metadata = new McoMetadata(
                    new Metadata()
                    {
                        Identifier = new Identifier()
                        {
                            relative = false,
                            relativeSpecified = false,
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
                            Start = "0.0"
                        },
                        Capability = new Capability()
                        {
                            Access = CapabilityAccess.ReadWrite,
                            ValueType = mcoType
                        }
                    });
            // A null selector still yields a one-element list, containing null, under
            // SelectorMcos.
            if (mcoType.Equals(CapabilityValueType.McoCollectionSet))
            {
                List<string> selectorList = new List<string>() { selector };
                fMco.Metadata.Capabilities["SelectorMcos"] = selectorList;
            }
            return fMco;
        }
    }
}
