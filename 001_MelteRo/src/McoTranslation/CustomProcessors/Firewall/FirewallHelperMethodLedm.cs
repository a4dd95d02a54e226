/*
 * Deletes the user-defined firewall items from a device over its XML REST interface. For each of
 * four firewall resources, it reads the item IDs as a pipe-separated string. It then sends an HTTP
 * DELETE to that resource's Config path for every ID, using the request's device address and
 * credentials.
 */
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.CodeDom;
using System.Collections.Generic;

namespace McoTranslation.CustomProcessors.Firewall
{
    public class FirewallHelperMethodLedm
    {
        public static void DeleteRule(McoDeviceRequest mcoRequest)
        {
            XmlRestManager xmlRestManager = new XmlRestManager();
            DeviceAddress devAdd = new DeviceAddress() { HostAddress = mcoRequest.DeviceAddress };
            // Maps each resource path to the selector that lists its deletable IDs: custom rules,
            // custom address and service templates, and user-configured services.
            Dictionary<string, string> rulesSettingMap = new Dictionary<string, string>
            {
                { "/Firewall/Rules", "/fwdyn:Rules/fw:Custom/fw:ID" },
                { "/Firewall/AddressTemplates", "/fwdyn:AddressTemplates/fw:AddressTemplate[fw:Type='custom']" +  "/fw:ID" },
                { "/Firewall/ServiceTemplates", "/fwdyn:ServiceTemplates/fw:ServiceTemplate[fw:Type='custom']" +"/fw:ID" },
                { "/Firewall/Services", "/fwdyn:Services/fw:Service[fw:ConfiguredBy='user']" +"/fw:ID" }
            };
           

            foreach (var rulenNodeName in rulesSettingMap)
            {
                XmlRestSetting getSetting = new XmlRestSetting(rulenNodeName.Key, rulenNodeName.Value);
                getSetting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
                string ruleIDList = xmlRestManager.GetSettingValue(devAdd, getSetting);
                if (!String.IsNullOrEmpty(ruleIDList))
                {
                    // For example, "3|5" under /Firewall/Rules deletes /Firewall/Rules/Config/3
                    // and then /Firewall/Rules/Config/5.
                    string[] ruleIDs = ruleIDList.Split('|');
                    foreach (string ruleIDListEntry in ruleIDs)
                    {
                        // Entries that do not parse as integers are skipped silently.
                        if (Int32.TryParse(ruleIDListEntry, out int ruleId))
                        {
                            XmlRestSetting setSetting = new XmlRestSetting(String.Format("{0}/Config/{1}", rulenNodeName.Key, ruleId), string.Empty);
                            setSetting.SetOperation = XmlRestOperationType.HttpDelete;
                            setSetting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;

                            EapHttpResponseMessage<string> response = xmlRestManager.SetRawData(devAdd, setSetting, string.Empty);
                            string responseContent = response.Content;
                        }
                    }
                }
            }
        }
    }
}
