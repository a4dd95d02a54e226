using System;
using System.Linq;
using System.Web;
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelteRo;
using McoTranslation.Message;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors.ServiceInvocationNotificationEnabled
{
    /// <summary>
    /// Response processor that combines the control panel language, welcome message and description Mcos
    /// into the ServiceCalledMessaging JSON structure of the ServiceInvocationNotificationEnabled Mco.
    /// </summary>
    public class ServiceInvocationNotificationEnabledResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public ServiceInvocationNotificationEnabledResponseProcessor(McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        { }

        /// <summary>
        /// Any exception that escapes the helper is turned into false. This includes a duplicate
        /// name in SingleOrDefault or a failure in the removal calls, which sit outside the
        /// helper's own try.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                ServiceInvocationNotificationEnabled(mcoName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Processes the mco ServiceInvocationNotificationEnabled
        /// </summary>
        /// <param name="mcoName">Type of mco processor</param>
        private void ServiceInvocationNotificationEnabled(string mcoName)
        {
            //ControlPanelLanguage is present in the DEEP MCO response as key of type Mco.
            Mco ControlPanelLanguage = mcoResponse.McoResponses.Keys.SingleOrDefault(mco => mco.Name == "ControlPanelLanguage");
            // SingleOrDefault throws if two keys share a name. These lookups are outside the inner
            // try, so a duplicate makes Process return false.
            Mco WelcomeMessageDescription = mcoResponse.McoResponses.Keys.SingleOrDefault(mco => mco.Name == "WelcomeMessageDescription");

            //WelcomeDisplayMessage is present in the DEEP MCO response as key of type Mco while WelcomeDisplayMessage type is string.
            Mco WelcomeDisplayMessageMco = mcoResponse.McoResponses.Keys.SingleOrDefault(mco => mco.Name == "WelcomeDisplayMessage");
            try
            {
                // WE pull out and store the WelcomeDisplayMessageMco and "ServiceInvocationNotificationEnabled" Mco to add the messaging into one MCO object
                Mco ServiceCalledMessagingMco = mcoResponse.McoResponses.Keys.SingleOrDefault(mco => mco.Name == mcoName);

                // The JSON is built only when both the language and the display message Mcos are
                // present. Otherwise the target Mco keeps whatever value the device returned.
                if (ControlPanelLanguage != null && WelcomeDisplayMessageMco != null)
                {
                    var deviceLanguage = (string) ControlPanelLanguage?.Value;
                    var description = (string)ServiceCalledMessagingMco?.Value;
                    var value = (string)WelcomeDisplayMessageMco.Value;
                    var messagingEnabled = (string)WelcomeMessageDescription.Value;

                    // ServiceInvocationNotificationStructure function returns the required output structure
                    var ServiceCalledMessaging = ServiceInvocationNotificationStructure(deviceLanguage, description, value, messagingEnabled);

                    // Push the ServiceCalledMessaging message to the outgoing Mco response keyed off the ServiceInvocationNotificationEnabled Mco
                    if (ServiceCalledMessagingMco != null)
                    {
                        ServiceCalledMessagingMco.Value = ServiceCalledMessaging;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while building is only logged at debug level. The removals below still
                // run.
                Log.Debug(string.Format("Error occured in response processor: exception= {0}", e));
            }

            //To remove the WelcomeMessageDescription,WelcomeControlPanelLanguage and WelcomeDisplayMessage as its being added to ServiceInvocationNotificationEnabled
            mcoResponse.RemoveMcoResponse(ControlPanelLanguage);
            // These helper Mcos are removed whether or not the JSON was built, so they are not
            // returned as separate values.
            mcoResponse.RemoveMcoResponse(WelcomeMessageDescription);
            mcoResponse.RemoveMcoResponse(WelcomeDisplayMessageMco);
        }


        /// <summary>
        /// Converts the inputs into the required output structure of ServiceInvocationNotificationProperty class seen below
        /// </summary>
        public string ServiceInvocationNotificationStructure(string language, string value, string messagingEnabled, string description)
        {
            
            // Only the exact, case-sensitive text "enabled" gives "True". Any other value,
            // including "Enabled" or an empty string, gives "False", and a null argument throws
            // NullReferenceException.
            if (messagingEnabled.Equals("enabled"))
            {
                messagingEnabled = "True";
            }
            else
            {
                messagingEnabled = "False";
            }

            ServiceInvocationNotificationProperty serviceProperty = new ServiceInvocationNotificationProperty()
            {
                Version = "1.0.0",
                ServiceCalledMessagingEnabled = messagingEnabled,
                ServiceCalledMessaging = ServiceMessaging(language, value, description)
            };

            // Example output:
            // {"version":"1.0.0","serviceCalledMessagingEnabled":"True","serviceCalledMessaging":[{"language":"en","message":"Hi","description":"d"}]}.
            string jsonResult= JsonConvert.SerializeObject(serviceProperty);


            return jsonResult;


        }
        //To extraxt required values to create JSON string
        public JArray ServiceMessaging(string language, string value, string description)
        {
            // The properties are created first so that the key order is always language, message,
            // description. A null argument is written as JSON null.
            JObject obj = new JObject(
                new JProperty("language"),
                new JProperty("message"),
                new JProperty("description"));
            
            (obj.Property("language")).Value = language;
            (obj.Property("message")).Value = value;
            (obj.Property("description")).Value = description;

            // The messaging block is always a one-element array.
            JArray ServiceMessage = new JArray()
            {
                obj
            };

            return ServiceMessage;
        }
    }

    /// <summary>
    /// ServiceInvocationNotificationProperty Class gives the required output structure for Service Invocation Notifications.
    /// </summary>
    public class ServiceInvocationNotificationProperty
    {
        // Mapping the JSON strings with required class properties for output structure 
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// This is serialized as the string "True" or "False", not as a JSON boolean.
        /// </summary>
        [JsonProperty(PropertyName = "serviceCalledMessagingEnabled")]
        public string ServiceCalledMessagingEnabled { get; set; }

        /// <summary>
        /// It is typed as object so that the JArray is written as a nested JSON array rather than
        /// as a quoted string.
        /// </summary>
        [JsonProperty(PropertyName = "serviceCalledMessaging")]
        public object ServiceCalledMessaging { get; set; }
    }
}
