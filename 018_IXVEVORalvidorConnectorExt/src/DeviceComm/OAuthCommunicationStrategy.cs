using System.Net;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using DeviceCredentials = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.Wpp;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Reaches a cloud-attached (WPP) device with an OAuth token that the cloud issues for the device's cloud id.
    /// The cached token is tried first; when the device refuses it, one refreshed token is tried.
    /// </summary>
    public class OAuthCommunicationStrategy : ICommunicationStrategy
    {
        private static readonly Common.Diagnostic.ITracer Tracer = Common.Diagnostic.InstrumentationFactory
                .CreateTracer("OAuthCommunicationStrategy", typeof(OAuthCommunicationStrategy));

        private readonly IDeviceTokenClient deviceTokenClient;
        private readonly IJamServicesWppClient jamServicesWppClient;
        private readonly ICommunicationHelper communicationHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="OAuthCommunicationStrategy"/> class.
        /// </summary>
        public OAuthCommunicationStrategy(IDeviceTokenClient deviceTokenClient, IJamServicesWppClient jamServicesWppClient, ICommunicationHelper communicationHelper)
        {
            this.deviceTokenClient = deviceTokenClient;
            this.jamServicesWppClient = jamServicesWppClient;
            this.communicationHelper = communicationHelper;
        }

        public async Task<InternalDeviceResponse> Execute(DeviceRequest request, DSDevice dsDevice, OcvStatus ocvStatus,
            CancellationToken cancelToken, bool performDeviceVerification)
        {
            var cloudId = request.DeviceIdentifier.Addressing.CloudId();
            InternalDeviceResponse internalDeviceResponse = null;

            foreach (var tokenRequestType in new[] { TokenRequestType.Cached, TokenRequestType.Refreshed })
            {
                var tokenResponse = await this.deviceTokenClient.GetOAuthTokenAsync(cloudId, tokenRequestType);
                if (string.IsNullOrEmpty(tokenResponse?.Token))
                {
                    Tracer.WarningMsg("Execute() no OAuth token for cloudId={0}, type={1}, status={2}", null, cloudId, tokenRequestType, tokenResponse?.Status);
                    return CreateNoTokenResponse(request.DeviceIdentifier, tokenResponse);
                }

                request.DeviceIdentifier.DeviceCredentials = new DeviceCredentials
                {
                    OAuthCredentials = new OAuthCredentials { Token = tokenResponse.Token }
                };

                internalDeviceResponse = await this.communicationHelper.EapSubmitAsync(request, dsDevice, ocvStatus, cancelToken, performDeviceVerification);
                if (internalDeviceResponse?.Response?.State?.ReasonAsEnum() != DeviceResultReason.OAuthAuthenticationFailure)
                {
                    break;
                }

                Tracer.InfoMsg("Execute() OAuth token refused for cloudId={0}, type={1}", null, cloudId, tokenRequestType);
            }

            return internalDeviceResponse;
        }

        /// <summary>
        /// A failed response for a device the cloud gave no token for: offline when the cloud says the device is
        /// offline, else an OAuth failure.
        /// </summary>
        private static InternalDeviceResponse CreateNoTokenResponse(DeviceIdentifier deviceIdentifier, DeviceTokenResponse tokenResponse)
        {
            var reason = tokenResponse != null && tokenResponse.Status == HttpStatusCode.ServiceUnavailable &&
                         tokenResponse.DeviceConnectionState == WppDeviceConnectionState.Offline
                ? DeviceResultReason.FailedOfflineDeviceIsOffline
                : DeviceResultReason.OAuthAuthenticationFailure;

            var response = DeviceResponse.CreateFailedResponse(deviceIdentifier);
            response.State.Reason = reason.ToString();
            return new InternalDeviceResponse { Response = response };
        }
    }
}
