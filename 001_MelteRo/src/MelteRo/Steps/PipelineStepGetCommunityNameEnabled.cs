/*
 * Sets a device's snmpv1v2 readOnlyPublicAllowed setting and confirms it by reading it back.
 * Execute takes the previous step's JSON and picks the href of the network interface link whose
 * rel is "snmpv1v2Config". It wraps the InputValue parameter in a one-property JSON object and
 * sends it with NetworkManager.SetRawData. VerifyMethod then fetches the same URL and sets
 * Pipeline.Result to Success only when the device value matches the lowercased input; the step
 * returns that check.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
	/// <summary>
	/// GetCommunityNameReadOnlyPublic
	/// </summary>
	public class GetCommunityNamePublicEnabled
	{
		/// <summary>
		/// public set readOnlyPublicAllowed property
		/// </summary>
		public string readOnlyPublicAllowed { get; set; }
	}

	//This will set the snmpv1v2 ReadCommunity name Enabled values.
	class PipelineStepGetCommunityNameEnabled : PipelineStep
	{
		/// <summary>
		/// Creates the Json format to pass to the device.
		/// </summary>
		/// <param name="snmpv1v2">The request input passed to the device.</param>
		public string SnmpV1V2ROAccessStructure(string snmpv1v2)
		{
			// Serialization errors are logged at debug level and swallowed, so the caller gets
			// this empty string instead of an exception.
			string snmpV1V2RO = string.Empty;

			try
			{
				// Create the GetCommunityNamePublicEnabled structure.
				GetCommunityNamePublicEnabled snmpv1v2RO = new GetCommunityNamePublicEnabled()
				{
					readOnlyPublicAllowed = snmpv1v2

				};
				// Set the GetCommunityNamePublicEnabled data as a JSON string
				snmpV1V2RO = JsonConvert.SerializeObject(snmpv1v2RO);
			}
			catch (JsonSerializationException jsonEx)
			{
				Log.DebugFormat("Error in Json Serialization for GetCommunityNameEnabled Configuration {0}", jsonEx);
			}
			catch (System.Exception ex)
			{
				Log.DebugFormat("Error while creating Json structure for GetCommunityNameEnabled Configuration {0}", ex);
			}
			return snmpV1V2RO;
		}
		/// <summary>
		/// Executes the Community Name Enabled Command
		/// </summary>
		protected override bool Execute(out object stepResult)
		{
			string response = string.Empty;
			object url;
			object InputValue;
			bool found = false;
			Pipeline.Parameters.TryGetValue("url", out url);
			Pipeline.Parameters.TryGetValue("InputValue", out InputValue);
			// The cast runs outside the try, so a LastResult that is neither a string nor null
			// throws from Execute itself.
			string deviceClientInput = (string)Pipeline.LastResult;
			try
			{
				string urlnetworkinterface = string.Empty;
				List<Networkinterface> items = JsonConvert.DeserializeObject<Rootobject>(deviceClientInput).networkInterfaces.ToList();
				items.ForEach(item =>
				{
					item.links.ForEach(dd => {
						// Every matching link overwrites the URL, so the last match wins; with no
						// match the URL stays empty.
						if (dd.rel == "snmpv1v2Config")
						{
							urlnetworkinterface = dd.href;
						}
					});
				});
				// A missing InputValue parameter makes ToString throw here, and the catch below
				// turns that into a Failed result.
				string RawData = SnmpV1V2ROAccessStructure(InputValue.ToString());
				response = NetworkManager.SetRawData(Pipeline, urlnetworkinterface, RawData).Content;
				found = VerifyMethod(urlnetworkinterface, InputValue.ToString());


			}
			catch (Exception ex)
			{
				String detailedExceptionMessage = ex.Message;
				Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
				Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
				Log.Error(detailedExceptionMessage);
				stepResult = response;
				this.AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
				return found;
			}

			// On success the step result is the requested input object, not the device response.
			stepResult = InputValue;
			return found;
		}
		public bool VerifyMethod(string url, string value)
		{
			// Failure is recorded first, so any outcome other than a matching read-back leaves the
			// pipeline marked SetVerifyFailed.
			Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
			Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
			bool isVerified = false;
			string devicevalue= NetworkManager.GetRawData(Pipeline, url).Content;
			SNMPv1v2 resultnew = JsonConvert.DeserializeObject<SNMPv1v2>(devicevalue);
			// Only the input is lowercased, so an input of "True" matches a device value of
			// "true", while the device value is compared exactly.
			if (resultnew.readOnlyPublicAllowed == value.ToLower())
			{
				Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
				Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
				isVerified = true;
			}
			return isVerified;
		}

	}
}
