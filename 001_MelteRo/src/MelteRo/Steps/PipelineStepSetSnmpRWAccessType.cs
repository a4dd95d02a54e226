using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
	//This will set the snmpv1v2 read/readwrite access values.
	//possible values of InputValue can be read/readwrite/disable
    class PipelineStepSetSnmpRWAccessType : PipelineStep
    {
		/// <summary>
		/// Filled from the device's current config by SnmpV1V2RWAccessStructure; Values reads it
		/// for "disable" and for unknown input, so it must be set before Values is called.
		/// </summary>
		SNMPv1v2 result;

		/// <summary>
		/// Creates the Json format to pass to the device.
		/// </summary>
		/// <param name="response">The JSON data that has been fetched from device.</param>
		/// <param name="Snmpv1v2">The request input passed to the device.</param>
		public string SnmpV1V2RWAccessStructure(string response, string Snmpv1v2)
		{
			string snmpV1V2RW = string.Empty;

			// Must run before Values, which reads result for "disable" and unknown input.
			result = JsonConvert.DeserializeObject<SNMPv1v2>(response);
			
			string snmpv1v2Enabled = string.Empty;
			string accessOption = Values(Snmpv1v2, out snmpv1v2Enabled);

			try
			{
				// Create the SNMPv1v2RW data structure.
				SNMPv1v2RW snmpv1v2RW = new SNMPv1v2RW
				{
					snmpv1v2Enabled = snmpv1v2Enabled,
					accessOption = accessOption
				};
				// Set the SNMPv1v2RW data as a JSON string
				snmpV1V2RW = JsonConvert.SerializeObject(snmpv1v2RW);
			}
			catch (JsonSerializationException jsonEx)
			{
				Log.DebugFormat("Error in Json Serialization for SnmpRWAcces Configuration {0}", jsonEx);
			}
			catch (System.Exception ex)
			{
				Log.DebugFormat("Error while creating Json structure for SnmpRWAcces Configuration {0}", ex);
			}

			return snmpV1V2RW;
		}

		/// <summary>
		/// To pass the values to respective structure
		/// </summary>
		/// <param name="Snmpv1v2">The value of request</param>
		/// <param name="snmpv1v2Enabled">To collect previous result's snmpv1v2Enabled value</param>
		/// <returns>accessOption</returns>
		public string Values(string Snmpv1v2, out string snmpv1v2Enabled)
		{
			string accessOption = string.Empty;
			// Maps input to device terms, e.g. "read" gives accessOption "readOnly" and enabled
			// "true". "disable" keeps the device's current access option and only turns the
			// protocol off. Any other value keeps the current enabled flag with an empty access
			// option.
			switch (Snmpv1v2)
			{
				case "read":
					accessOption = "readOnly";
					snmpv1v2Enabled = "true";
					break;
				case "readwrite":
					accessOption = "readWrite";
					snmpv1v2Enabled = "true";
					break;
				case "disable":
					accessOption = result.accessOption;
					snmpv1v2Enabled = "false";
					break;
				default:
					snmpv1v2Enabled = result.snmpv1v2Enabled;
					break;
			}

			return accessOption;
		}

		/// <summary>
		/// Executes the SNMP V1 V2 Get Read Write Command
		/// </summary>
		protected override bool Execute(out object stepResult)
        {
            
            string response = string.Empty;
            object url;
			object InputValue;
			Pipeline.Parameters.TryGetValue("url", out url);
			Pipeline.Parameters.TryGetValue("InputValue", out InputValue);
			string deviceClientInput=(string)Pipeline.LastResult;
            try
            {
                string urlnetworkinterface = string.Empty;
                // If several links have rel "snmpv1v2Config", the last one wins; if none, the URL
                // stays empty.
                List<Networkinterface> items = JsonConvert.DeserializeObject<Rootobject>(deviceClientInput).networkInterfaces.ToList();
                items.ForEach(item =>
                {
                    item.links.ForEach(dd => {
                        if (dd.rel == "snmpv1v2Config")
                        {
                            urlnetworkinterface= dd.href;
                        }
                    });
                });
				response = NetworkManager.GetRawData(Pipeline, urlnetworkinterface).Content;
                
                // The current config is fetched first so that "disable" can carry over the
                // existing access option.
                string RawData = SnmpV1V2RWAccessStructure(response, InputValue.ToString());

                response = NetworkManager.SetRawData(Pipeline, urlnetworkinterface, RawData).Content;
				// The return value is ignored; the step still returns true, and the verify outcome
				// is reported only through Pipeline.Result and ResultReason.
				VerifyMethod(urlnetworkinterface, InputValue.ToString());
			}
            catch (Exception ex)
            {
                String detailedExceptionMessage = ex.Message;
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                Log.Error(detailedExceptionMessage);
                stepResult = response;
                this.AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                return false;
            }

            stepResult = response;
			Pipeline.ConfigItemRequest.Value = InputValue;
			return true;
           
		}

		/// <summary>
		/// To Verify the value is set properly or not
		/// </summary>
		/// <param name="url">The request url to check the value of previous result</param>
		/// <param name="value">The request input passed to the device</param>
		/// <returns>bool</returns>
		public bool VerifyMethod(string url, string value)
		{
			// Starts as failed and is raised to success only when the device read-back matches.
			Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
			Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
			bool isVerified = false;
			string snmpv1v2Enabled = string.Empty;
			// Values uses the field result, so after the set the "disable" and default cases
			// compare against the config read before the change.
			string accessOption = Values(value, out snmpv1v2Enabled);

			string devicevalue = NetworkManager.GetRawData(Pipeline, url).Content;
			SNMPv1v2 resultnew = JsonConvert.DeserializeObject<SNMPv1v2>(devicevalue);

			// Both the enabled flag and the access option must match the expected values for the
			// set to count as verified.
			if (resultnew.snmpv1v2Enabled == snmpv1v2Enabled && resultnew.accessOption == accessOption)
			{
				Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
				Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
				isVerified = true;
			}

			return isVerified;
		}
	}
}
