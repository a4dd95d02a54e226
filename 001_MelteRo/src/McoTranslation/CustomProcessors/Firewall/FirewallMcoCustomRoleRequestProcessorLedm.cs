/*
 * Rewrites a Set request's FirewallCustomRules Mco into an LEDM firewall rules XML payload.
 * Process moves that Mco to the end of the request's list and, for each entry in every rule set,
 * reads /Firewall/Rules from the device and, on a non-null reply, calls
 * FirewallHelperMethodLedm.DeleteRule. When the reply holds exactly 10 ID elements, Process tags
 * the Mco with a CustomRulesID parameter. ProcessFirewallCustomRules then builds a fwdyn Rules
 * document from the rule sets, stores it as the value of a FirewallCustomRulesDummy Mco and swaps
 * that Mco in for the original. Both methods reassign mcoRequest.mcos, and Get requests or
 * requests without the Mco are returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.Firewall
{
    /// <summary>
    /// Processing the Role Based Firewall for Ledm 2.2
    /// </summary>
    public class FirewallMcoCustomRoleRequestProcessorLedm : McoRequestProcessor
    {
        /// <summary>
        /// Static, so one logger instance is shared by every processor instance.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Initializes a new instance of the FirewallMcoCustomRoleRequestProcessorLedm class
        /// </summary>
        /// <param name="mcoRequest">some mco's in which to process</param>
        /// <param name="operationType">get/set operation type</param>
        public FirewallMcoCustomRoleRequestProcessorLedm(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Performss the processing on the aggregate FirewallCustomRules Mco
        /// </summary>
        /// <param name="mcoName">The Mco name that we need to process</param>
        /// <returns>Always returns true</returns>
        public override bool Process(string mcoName)
        {
            // Working copy used for reordering; it is written back to mcoRequest.mcos once the
            // order is settled.
            List<Mco> mcoList = mcoRequest.mcos.ToList();
            Mco firewallCustomRules = mcoRequest.mcos.FirstOrDefault(a => a.Name.Equals("FirewallCustomRules"));
            // Only Set requests that contain FirewallCustomRules are processed; every other
            // request falls through to the final return with its Mco collection untouched.
            if (operationType == RequestOperationType.Set && firewallCustomRules != null)
            {
                // Moves FirewallCustomRules to the end, e.g. [A, FirewallCustomRules, B] becomes
                // [A, B, FirewallCustomRules]; with a single Mco the order is already final.
                if (mcoRequest.mcos.Count > 1)
                {
                    var index = mcoList.IndexOf(firewallCustomRules);
                    if (index >= 0)
                    {
                        mcoList.RemoveAt(index);
                        mcoList.Add(firewallCustomRules);
                    }
                }

                // Runs even when nothing was moved, so the request always gets a fresh collection
                // built from the list.
                mcoRequest.mcos = new Collection<Mco>(mcoList);
                // The value is expected to be a collection of rule sets, each a list of field
                // Mcos; any other type gives null, which skips both the loop and the payload
                // build.
                var mcoValue = firewallCustomRules.Value as Collection<List<Mco>>;

                foreach (var mcoSet in mcoValue ?? Enumerable.Empty<List<Mco>>())
                {
                    foreach (var mco in mcoSet)
                    {
                        if (mco.Name.Equals("ID"))
                        {
                            // Replaces the ID value with its string form, or null when it was
                            // null, before the payload is built from it.
                            var id = mco.Value?.ToString();
                            mco.Value = id;
                        }

                        // A new REST manager and setting are created and the device is queried
                        // once for every field Mco, not once per rule set.
                        XmlRestManager forRestManager = new XmlRestManager();
                        XmlRestSetting setting = new XmlRestSetting("/Firewall/Rules", ".");
                        setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
                        DeviceAddress deviceAddress = new DeviceAddress() { HostAddress = mcoRequest.DeviceAddress };
                        var result = forRestManager.GetSettingValue(deviceAddress, setting);
                        // A null reply skips the delete and the limit check for that field.
                        if (result != null)
                        {
                            FirewallHelperMethodLedm.DeleteRule(mcoRequest);
                            XDocument xDoc = XDocument.Parse(result);
                            XNamespace fwdynLedmNs = "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05";
                            XNamespace fwLedmNs = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                            var encryptionId = xDoc.Descendants(fwdynLedmNs + "Rules").Descendants(fwLedmNs + "Custom").Descendants(fwLedmNs + "ID");
                            List<int> encryptionIDs = new List<int>();
                            foreach (XElement xel in encryptionId)
                            {
                                if (int.TryParse(xel.Value, out int options))
                                {
                                    encryptionIDs.Add(options);
                                }
                            }

                            // Counts every fw:ID element anywhere in the reply, not only those
                            // under Rules/Custom.
                            var lastKeyUpdated = xDoc.Descendants(fwLedmNs + "ID").Count();

                            // The flag is set only when the count is exactly 10. The parameter
                            // carries that count into ProcessFirewallCustomRules, which checks
                            // only whether the key is present.
                            if (lastKeyUpdated.Equals(10))
                            {
                                firewallCustomRules.AddParameter("CustomRulesID", lastKeyUpdated);
                                Log.Debug("If the Rule limit exceeds then return failure");
                            }
                        }
                    }
                }

                // Reached only with a non-null rule collection; an empty collection still produces
                // a Rules element with no Custom children.
                if (mcoValue != null)
                {
                    ProcessFirewallCustomRules(firewallCustomRules, mcoValue, mcoList, mcoRequest);
                }
            }

            // The result does not depend on anything above, so callers cannot detect a failure
            // from it.
            return true;
        }

        /// <summary>
        /// Actually performs the processing logic on FirewallCustomRules Mco
        /// This constructs the XDocument using the incoming mco input
        /// </summary>
        /// <param name="firewallCustomRules">The FirewallCustomRules Mco</param>
        /// <param name="mcoValue">The FirewallCustomRules Mco's value which is a collection</param>
        /// <param name="mcoList">The list of Mcos from the input plugin</param>
        /// <param name="mcoRequest">The instance of message from respective input plugin</param>
        private void ProcessFirewallCustomRules(Mco firewallCustomRules, Collection<List<Mco>> mcoValue, List<Mco> mcoList, McoRequest mcoRequest)
        {
            // Single throws if the MCFamily's Mco definitions contain no FirewallCustomRulesDummy
            // entry or more than one.
            Mco newFirewallCustomRules = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("FirewallCustomRulesDummy"));
            // The presence of the key, not its value, is passed on: the new Mco gets the parameter
            // with an empty string.
            if (firewallCustomRules.ParametersDictionary.Keys.Contains("CustomRulesID"))
            {
                newFirewallCustomRules.AddParameter("CustomRulesID", string.Empty);
            }

            List<XElement> customRuleXElementList = new List<XElement>();
            XNamespace fwdynLedmNs = "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05";
            XNamespace xmlnsXsi = "http://www.w3.org/2001/XMLSchema-instance";
            XNamespace fwLedmNs = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
            foreach (var mcoSet in mcoValue)
            {
                // Each rule starts as a template with all six children in fixed order, so a rule
                // set missing a field still emits that element, empty.
                var customRuleXElement = new XElement(
                    fwLedmNs + "Custom",
                    new XElement(fwLedmNs + "ID", string.Empty), new XElement(fwLedmNs + "Status", string.Empty),
                    new XElement(fwLedmNs + "AddressTemplate", string.Empty), new XElement(fwLedmNs + "ServiceTemplate", string.Empty),
                    new XElement(fwLedmNs + "Precedence", string.Empty), new XElement(fwLedmNs + "Action", string.Empty));
                foreach (Mco mco in mcoSet)
                {
                    // Field Mcos with other names are ignored. If a name appears twice in one set,
                    // the later value wins, and a null value becomes an empty element.
                    switch (mco.Name)
                    {
                        case "ID":
                            var cXElement = customRuleXElement.Element(fwLedmNs + "ID");
                            cXElement.Value = mco.Value == null ? string.Empty : mco.Value.ToString();
                            break;
                        case "Status":
                            var sXElement = customRuleXElement.Element(fwLedmNs + "Status");
                            sXElement.Value = mco.Value == null ? string.Empty : mco.Value.ToString();
                            break;
                        case "AddressTemplate":
                            var adtXElement = customRuleXElement.Element(fwLedmNs + "AddressTemplate");
                            adtXElement.Value = mco.Value == null ? string.Empty : mco.Value.ToString();
                            break;
                        case "ServiceTemplate":
                            var sTXElement = customRuleXElement.Element(fwLedmNs + "ServiceTemplate");
                            sTXElement.Value = mco.Value == null ? string.Empty : mco.Value.ToString();
                            break;
                        case "Precedence":
                            var pXElement = customRuleXElement.Element(fwLedmNs + "Precedence");
                            pXElement.Value = mco.Value == null ? string.Empty : mco.Value.ToString();
                            break;
                        case "Action":
                            var aXElement = customRuleXElement.Element(fwLedmNs + "Action");
                            aXElement.Value = mco.Value == null ? string.Empty : mco.Value.ToString();
                            break;
                    }
                }

                customRuleXElementList.Add(customRuleXElement);
            }

            // The root declares the xsi, fwdyn and fw prefixes and a schemaLocation, then holds
            // one Custom element per rule set in input order.
            var wXElement = new XElement(
                fwdynLedmNs + "Rules",
                new XAttribute(XNamespace.Xmlns + "xsi", xmlnsXsi), new XAttribute(XNamespace.Xmlns + "fwdyn", fwdynLedmNs), new XAttribute(XNamespace.Xmlns + "fw", fwLedmNs), new XAttribute(xmlnsXsi + "schemaLocation", @"http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05 ../../schemas/FirewallConfigDyn.xsd"),
                customRuleXElementList);
            var xDoc = new XDocument(wXElement);
            string payloadString = xDoc.ToString();
            // The serialized XML string becomes the value of the dummy Mco sent in place of the
            // original.
            newFirewallCustomRules.Value = payloadString;
            // The original Mco is removed and the dummy is appended, so the replacement keeps the
            // last position set up in Process.
            mcoList.Remove(firewallCustomRules);
            mcoList.Add(newFirewallCustomRules);
            // The request's collection is replaced again, so the final request carries the dummy
            // Mco instead of FirewallCustomRules.
            mcoRequest.mcos = new Collection<Mco>(mcoList);
        }
    }
}
