using Newtonsoft.Json;
using System;
using System.Linq;

namespace MelteRo.Steps
{
	//This will Get the SNMPv3 authenication values.
	class PipelineStepGetSNMPV3AuthenticationProtocol : PipelineStep
    {
		/// <summary>
		/// Executes the SNMPv3 Authenication values
		/// </summary>
		protected override bool Execute(out object stepResult)
        {
			string authenticationAlgorithm = string.Empty;

			// Get the output from the previous step        
			try
			{
				// Deserialize the SNMPv3 items JSON data into a SNMP Object
				authenticationAlgorithm = JsonConvert.DeserializeObject<SNMP>(Pipeline.LastResult.ToString()).authenticationAlgorithm.ToString();
			}
			catch (JsonSerializationException jsonEx)
			{
				string detailMessage = string.Format("Error in Json Serialization for SNMPV3 Configuration: {0}", jsonEx.InnerException != null ? jsonEx.InnerException.Message : jsonEx.Message);
				Log.Error(detailMessage);
				AddResultDetails(detailMessage);
				stepResult = string.Empty;
				return false;
			}
			catch (System.Exception ex)
			{
				string detailMessage = string.Format("Error while creating Json structure for SNMPV3 Configuration: {0}", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
				Log.Error(detailMessage);
				AddResultDetails(detailMessage);
				stepResult = string.Empty;
				return false;
			}

			// Returned as the algorithm's string form with no further mapping.
			stepResult = authenticationAlgorithm;
            return true;
		}
	}
}
