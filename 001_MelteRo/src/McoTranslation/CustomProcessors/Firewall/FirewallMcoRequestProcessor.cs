/*
 * Adapts a firewall MCO request before it reaches a device, using the device's firewall capability
 * document. For a Set, the capability text comes from the MCO's CdmCapabilities parameter or,
 * failing that, from a REST fetch. It is stored in capabilityResponse and passed to helpers. Those
 * helpers cut adapter lists down to supported adapters and replace each rule's PortDetails with a
 * known-service MCO. For a Get, the device's firewall configuration is read and the known-service
 * names found in its rules are saved as parameters on the firewall MCO. Failures are logged,
 * mapped to NotFound or Unauthorized parameters when the inner exception carries those HTTP
 * statuses, and reported by returning false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EapNetworkLib;
using MelteRo;
using System.Net;
using McoTranslation.CustomProcessors.Firewall;
using System.Xml.Linq;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.Firewall
{
	/// <summary>
	/// The constructor hands the request and operation type to the base class, and Process reads
	/// them back as mcoRequest and operationType to choose its branch.
	/// </summary>
	public class FirewallMcoRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Capability text for the current Set call. It is written once in Process before any
        /// sub-MCO is handled, then passed explicitly to each helper; the Get branch never reads
        /// it.
        /// </summary>
        private string capabilityResponse;

        /// <summary>
        /// MCO names compared with string.Equals, which is ordinal and case-sensitive, so a name
        /// differing only in case is not matched.
        /// </summary>
        private readonly string interfaceSettings = "InterfaceSettings";
        private readonly string adapterList = "AdapterList";
        private readonly string allInterfaceEnabled = "AllInterfaceEnabled";
        private readonly string firewallRules = "FirewallRules";
        private readonly string ruleInterfaceSettings = "RuleInterfaceSettings";
        private readonly string ruleConfiguration = "RuleConfiguration";
        private readonly string portDetails = "PortDetails";
        private readonly string networkService = "NetworkService";
        /// <summary>
        /// Device REST paths: the capability document read by GetCapabilityValue and the
        /// configuration read in the Get branch of Process.
        /// </summary>
        private readonly string url = @"/cdm/firewall/v1/capabilities";
        private readonly string configUrl = @"/cdm/firewall/v1/configuration";
        /// <summary>
        /// Key of the firewall MCO parameter that, when present with a non-null value, supplies the
        /// capability text directly so no capability request is made.
        /// </summary>
        private readonly string CdmCapabilities = "CdmCapabilities";

        /// <summary>
        /// Shape of one entry in capability.supportedNetworkServices; Json.NET fills these
        /// properties from the entry's keys, and both known-service builders match on name.
        /// </summary>
        public class SupportedNetworkServices
        {
            public string name { get; set; }
            public string serviceIdentifier { get; set; }
            public string protocol { get; set; }
            public string direction { get; set; }
            public string portType { get; set; }
            public string port { get; set; }
        }

        public FirewallMcoRequestProcessor(Message.McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Returns true when the branch for the current operation finishes without throwing; an
        /// operation type that is neither Set nor Get skips both branches and also returns true.
        /// </summary>
        public override bool Process(string mcoName)
        {
            // Picks the first MCO whose name equals mcoName exactly; the result is null when none
            // matches.
            var firewall = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(mcoName));
            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    Log.Debug("Started with FirewallMcoRequestProcessor");
                    if (firewall.Value!= null)
                    {
                        // Children of the firewall MCO, such as InterfaceSettings and
                        // FirewallRules; the helpers edit these lists in place, so the changes
                        // stay inside mcoRequest.
                        var firewallSubMco = firewall.Value as List<Mco>;
                        // When the key is missing, FirstOrDefault yields a default pair whose
                        // Value is null, so the else branch fetches the capabilities over REST
                        // instead.
                        if (firewall.ParametersDictionary.Count != 0 && firewall.ParametersDictionary.FirstOrDefault(x => x.Key.Equals(CdmCapabilities)).Value != null)
                        {
                            Log.Debug("FirewallMcoRequestProcessor for cdm devices");
                            capabilityResponse = firewall.ParametersDictionary.FirstOrDefault(x => x.Key.Equals(CdmCapabilities)).Value.ToString();
                        }
                        else
                            capabilityResponse = GetCapabilityValue();

                        // Each child is dispatched by name; a child matching neither
                        // InterfaceSettings nor FirewallRules is left untouched.
                        firewallSubMco.ForEach(mco =>
                        {
                            if (mco.Name.Equals(interfaceSettings))
                            {
                                ProcessInterfaceSettingsMco(mco.Value as List<Mco>, capabilityResponse);
                            }
                            if (mco.Name.Equals(firewallRules))
                            {
                                (mco.Value as Collection<List<Mco>>).ToList().ForEach(rules =>
                                {
                                    // Each inner list holds the sub-MCOs of one rule, so adapter
                                    // pruning and known-service replacement apply to that rule
                                    // alone.
                                    rules.ToList().ForEach(rule =>
                                    {
                                        if (rule.Name.Equals(ruleInterfaceSettings))
                                        {
                                            ProcessRuleInterfaceSettings(rule.Value as List<Mco>, capabilityResponse);
                                        }
                                        if (rule.Name.Equals(ruleConfiguration))
                                        {
                                            // Kept so the known-service MCO can be appended to
                                            // this rule and PortDetails removed from it; the
                                            // ToList copy below keeps those edits from disturbing
                                            // the enumeration.
                                            var ruleConfigurationMco = rule.Value as List<Mco>;
                                            ruleConfigurationMco.ToList().ForEach(item =>
                                            {
                                                if (item.Name.Equals(portDetails))
                                                {
                                                    (item.Value as List<Mco>).ToList().ForEach(port =>
                                                    {
                                                        // Runs only at the Cdm level; the helper receives
                                                        // the whole firewall child list, an empty port value
                                                        // and the request.
                                                        if (mcoRequest.MCInfo.Level == MCLevel.Cdm && port.Name.Equals("PortList"))
                                                        {
                                                            //To frame PortList Mco for CdmDevice
                                                            var portValue = string.Empty;
                                                            Log.Debug("Replacing the PortList mco");
                                                            FirewallHelperMethod.PortType(firewallSubMco, portValue, Log, mcoRequest);
                                                        }
                                                        if (port.Name.Equals(networkService))
                                                        {
                                                            Log.Debug("Executing " + item.Name + " : " + port.Name);

                                                            // The requested service name, later matched against
                                                            // supportedNetworkServices[].name in the capability
                                                            // text.
                                                            string NetworkServiceValue = port.Value.ToString();
                                                            Mco ruleMco;

                                                            //For CDM devices KnownServiceIdentifier is supported from Capability xml. 
                                                            //Based on the value of NetworkService added name or knownServiceIdentifier in configuration xml.
                                                            //For Non-CDM set the knownService name in configuration xml
                                                            if (firewall.ParametersDictionary.Count != 0 && firewall.ParametersDictionary.FirstOrDefault(x => x.Key.Equals("SupportsKnownServiceIdentifier")).Value?.ToString() == "true")
                                                            {
                                                                //For CDM, supports serviceIdentifier mco
                                                                ruleMco = ProcessKnownServiceMcoForCdm(NetworkServiceValue, capabilityResponse);
                                                                // The Cdm variant adds a single ServiceIdentifier
                                                                // MCO. For example, NetworkService "svcA" with the
                                                                // capability entry {name:"svcA",
                                                                // serviceIdentifier:"id-a"} yields ServiceIdentifier
                                                                // "id-a" at path knownServiceIdentifier.
                                                                ruleConfigurationMco.Add(ruleMco);
                                                            }
                                                            else
                                                            {
                                                                // The other path adds a full KnownService group
                                                                // carrying name, identifier, protocol, direction,
                                                                // port type and port.
                                                                ruleMco = ProcessKnownServiceMco(NetworkServiceValue, capabilityResponse);
                                                                ruleConfigurationMco.Add(ruleMco);
                                                            }

                                                            // Removing every PortDetails entry after the add
                                                            // leaves the known-service MCO in its place.
                                                            // Iterating a copy lets Remove run on the live list.
                                                            var mcos = ruleConfigurationMco.ToList();
                                                            mcos.ForEach(y =>
                                                            {
                                                                if (y.Name.Equals(portDetails))
                                                                {
                                                                    ruleConfigurationMco.Remove(y);
                                                                }
                                                            });
                                                        }
                                                    });
                                                }
                                            });
                                        }
                                    });
                                });
                            }
                        });
                    }
                }

                //In get Scenario, below code is required to retrieve and parse knownserviceName which will be used as part of post scenario to do setvol request to missing file remote services.Hence while retrieving the Firewall config, we also retrieve this knownServiceName
                if (operationType == RequestOperationType.Get)
                {
                    // The configuration is read only when a matching firewall MCO exists; the
                    // request changes only by the parameters added below.
                    if (firewall != null)
                    {
                        //Make GetConfig rest get call
                        JsonRestManager networkManager = new JsonRestManager();
                        JsonRestSetting setting = new JsonRestSetting(configUrl, "$");
                        setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
                        DeviceAddress address = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };
                        // An exception thrown by this call goes to the catch block, which inspects
                        // its inner exception for an HTTP status.
                        string strGetConfigResult = networkManager.GetSettingValue(address, setting);
                        JObject GetconfigResult = JObject.Parse(strGetConfigResult);
                        Log.Debug("Get the response from " + configUrl + " and parse");

                        //Retrieve the firewall rules from the configuration
                        JArray FirewallConfig = GetconfigResult["firewallRules"] as JArray;

                        //Gets you the knownservice name and assign to variable
                        if (FirewallConfig != null)
                        {
                            // AddParameter is called for both keys once per rule that has a
                            // non-empty known-service name, so two such rules mean two calls for
                            // each key. How repeated keys are stored depends on AddParameter.
                            foreach (JToken FirewallRule in FirewallConfig)
                            {
                                // The null-conditional operators give null when knownService or
                                // its name is absent, so such rules are skipped by the check
                                // below.
                                string strknownServiceName = FirewallRule["ruleConfiguration"]["knownService"]?["name"]?.ToString();
                                Log.Debug("selecting the token and get the value " + strknownServiceName);
                                //Before adding parameter to firewall mco, revalidation should be done if the parsed knownservice name is not null or empty
                                if (!string.IsNullOrEmpty(strknownServiceName))
                                {
                                    Log.Debug("knownServiceName is not equal to null");

                                    //Saving the knownservicename  in Firewall mco context as parameter for setting them up post set vol call
                                    firewall.AddParameter("knownServiceName", strknownServiceName);

                                    if (strknownServiceName != null || strknownServiceName != string.Empty)
                                    {
                                        //Fetch the knowservice mco from LocalMco to use its value as part of setvol call to remote services files for creating call to them and for their responses to come
                                        var portDetailsMco = McoHelper.GetMcos(MCFamily.EnterpriseMfp).FirstOrDefault(m => m.Name.Equals("PortDetails"));
                                        firewall.AddParameter("AddPortDetailsMco", portDetailsMco);
                                    }
                                }
                            }
                        }
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                // The logged text joins the exception type and message with the inner message when
                // there is one.
                var message = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                message = (ex.InnerException != null) ? message + " InnerException= " + ex.InnerException.Message : message;
                Log.Error("The details of the error occured for " + "FirewallMcoRequestProcessor" + ": " + message);

                // Only an inner EapWebProtocolException maps to a status parameter; any other
                // failure just returns false. Such exceptions can come from GetCapabilityValue,
                // which rethrows, or from the configuration call in the Get branch.
                var exception = (ex.InnerException != null) ? ex.InnerException as EapWebProtocolException : null;
                if (exception != null)
                {
                    if (exception.Status == HttpStatusCode.NotFound)
                    {
                        //In case of failed request as NotFound or no connection No data is populated. Hence frame the MCO as "NotFound" - This will be catch in Remotecdm.cs to diplay "ErrorOption" with error type "RestUrlNotFound"
                        firewall.AddParameter("NotFound","");
                    }
                    else if (exception.Status == HttpStatusCode.Unauthorized || exception.Status == HttpStatusCode.Forbidden)
                    {
                        // 401 and 403 both map to the same Unauthorized marker, with an empty
                        // value.
                        firewall.AddParameter("Unauthorized","");
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Keeps only adapters listed in capability.supportedNetworkAdapters and marks each kept
        /// one with FirewallEnabled set to "true". Example: with supported ["eth0"] and adapter
        /// entries valued "eth0" and "wifi0", the eth0 entry gains FirewallEnabled and the wifi0
        /// entry is removed. Empty capability text leaves the supported list empty, so every
        /// adapter is removed.
        /// </summary>
        private void ProcessInterfaceSettingsMco(List<Mco> interfaceSettingsValue, string capabilityResponse)
        {
            Log.Debug("Executing ProcessInterfaceSettingsMco");
            interfaceSettingsValue.ToList().ForEach(item =>
            {
                if (item.Name.Equals(adapterList))
                {
                    List<string> supportedAdaptersList = new List<string>();
                    if (!string.IsNullOrEmpty(capabilityResponse))
                    {
                        // A missing capability or supportedNetworkAdapters token makes the
                        // null-conditional chain return null, leaving the supported list empty.
                        JToken capabilityValues = JObject.Parse(capabilityResponse).SelectToken("capability");
                        var supportedAdaptersValue = capabilityValues?.SelectToken("supportedNetworkAdapters")?.ToList();
                        if (supportedAdaptersValue != null)
                        {
                            supportedAdaptersList = supportedAdaptersValue.Values<string>().ToList();
                        }
                    }
                    // Each element is one adapter's list of sub-MCOs, whose values are compared
                    // with the supported names.
                    var adapterListMco = item.Value as Collection<List<Mco>>;
                    adapterListMco.ToList().ForEach(adapter =>
                    {
                        adapter.ToList().ForEach(adapterName =>
                        {
                            // Matching is per sub-MCO. An adapter gains a FirewallEnabled entry
                            // for each sub-MCO whose value is supported and is removed for each
                            // one that is not.
                            if (supportedAdaptersList.Any(adapters => adapters.Equals(adapterName.Value)))
                            {
                                var firewallEnabled = FrameMco("FirewallEnabled", "true", McoType.Simple, CapabilityValueType.String, "firewallEnabled");
                                adapter.Add(firewallEnabled);
                            }
                            else
                            {
                                adapterListMco.Remove(adapter);
                            }
                        });
                    });
                    //In Dune devices, If no supported adapter is present then the "allInterfaceEnabled" property value has to be modified to false.
                    if (adapterListMco.Count == 0)
                    {
                        // Iterates a copy, so the AdapterList entry can be removed from the live
                        // list while AllInterfaceEnabled is set to "false".
                        interfaceSettingsValue.ToList().ForEach(subMco =>
                        {
                            if (subMco.Name.Equals(allInterfaceEnabled))
                            {
                                subMco.Value = "false";
                            }
                            if (subMco.Name.Equals(adapterList))
                            {
                                interfaceSettingsValue.Remove(subMco);
                            }
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Same pruning as for interface settings, but here AdapterList is a flat list of adapter
        /// MCOs and no FirewallEnabled marker is added. Example: with supported ["eth0"] and
        /// entries "eth0" and "wifi0", only eth0 remains. If none remain, AllInterfaceEnabled
        /// becomes "systemSettings" and AdapterList is dropped.
        /// </summary>
        private void ProcessRuleInterfaceSettings(List<Mco> ruleInterfaceSettingsValue, string capabilityResponse)
        {
            Log.Debug("Executing ProcessRuleInterfaceSettings");
            ruleInterfaceSettingsValue.ToList().ForEach(item =>
            {
                if (item.Name.Equals(adapterList))
                {
                    List<string> supportedAdaptersList = new List<string>();
                    if (!string.IsNullOrEmpty(capabilityResponse))
                    {
                        JToken capabilityValues = JObject.Parse(capabilityResponse).SelectToken("capability");
                        var supportedAdaptersValue = capabilityValues?.SelectToken("supportedNetworkAdapters")?.ToList();
                        if (supportedAdaptersValue != null)
                        {
                            supportedAdaptersList = supportedAdaptersValue.Values<string>().ToList();
                        }
                    }
                    var adapterListMco = item.Value as List<Mco>;
                    // RemoveAll drops each adapter whose value matches no supported name, so an
                    // empty supported list removes them all.
                    adapterListMco.RemoveAll(a =>
                            { return !supportedAdaptersList.Any(x => x.Equals(a.Value)); }
                    );
                    //In Dune devices, If no supported adapter is present then the "allInterfaceEnabled" property value has to be modified to systemSettings.
                    if (adapterListMco.Count == 0)
                    {
                        ruleInterfaceSettingsValue.ToList().ForEach(subMco =>
                        {
                            if (subMco.Name.Equals(allInterfaceEnabled))
                            {
                                subMco.Value = "systemSettings";
                            }
                            if (subMco.Name.Equals(adapterList))
                            {
                                ruleInterfaceSettingsValue.Remove(subMco);
                            }
                        });
                    }
                }
            });
        }
        /// <summary>
        /// Builds a KnownService complex MCO whose six children start as empty strings. They are
        /// filled from the first supportedNetworkServices entry whose name equals the requested
        /// one, and stay empty when nothing matches or there is no capability text. Example: a
        /// request for "svcA" with the entry {name:"svcA", protocol:"tcp", port:"8080"} gives Name
        /// "svcA", Protocol "tcp" and Port "8080".
        /// </summary>
        private Mco ProcessKnownServiceMco(string networkServiceType, string capabilityResponse)
        {
            Log.Debug("Executing ProcessKnownServiceMco");
            var knownService = FrameMco("KnownService", "", McoType.Complex, CapabilityValueType.McoSet, "knownService");
            var name = FrameMco("Name", "", McoType.Simple, CapabilityValueType.String, "name");
            var serviceIdentifier = FrameMco("ServiceIdentifier", "", McoType.Simple, CapabilityValueType.String, "serviceIdentifier");
            var protocol = FrameMco("Protocol", "", McoType.Simple, CapabilityValueType.Enumeration, "protocol");
            var direction = FrameMco("Direction", "", McoType.Simple, CapabilityValueType.Enumeration, "direction");
            var portType = FrameMco("PortType", "", McoType.Simple, CapabilityValueType.Enumeration, "portType");
            var port = FrameMco("Port", "", McoType.Simple, CapabilityValueType.Integer, "port");

            var subMco = new List<Mco>();
            subMco.Add(name);
            subMco.Add(serviceIdentifier);
            subMco.Add(protocol);
            subMco.Add(direction);
            subMco.Add(portType);
            subMco.Add(port);

            // The children are attached before they are filled; later assignments still show up
            // because the list holds these same Mco objects.
            knownService.Value = subMco;
            if (!string.IsNullOrEmpty(capabilityResponse))
            {
                var capabilityValues = JObject.Parse(capabilityResponse).SelectToken("capability")?.SelectToken("supportedNetworkServices")?.ToList();
                if (capabilityValues != null)
                {
                    foreach (var supportedServices in capabilityValues)
                    {
                        // Each entry is reserialized and mapped onto SupportedNetworkServices;
                        // Equals is then called on its name, so every entry is read as having a
                        // name.
                        var serviceObject = JsonConvert.DeserializeObject<SupportedNetworkServices>(supportedServices.ToString());
                        if (serviceObject.name.Equals(networkServiceType))
                        {
                            name.Value = serviceObject.name;
                            serviceIdentifier.Value = serviceObject.serviceIdentifier;
                            protocol.Value = serviceObject.protocol;
                            direction.Value = serviceObject.direction;
                            portType.Value = serviceObject.portType;
                            port.Value = serviceObject.port;
                            // break keeps the first matching entry when names repeat.
                            break;
                        }
                    }
                }
            }
            return knownService;
        }

        /// <summary>
        /// Returns only a ServiceIdentifier MCO at path knownServiceIdentifier. It holds the
        /// serviceIdentifier of the first entry whose name matches, or an empty string when nothing
        /// matches or there is no capability text.
        /// </summary>
        private Mco ProcessKnownServiceMcoForCdm(string networkServiceType, string capabilityResponse)
        {
            Log.Debug("Executing ProcessKnownServiceMcoForCdm");
            var serviceIdentifier = FrameMco("ServiceIdentifier", "", McoType.Simple, CapabilityValueType.String, "knownServiceIdentifier");
            if (!string.IsNullOrEmpty(capabilityResponse))
            {
                var capabilityValues = JObject.Parse(capabilityResponse).SelectToken("capability")?.SelectToken("supportedNetworkServices")?.ToList();
                if (capabilityValues != null)
                {
                    foreach (var supportedServices in capabilityValues)
                    {
                        var serviceObject = JsonConvert.DeserializeObject<SupportedNetworkServices>(supportedServices.ToString());
                        if (serviceObject.name.Equals(networkServiceType))
                        {
                            serviceIdentifier.Value = serviceObject.serviceIdentifier;
                            break;
                        }
                    }
                }
            }
            return serviceIdentifier;
        }

        /// <summary>
        /// Every MCO built in this class comes from here. The path becomes a relative identifier,
        /// the category is relative and empty, the version start is fixed, access is read-write and
        /// mcoType sets the value type.
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            var rebootRequired = new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new Metadata
                {
                    Identifier = new Identifier { relative = true, relativeSpecified = true, Value = path },
                    Category = new Category { relative = true, relativeSpecified = true, Value = "" },
                    MCVersion = new MCVersion { Start = "8.1" },
                    Capability = new Capability { Access = CapabilityAccess.ReadWrite, ValueType = mcoType }
                })
            };
            return rebootRequired;
        }

        /// <summary>
        /// Reads the capability document from the device's capabilities path and returns the raw
        /// response body; callers parse that text with JObject.Parse.
        /// </summary>
        private string GetCapabilityValue()
        {

            try
            {
                var networkManager = new XmlRestManager();
                var setting = new XmlRestSetting(url, ".");
                setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
                DeviceAddress address = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };
                var result = networkManager.GetRawData(address, setting);
                string output = result.Content;
                // The full capability text is logged at debug level before it is returned.
                Log.Debug("Capability value: " + output);
                return output;
            }
            catch (Exception ex)
            {
                var message = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                message = (ex.InnerException != null) ? message + " InnerException= " + ex.InnerException.Message : message;
                Log.Error("The details of the error occured for " + "GetCapabilityValue()" + ": " + message);
                // throw; keeps the original stack, so the catch in Process can still inspect the
                // inner exception and map its HTTP status.
                throw;
            }
        }
	}
}
