/*
 * Builds the service-invocation notification JSON, or adds lost messages to a settings object,
 * depending on the step's Operand. Execute reads the pipeline's last result as a string. For
 * LatestFW it parses that string and rebuilds the payload from its version and
 * serviceCalledMessagingEnabled. For OldFW it uses version "1.0.0", sets the flag by whether the
 * string is empty and attaches the deviceMessageForOz parameter. For LostMessaging it replaces the
 * object's lostMessages with a single entry. Message entries take their language either from the
 * device's UI configuration, read by xmlGet, or from the last result. Any other Operand passes the
 * last result through, and any exception fails the step with its message as the result.
 */
using MelteRo.Pipes;
using EapXmlRepository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using EapNetworkLib;

namespace MelteRo.Steps
{
    internal class PipelineStepServiceInvocation : PipelineStep
    {
        /// <summary>
        ///   Performs the Json structure for ServiceInvocationNotification.
        /// </summary>
        public string ServiceInvocationNotificationStructure(object version, object serviceCalledMessagingEnabled, string Messaging)
        {
          
            string jsonFormat = string.Empty;
            try
            {
                ServiceInvocationNotificationProperty serviceInvocationNotification = new ServiceInvocationNotificationProperty
                {
                    Version = (string)version,
                    ServiceCalledMessagingEnabled = (string)serviceCalledMessagingEnabled
                };
                if (Operand.Equals("LatestFW"))                                                                                                                          
                {
                    serviceInvocationNotification.ServiceMessages = ServiceMessaging(Messaging);
                }
                else
                {
                    serviceInvocationNotification.ServiceMessages = ServiceMessagingForOz(Messaging);
                }
                // On a serialization failure the method returns an empty string; other failures are rethrown.
                jsonFormat = JsonConvert.SerializeObject(serviceInvocationNotification);
            }
            catch (JsonSerializationException jsonSerializationException)
            {
                var message = jsonSerializationException.InnerException != null ? jsonSerializationException.InnerException.Message : jsonSerializationException.Message;
                Log.Debug("Error in Json Serialization for ServiceInvocationNotification :exception =" + message);
            }
            catch (Exception ex)
            {
                var message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                Log.Debug("Error while creating Json structure for ServiceInvocationNotification :exception =" + message);
                // Rethrown so that Execute's catch fails the step with this message.
                throw;
            }
            return jsonFormat;
        }

        /// <summary>
        /// Builds {"language": last result, "message": messaging} and wraps it in a one-element
        /// array; both values are assigned after the object is constructed.
        /// </summary>
        public JArray ServiceMessagingForOz(string messaging)
        {
            var language = Pipeline.LastResult.ToString();                                                                             //fetching language code at run time
            JObject lostMessage = new JObject(new JProperty("language"), new JProperty("message"));                                    //creates a json object 
            lostMessage.Property("language").Value = language;                                                                         //adding language code dynamically to json object
            lostMessage.Property("message").Value = messaging;                                                                         //adding messaging from xml pipeline file to json object                
            return new JArray { lostMessage };
        }
        /// <summary>
        /// Reads the language setting from the device's UIConfig AccessPoints resource and returns
        /// the text before the first '|', so a reply such as "en|de" yields "en". It uses its own
        /// XmlRestManager rather than the pipeline's network manager.
        /// </summary>
        public string  xmlGet(string device)
        {
            DeviceAddress ipadd = new DeviceAddress();
            ipadd.HostAddress = device;
            var response= new XmlRestManager().GetSettingValue(ipadd, new XmlRestSetting("/UIConfig/AccessPoints", "/uc:AccessPoints/uc:AccessPoint/uc:Description/dd:Language"));

            return response.Split('|').FirstOrDefault();
                          
        }

        /// <summary>
        /// Same entry shape as ServiceMessagingForOz, but the language is read from the device at
        /// the pipeline's access address, which costs one device request per call.
        /// </summary>
        public JArray ServiceMessaging(string messaging)
        {
           var lang = xmlGet(Pipeline.Access.Address);                                                      //fetching language code at run time
            JObject lostMessage = new JObject(new JProperty("language"), new JProperty("message"));     //creates a json object 
            lostMessage.Property("language").Value = lang;                                              //adding language code dynamically to json object
            lostMessage.Property("message").Value = messaging;                                          //adding messaging from xml pipeline file to json object                
            return new JArray { lostMessage };
        }

        protected override bool Execute(out Object stepResult)
        {
         
         
            try
            {
                // A non-string last result makes this cast throw, and the catch below turns that
                // into a failed step.
                string flag = (string)Pipeline.LastResult;
                if (Operand.Equals("LatestFW"))                                                                                                                        
                {
                    JObject item = JObject.Parse(flag);                                                                                                         
                    // Only version and serviceCalledMessagingEnabled are carried over from the
                    // input, as text through Value.ToString(), along with an empty message. If
                    // either property is missing, this line throws and the step fails.
                    stepResult = ServiceInvocationNotificationStructure(item.Property("version").Value.ToString(),item.Property("serviceCalledMessagingEnabled").Value.ToString(),string.Empty);         
                }
                else if(Operand.Equals("OldFW"))
                    {
                    var version = "1.0.0";
                    var flagStatus = "true";
                    object deviceMessageForOz;
                    Pipeline.Parameters.TryGetValue("deviceMessageForOz", out deviceMessageForOz);                       //fetching value stored in xml variable
                    // Example: a null or empty last result gives serviceCalledMessagingEnabled
                    // "false"; any other text gives "true".
                    if (string.IsNullOrEmpty(flag))
                    {
                        flagStatus = "false";
                    }
                    // A missing deviceMessageForOz parameter throws on ToString() here, and the
                    // step fails.
                    stepResult = ServiceInvocationNotificationStructure(version, flagStatus, deviceMessageForOz.ToString());
                }
                else if(Operand.Equals("LostMessaging"))
                {
                    JObject item = JObject.Parse(flag);
                    // The step result is the modified JObject itself, not a string. Any existing
                    // lostMessages is replaced by one entry whose message is empty.
                    item["lostMessages"] = ServiceMessaging(string.Empty);
                    stepResult = item;
                }
                else
                {
                    stepResult = flag;
                }
            }
            catch (Exception e)
            {
                // The exception message becomes the step result, and false is returned without
                // changing Pipeline.Result.
                stepResult = e.Message;
                Log.Debug(
                    string.Format(
                     "Pipeline step StepServiceInvocation Execute method  threw an InvalidCastException. Details: exception= {0}", e));
                AddResultDetails(string.Format("PipelineStep {0} : {1}",Pipeline.ExecuteNextOrderNumber, e.InnerException != null ? e.InnerException.Message : e.Message));
                return false;
            }
            return true;
        }
    }
}
