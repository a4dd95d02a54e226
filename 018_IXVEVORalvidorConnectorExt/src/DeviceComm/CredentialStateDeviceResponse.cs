/*
 * Extends a device response with a CredentialStateInformation and takes its base fields from an
 * existing response. A null response leaves those fields at their defaults, and a null state
 * leaves CredentialState null.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class CredentialStateDeviceResponse : DeviceResponse
    {
        public CredentialStateDeviceResponse(DeviceResponse response, CredentialStateInformation state)
        {
            if(response != null)
            {
                DeviceIdentifier = response.DeviceIdentifier;
                ConfigItems = response.ConfigItems;
                State = response.State;
                PerformanceMetrics = response.PerformanceMetrics;
                OcvStatus = response.OcvStatus;
            }

            if(state != null)
            {
                CredentialState = state;
            }
        }

        public CredentialStateInformation CredentialState { get; set; }
    }
}
