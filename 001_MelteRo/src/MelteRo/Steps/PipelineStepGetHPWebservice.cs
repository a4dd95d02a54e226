/*
 * Reads the previous step's result as a JSON object and takes registration.registrationState and
 * the top-level stack value, each left as an empty string when absent. It derives status "Enabled"
 * only when the state is exactly "registered" and "Disabled" otherwise. The three values are then
 * serialized through the details class below into a JSON string that becomes the step result. A
 * parse failure is recorded and logged at debug level, then rethrown.
 */
using System;
using System.Diagnostics;
using MelteRo.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    class PipelineStepGetHPWebservice : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string getHPWebServiceData = Pipeline.LastResult.ToString();
            try
            {
                string registrationState = "";
                string stack = "";
                string status = "";
                JObject getServiceDataObject = JObject.Parse(getHPWebServiceData);
                // The JObject indexer returns null for a missing property, so both levels are
                // checked before the nested read.
                if (getServiceDataObject["registration"] != null && getServiceDataObject["registration"]["registrationState"] != null)
                {
                    registrationState = (string)getServiceDataObject["registration"]["registrationState"];
                }
                if (getServiceDataObject["stack"] != null)
                {
                    stack = (string)getServiceDataObject["stack"];
                }
                // The comparison is case-sensitive, so "registered" gives Enabled, while
                // "Registered", "unregistered" or an empty state give Disabled.
                if (registrationState.Equals("registered"))
                    status = "Enabled";
                else
                    status = "Disabled";
                HPWebServiceGetDetails result = new HPWebServiceGetDetails();
                
                    result.status = status.ToString();
                    result.stack = stack;
                    result.registrationState = registrationState;
                
               

                stepResult = JsonConvert.SerializeObject(result);
                return true;

            }
            catch (Exception ex)
            {
                AddingExceptionToResultDetails(ex);
                Log.Debug("The details of exception occured: exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                throw;
            }

        }
    }
    /// <summary>
    /// The JsonProperty attributes fix the serialized names, producing an object with "status",
    /// "stack" and "registrationState" keys.
    /// </summary>
    class HPWebServiceGetDetails
    {
     
        [JsonProperty(PropertyName = "status")]
        public string status
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "stack")]
        public string stack
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "registrationState")]
        public string registrationState
        {
            get;
            set;
        }
    }
}
