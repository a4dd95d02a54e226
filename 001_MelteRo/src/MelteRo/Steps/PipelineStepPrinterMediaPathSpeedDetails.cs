/*
 * Reads two printer media path values, speed and unit, from the device over SNMP and returns them
 * as a JSON object with "Speed" and "Unit" string properties. An empty SNMP answer, or a
 * NoSuchName or NoSuchInstance error, becomes EapItemNotSupportedException, so the item is
 * reported as unsupported rather than failed. JSON errors set ConfigItemResponse to Failed with
 * InvalidJsonFormat. Other SNMP setting errors fail the step with an empty result, and any other
 * exception is logged and rethrown.
 */
namespace MelteRo.Steps
{
    using MelteRo.Pipes;
    using EapNetworkLib;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using System;
    using System.Linq;

    /// <summary>
    /// Represents the pipeline step class for Printer Media Path Max Speed
    /// </summary>
    internal class PipelineStepPrinterMediaPathSpeedDetails : PipelineStep
    {
        /// <summary>
        /// Both OIDs are read in Execute with the "Integer" type given by OID_TYPE.
        /// </summary>
        public const string speedOID = "1.3.6.1.2.1.43.13.4.1.4.1.1";

        public const string unitOID = "1.3.6.1.2.1.43.13.4.1.2.1.1";

        public const string OID_TYPE = "Integer";

        private INetworkManagerSnmp snmpManager;

        /// <summary>
        /// Gets or sets the snmp manager.
        /// </summary>
        internal INetworkManagerSnmp SnmpManager { private get { return snmpManager ?? NetworkManager.Instance; } set { snmpManager = value; } }

        /// <summary>
        /// Executes  pipelineStepPrinterMediaPathSpeedDetails
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            try
            {                
                // Both reads finish before either value is checked, and an exception from either
                // read goes to the catch blocks below.
                string speed = SnmpManager.GetSnmpValue(Pipeline, speedOID, OID_TYPE);
                string unit = SnmpManager.GetSnmpValue(Pipeline, unitOID, OID_TYPE);

                if (string.IsNullOrEmpty(speed) || string.IsNullOrEmpty(unit))
                {
                    Log.Debug("message= oid returned null or empty value");
                    // This exception is neither an SnmpSettingException nor a JSON exception, so
                    // it reaches the final catch, which logs it and rethrows it.
                    throw new EapItemNotSupportedException();
                }
                PrinterMediaPathMaxSpeedDetails response = new PrinterMediaPathMaxSpeedDetails();
                response.Speed = Convert.ToString(speed);
                response.Unit = Convert.ToString(unit);                    

                // Example: speed "S" and unit "U" serialize to {"Speed":"S","Unit":"U"}.
                var details = JsonConvert.SerializeObject(response);

                stepResult = details;

                return true;
                }
            catch (JsonSerializationException jex)
            {
                stepResult = "";
                this.AddResultDetails("Failed while serializing the json");
                Log.Debug($"Error in Json Serialization: exception {jex}");
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidJsonFormat;
                return false;
            }
            catch (JsonException jex)
            {
                stepResult = "";
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidJsonFormat;
                Log.Error($"Invalid JsonFormat Input: exception {jex}");
                this.AddResultDetails(jex.Message);
                return false;
            }
            catch (SnmpSettingException snmpsex)
            {
                string details = string.Format("PipelineStepPrinterMediaPathSpeedDetails failed", snmpsex.Message);

                Log.Error(details);

                this.AddResultDetails(details);
                // The NoSuch text is matched in the inner exception's message or in the outer one;
                // a match in either turns into item-not-supported.
                if (snmpsex.InnerException != null && (snmpsex.InnerException.Message.Contains("NoSuchName") || snmpsex.InnerException.Message.Contains("NoSuchInstance")) || snmpsex.Message.Contains("NoSuchName") || snmpsex.Message.Contains("NoSuchInstance"))
                {
                    Log.Debug("message=Converted NoSuch to ItemNotSupported for oid");
                    throw new EapItemNotSupportedException();
                }
                stepResult = string.Empty;
                return false;
            }
            catch (Exception ex)
            {
                Log.Debug($"PipelineStepPrinterMediaPathSpeedDetails failed: exception={ex}");
                stepResult = string.Empty;
                throw;
            }
        }
    }

    /// <summary>
    /// Represents the Printer Media Path MaxSpeed Details
    /// </summary>
    class PrinterMediaPathMaxSpeedDetails
    {
        /// <summary>
        /// This is the serialized shape of the step result; both values stay strings exactly as
        /// SNMP returned them.
        /// </summary>
        [JsonProperty(PropertyName = "Speed")]
        public string Speed { get; set; }

        [JsonProperty(PropertyName = "Unit")]
        public string Unit { get; set; }
    }
}
