/*
 * Reads the device's SNTP time-service XML, turns it into a configuration request and leaves it in
 * the pipeline parameters for a later post step. Execute strips three status elements, appends an
 * ActionType of "config" to the first SyncSetting element, writes valueToSet into the node that
 * the xpath parameter selects, then stores the document as "formBody" together with an "action"
 * path. PipelineStepPostHttpForm reads those two parameters, so this step must come before it.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Xml;

    using MelteRo;
    using EapNetworkLib;
    using EapXmlRepository;
    using Pipes;

    /// <summary>
    /// Prepares the time service XML document with the value to set and stores it as form body for a following post step.
    /// </summary>
    class PipelineStepNtsXml : PipelineStep
    {
        #region xml 

        /// <summary>
        /// Injected manager; while it is null, the xml getter builds a new XmlRestManager on every
        /// read.
        /// </summary>
        private IXmlRestManager xmlRest; 

        /// @cond Internal

        /// <summary>
        /// Gets or sets this class' Xml Rest Manager
        /// </summary>
        internal IXmlRestManager xml
        {
            private get
            {
                return this.xmlRest ?? new XmlRestManager(null);
            }

            set
            {
                this.xmlRest = value;
            }
        }

        /// @endcond
        #endregion

        /// <see cref="PipelineStep.Execute"/>
        protected override bool Execute(out object stepResult)
        {
            try
            {
                object stepInput;

                // The xpath parameter may use the "ts" prefix, because it is resolved against
                // namespaceMgr below.
                Pipeline.Parameters.TryGetValue("xpath", out stepInput);
                var xpath = (string)stepInput;

                object valueToSet = null;
                Pipeline.Parameters.TryGetValue("valueToSet", out valueToSet);

                var setting = new XmlRestSetting("/TimeService/SNTPSync", ".")
                {
                    DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials
                };

                // Hardware Network device address
                var address = new DeviceAddress { HostAddress = Pipeline.Access.Address };

                // Read the time service setting from the device
                var xmlStr = xml.GetSettingValue(address, setting);

                // A null read is reported as not supported by firmware rather than as a failure,
                // and the step stops with an empty result.
                if (xmlStr == null)
                {
                    Log.Info("Null response is obtained from device for PipelineStepNtsXml");
                    AddResultDetails("Response is null");
                    Pipeline.Result = McoTranslation.Message.McoResultCode.McoNotSupported;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.NotSupportedByFirmware;
                    stepResult = string.Empty;
                    return false;
                }

                XmlDocument req = EapXDocument.CreateXmlDocument(xmlStr);

                // GetElementsByTagName matches the qualified name, so these lookups depend on the
                // device using the "ts" prefix; when an element is absent the indexer yields null
                // and its removal is skipped.
                XmlNode stateElem = req?.GetElementsByTagName("ts:State")[0];
                stateElem?.ParentNode.RemoveChild(stateElem);

                XmlNode syncStatusElem = req?.GetElementsByTagName("ts:SyncStatus")[0];
                syncStatusElem?.ParentNode.RemoveChild(syncStatusElem);

                XmlNode discoveryStatusElem = req?.GetElementsByTagName("ts:DiscoveryStatus")[0];
                discoveryStatusElem?.ParentNode.RemoveChild(discoveryStatusElem);

                const string prefix = "ts";
                const string namespaceUri = "http://www.hp.com/schemas/imaging/con/ledm/timeservice/2014/08/18";

                // Created in the same namespace that namespaceMgr maps to "ts", so it serializes
                // as ts:ActionType.
                XmlElement actionType = req?.CreateElement(prefix, "ActionType", namespaceUri);
                actionType.InnerText = "config";
                ((XmlElement)req?.DocumentElement.GetElementsByTagName("ts:SyncSetting")[0])
                    .AppendChild(actionType);

                var namespaceMgr = new XmlNamespaceManager(req?.NameTable);
                namespaceMgr.AddNamespace("ts", "http://www.hp.com/schemas/imaging/con/ledm/timeservice/2014/08/18");

                var node = req?.SelectSingleNode(xpath, namespaceMgr);
                node.InnerText = (string)valueToSet;

                // Update stepInput parameters to prepare them for sending to device through PostHttpForm
                Pipeline.Parameters.Add("action", "/TimeService/SNTPSync");

                Pipeline.Parameters.Add("formBody", req?.InnerXml);

                // The previous step's result passes through; the prepared XML travels only in the
                // parameters.
                stepResult = Pipeline.LastResult;
            }
            catch (Exception e)
            {
                Log.Info(e.Message);
                throw e;
            }

            return true;
        }
    }
}
