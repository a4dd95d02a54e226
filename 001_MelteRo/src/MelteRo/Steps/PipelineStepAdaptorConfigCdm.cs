/*
 * Picks one value out of a connected-device listing held in the last pipeline result, using the
 * "jsonPath" parameter. The listing is first normalized by Pipeline.ParsePCConnectedDeviceResponse
 * and parsed as a JSON object, then its top-level entries are scanned in order. For a WPP address,
 * the first entry whose connectionState is "connectedInternet" is chosen. For any other address,
 * the first entry whose IPv4 address or hostname equals the access address is chosen. When nothing
 * matches, the last result passes through unchanged, and the step always reports success.
 */
using Newtonsoft.Json.Linq;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepAdaptorConfigCdm : PipelineStep
    {
        private const string connectionState = "connectionState";
        private const string connectionStateValue = "connectedInternet";
        private const string ipAddressPath = "$..ipv4.address.ip";
        private const string hostNamePath = "$..identity.hostname.name";

        protected override bool Execute(out object stepResult)
        {

            // Setting the parameters
            Pipeline.Parameters.TryGetValue("jsonPath", out object _jsonPath);

            string jsonResponse = Pipeline.LastResult.ToString();
            string adaptorConfigUrl = Pipeline.Access.Address;
            string parsedCdmPath = _jsonPath?.ToString();

            jsonResponse = Pipeline.ParsePCConnectedDeviceResponse(jsonResponse);

            var jsonObject = JObject.Parse(jsonResponse);

            // Default result when no entry matches; the loop only replaces it on a match.
            stepResult = Pipeline.LastResult;
            foreach (var node in jsonObject)
            {
                JToken jToken = node.Value;
                // Entries with no child tokens, such as plain string values, are skipped without
                // being checked.
                if (jToken.HasValues)
                {
                    var cdmValue = jToken.SelectToken(parsedCdmPath)?.ToString();
                    if (!(DeviceAddress.IsWppDevice(adaptorConfigUrl) ||
                        (adaptorConfigUrl == jToken.SelectToken(ipAddressPath)?.ToString() ||
                        adaptorConfigUrl == jToken.SelectToken(hostNamePath)?.ToString())))
                    {
                        continue;
                    }
                    // connectionState is read as a direct child of the entry, while the address
                    // and hostname paths search the entry at any depth.
                    if (DeviceAddress.IsWppDevice(adaptorConfigUrl) && jToken.SelectToken(connectionState)?.ToString() != connectionStateValue)
                    {
                        continue;
                    }
                    stepResult = cdmValue;
                    break;
                }
            }
            return true;
        }
    }
}
