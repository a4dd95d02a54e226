using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
	/// <summary>
	/// to read community name
	/// </summary>
	public class ReadCommunityName
	{
		/// <summary>
		/// public readOnlyCommunityName property
		/// </summary>
		public string readOnlyCommunityName { get; set; }
	}

	//This will set the snmpv1v2 ReadCommunity name values.
	class PipelineStepReadCommunityName : PipelineStep
    {
		/// <summary>
		/// Creates the Json format to pass to the device.
		/// </summary>
		/// <param name="value">The request input passed to the device.</param>
		public string SnmpV1V2RWAccessStructure(string value)
		{
			string snmpV1V2RW = string.Empty;
			
			try
			{
				// Create the SNMPv1v2RW data structure.
				ReadCommunityName snmpv1v2RW = new ReadCommunityName()
				{
					readOnlyCommunityName=value
				};
				// Set the SNMPv1v2RW data as a JSON string
				snmpV1V2RW = JsonConvert.SerializeObject(snmpv1v2RW);
			}
			catch (JsonSerializationException jsonEx)
			{
				Log.DebugFormat("Error in Json Serialization for CommunityName Configuration {0}", jsonEx);
			}
			catch (System.Exception ex)
			{
				Log.DebugFormat("Error while creating Json structure for CommunityName Configuration {0}", ex);
			}

			return snmpV1V2RW;
		}

		/// <summary>
		/// Executes the Get Community Name Command
		/// </summary>
		protected override bool Execute(out object stepResult)
    {
       
		// Set to true only once the set call returns without throwing; the check below is then
		// always true.
		bool found = false;
        string response = string.Empty;

		List<ConfigItem> ConfigItems = Pipeline.DeviceResponse.DeviceRequest.ClientRequest.ConfigItems.ToList();
       
			object url;
			object InputValue;
			Pipeline.Parameters.TryGetValue("url", out url);
			Pipeline.Parameters.TryGetValue("InputValue", out InputValue);
		string deviceClientInput = (string)Pipeline.LastResult;
		try
        {
				string urlnetworkinterface = string.Empty;
				// Only the href of the last link with rel "snmpv1v2Config" is used; with none, the
				// set goes to an empty URL.
				List<Networkinterface> items = JsonConvert.DeserializeObject<Rootobject>(deviceClientInput).networkInterfaces.ToList();
				items.ForEach(item =>
				{
					item.links.ForEach(ss => {
						if (ss.rel == "snmpv1v2Config")
						{
							urlnetworkinterface = ss.href;

						}
					});
				});
								
				// Sent as a JSON body holding only readOnlyCommunityName.
				string RawData = SnmpV1V2RWAccessStructure(InputValue.ToString());

				response = NetworkManager.SetRawData(Pipeline, urlnetworkinterface, RawData).Content;
			found = true;
			if (found)
			{
				// Dictionary Add throws if the key already exists, so a second run in the same
				// pipeline lands in the catch below and fails the step.
				Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
				Pipeline.GlobalVariables.Add("global_snmpGetCommunityName", InputValue.ToString());
			}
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

        // On success the result is the input community name, not the device response.
        stepResult = InputValue;
		return found;
    }
  }
}
