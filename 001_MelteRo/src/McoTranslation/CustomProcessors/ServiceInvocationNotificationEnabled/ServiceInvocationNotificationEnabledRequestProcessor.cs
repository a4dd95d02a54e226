/*
 * Fills out a ServiceInvocationNotification request for an enterprise MFP by adding helper Mcos
 * taken from the EnterpriseMfp catalog. Process first calls DisplayMessageEnabled, which adds
 * WelcomeDisplayMessage. A Get then also asks for ControlPanelLanguage and
 * WelcomeMessageDescription. A Set reads the device's default language with XmlGet and copies the
 * matching entry of the serviceCalledMessaging JSON array into the request. Every change goes to
 * the shared mcoRequest, and any exception is logged and turns into false.
 */
using System;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.Message;
using McoTranslation.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace McoTranslation.CustomProcessors.ServiceInvocationNotificationEnabled
{
    internal class ServiceInvocationNotificationEnabledRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public ServiceInvocationNotificationEnabledRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                this.DisplayMessageEnabled();
                if (mcoRequest.RequestOperationType.Equals(RequestOperationType.Get))
                {
                    this.ProcessHelperMcos("ControlPanelLanguage");
                    this.ProcessHelperMcos("WelcomeMessageDescription");
                }

                if(mcoRequest.RequestOperationType == RequestOperationType.Set)
                {
                    // Both stay empty when no entry matches the device language, so a Set with no
                    // match sends an empty message and an empty description.
                    string displayMessage = string.Empty;
                    string displayDescription =string.Empty;
                    var deviceAddress = mcoRequest.DeviceAddress;
                    var devicePanelLanguage = this.XmlGet(deviceAddress);
                    var mco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("ServiceInvocationNotification"));
                    Mco mcoDescription = McoHelper.GetMcos(MCFamily.EnterpriseMfp).FirstOrDefault(m => m.Name.Equals("WelcomeMessageDescription"));
                    Mco mcoPanelLanguage = McoHelper.GetMcos(MCFamily.EnterpriseMfp).FirstOrDefault(m => m.Name.Equals("ControlPanelLanguage"));

                    if(mco != null)
                    {
                        // serviceCalledMessaging holds a JSON array whose items carry language,
                        // message and description; each is read as a string, so a missing property
                        // comes back null.
                        var displayMessageArray = (JArray.Parse(mco.ParametersDictionary.FirstOrDefault(i => i.Key.Equals("serviceCalledMessaging")).Value.ToString()));
                        var displayMessageList = displayMessageArray.Select(
                                                                            item => new { language = (string)item["language"], message = (string)item["message"], description = (string)item["description"] }
                                                                            ).ToList();

                        // ForEach visits every entry, so when several entries share the device
                        // language the last one wins.
                        displayMessageList.ForEach(x =>
                        {
                            // An entry with no language makes Equals throw, and Process then logs
                            // the error and returns false.
                            if (x.language.Equals(devicePanelLanguage))
                            {
                                displayMessage = x.message;
                                displayDescription = x.description;
                            }
                        });
                        
                        // A description with no message clears the notification value and adds
                        // neither helper; for example, message "" with description "Call placed"
                        // sends only an empty value.
                        if(!string.IsNullOrEmpty(displayDescription) && string.IsNullOrEmpty(displayMessage))
                        {
                            mco.Value = string.Empty;
                        }
                        else
                        {
                            // Otherwise the message, its description and the language it was
                            // matched on are sent together.
                            mco.Value = displayMessage;
                            if (mcoDescription != null)
                            { 
                                mcoDescription.Value = displayDescription;
                                this.mcoRequest.AddMco(mcoDescription);
                            }
                            if(mcoPanelLanguage != null)
                            {
                                mcoPanelLanguage.Value = devicePanelLanguage;
                                this.mcoRequest.AddMco(mcoPanelLanguage);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Error Occured in ServiceInvocationNotificationEnabledRequestProcessor: exceptionType= " + ex.GetType().Name + ", exceptionMessage= " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Looks up helperMco by name in the EnterpriseMfp catalog and appends it to the request,
        /// so its value is read alongside the main Mco.
        /// </summary>
        private void ProcessHelperMcos(string helperMco)
        {
            var sampleHelperMco = McoHelper.GetMcos(MCFamily.EnterpriseMfp).FirstOrDefault(m => m.Name.Equals(helperMco));
            this.mcoRequest.AddMco(sampleHelperMco);
        }

        /// <summary>
        /// Reads the device's default language from the UI configuration service with a plain HTTP
        /// GET to the given host on port 7627. The XPath picks the DefaultLanguageSetting node out
        /// of the SOAP envelope, and the returned string is compared as is against each entry's
        /// language.
        /// </summary>
        public string XmlGet(string device)
        {
            var deviceAddress = new DeviceAddress() { HostAddress = device };
            var xmlRestMgr = new XmlRestManager(null);

            var xmlSetting = new XmlRestSetting("/uiconfiguration", "/s:Envelope/s:Body/uiconfig:UIConfigurationService/uiconfig:ServiceDefaults/uiconfig:DefaultLanguageSetting");
            xmlSetting.GetTicketId = "GetRequestJedi.UIConfigurationService";
            xmlSetting.GetOperation = XmlRestOperationType.HttpGet;
            xmlSetting.Port = 7627;

            return xmlRestMgr.GetSettingValue(deviceAddress, xmlSetting);
        }

        /// <summary>
        /// Adds WelcomeDisplayMessage for both Get and Set; it only gets a value on a Set that
        /// carries a ServiceInvocationNotification Mco.
        /// </summary>
        public void DisplayMessageEnabled()
        {
            var mco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("ServiceInvocationNotification"));
            Mco mcoEnabled = McoHelper.GetMcos(MCFamily.EnterpriseMfp).FirstOrDefault(m => m.Name.Equals("WelcomeDisplayMessage"));

            if(mco != null && this.mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                var enabled = mco.ParametersDictionary.FirstOrDefault(i => i.Key.Equals("serviceCalledMessagingEnabled")).Value;

                if (mcoEnabled != null)
                {
                    // The comparison ignores case, so "True" or "TRUE" becomes "enabled", while
                    // any other text, "false" or "yes" included, becomes "disabled".
                    mcoEnabled.Value = string.Equals(enabled.ToString(), "true", StringComparison.CurrentCultureIgnoreCase) ? "enabled": "disabled";
                }
            }
            this.mcoRequest.AddMco(mcoEnabled);
        }
    }
}
