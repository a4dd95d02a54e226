/*
 * Checks that every id passed in as the last result exists among the dd:IDNumber values read from
 * /DevMgmt/EmailAlertSubDyn.xml on the device. If any id is not found, the step fails with
 * InvalidInput; otherwise the list is passed on unchanged.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Step to verify that the requested email alert ids exist on the device
    /// </summary>
    internal class PipelineStepRetrieveId : PipelineStep
    {
        private List<Object> idList = new List<object>();

        protected override bool Execute(out object stepResult)
        {
            // LastResult must be a List<object>; the cast throws for any other type.
            var beforeOrPartialList = (List<Object>)Pipeline.LastResult;
            GetValuesFromDevice("/DevMgmt/EmailAlertSubDyn.xml");

            // Except uses default equality, so requested ids must be strings to match the InnerXml
            // values. For example, a request for {"1","3"} against device ids {"1","2"} leaves "3"
            // and fails the step.
            bool containsItem = beforeOrPartialList.Except(idList).Any();

            if (containsItem)
            {
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                stepResult = null;
                return false;
            }

            stepResult = beforeOrPartialList;
            return true;
        }

        private void GetValuesFromDevice(string userMappingUrl)
        {
            EapNetworkLib.XmlRestManager xmlRestManager = new EapNetworkLib.XmlRestManager(null);
            EapNetworkLib.XmlRestSetting xmlRestSetting = new EapNetworkLib.XmlRestSetting(userMappingUrl, ".");
            xmlRestSetting.DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials;

            EapNetworkLib.DeviceAddress deviceAddress = new EapNetworkLib.DeviceAddress { HostAddress = Pipeline.Access.Address };
            var emailAlertSubXml = EapXmlRepository.EapXDocument.CreateXmlDocument(xmlRestManager.GetSettingValue(deviceAddress, xmlRestSetting));

            string tagName = "dd:IDNumber";
            XmlNodeList childNodeList = emailAlertSubXml?.GetElementsByTagName(tagName);
            // If the document could not be built, no ids are added to idList.
            if (childNodeList == null)
            {
                return;
            }

            foreach (XmlNode childNode in childNodeList)
            {
                // Each id is stored as the element's inner XML text, which is a string.
                this.idList.Add(childNode.InnerXml);
            }
        }
    }
}
