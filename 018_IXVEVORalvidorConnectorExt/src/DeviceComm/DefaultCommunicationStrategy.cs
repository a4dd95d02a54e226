using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using DeviceCredentials = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    ///   Communicates with a device, trying the credential sources in the order of the credentials precedence and
    ///   fetching each source only when its turn comes. Sources with nothing stored are skipped; the device's
    ///   default (empty) credentials are tried last. The source that worked is remembered on the device.
    /// </summary>
    public class DefaultCommunicationStrategy : ICommunicationStrategy
    {
        private static readonly Common.Diagnostic.ITracer Tracer = Common.Diagnostic.InstrumentationFactory
                .CreateTracer("DefaultCommunicationStrategy", typeof(DefaultCommunicationStrategy));

        private const string StrategyName = "Default";

        private readonly ICredentialStore credentialsStore;
        private readonly IIsvCredManager isvCredManager;
        private readonly IDeviceDS deviceDS;
        private readonly ICredentialsHelper credentialsHelper;
        private readonly ICommunicationHelper communicationHelper;
        private readonly Base.ICloudProxyData cloudProxyData;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultCommunicationStrategy"/> class.
        /// </summary>
        public DefaultCommunicationStrategy(ICredentialStore credentialsStore, IIsvCredManager isvCredManager, IDeviceDS deviceDS,
            ICredentialsHelper credentialsHelper, ICommunicationHelper communicationHelper, Base.ICloudProxyData cloudProxyData)
        {
            this.credentialsStore = credentialsStore;
            this.isvCredManager = isvCredManager;
            this.deviceDS = deviceDS;
            this.credentialsHelper = credentialsHelper;
            this.communicationHelper = communicationHelper;
            this.cloudProxyData = cloudProxyData;
        }

        public async Task<InternalDeviceResponse> Execute(DeviceRequest request, DSDevice dsDevice, OcvStatus ocvStatus,
            CancellationToken cancelToken, bool performDeviceVerification)
        {
            var hasVerifyRequests = request.ConfigItems.Any(
                c => CommunicationStrategyConstants.VerifyList.Contains(c.Name));

            var deviceHostOrIp = request.DeviceIdentifier.Addressing.Address;
            var deviceId = CommunicationHelper.GetDeviceId(request);
            var requestCredentials = request.DeviceIdentifier.DeviceCredentials;

            var precedence = this.credentialsHelper.SetupCredentialsPrecedence(dsDevice, hasVerifyRequests, request.DeviceIdentifier).ToList();
            precedence.Add(DSCredentialsType.Default);

            var attemptedCredsCode = new List<string>();
            InternalDeviceResponse internalDeviceResponse = null;
            foreach (var key in precedence)
            {
                DeviceCredentials creds = null;
                if (key == DSCredentialsType.Device)
                {
                    creds = requestCredentials;
                }
                else if (key != DSCredentialsType.Default)
                {
                    creds = await this.credentialsHelper.GetCredentialsForRequest(request.DeviceIdentifier, dsDevice, key);
                }

                if (creds == null && key != DSCredentialsType.Default)
                {
                    continue;
                }

                request.DeviceIdentifier.DeviceCredentials = creds;
                internalDeviceResponse = await this.communicationHelper.EapSubmitAsync(request, dsDevice, ocvStatus,
                    cancelToken, performDeviceVerification);
                var deviceResponse = internalDeviceResponse?.Response;
                if (deviceResponse?.State == null)
                {
                    Tracer.ErrorMsg("EapSubmitAsync() response or State was null for device={0}.", null, deviceHostOrIp);
                    return internalDeviceResponse;
                }

                if (hasVerifyRequests)
                {
                    this.credentialsHelper.ProcessVerifyItems(internalDeviceResponse, creds, key);
                }

                if (deviceResponse.IsCanceled() || this.IsQuickFailure(deviceResponse, deviceHostOrIp))
                {
                    return internalDeviceResponse;
                }

                attemptedCredsCode.Add(CredentialsHelper.EncodeAttemptedCredential(key.ToString()) + "=" + deviceResponse.State.Reason);
                if (deviceResponse.ConfigItems != null &&
                    deviceResponse.ConfigItems.All(config => !CommunicationStrategyConstants.FailedCredsReasonList.Contains(config.State.ReasonAsEnum())))
                {
                    var metric = CredentialsHelper.AddCredentialAndStrategyCodesToMetrics(internalDeviceResponse, attemptedCredsCode, StrategyName);
                    this.StoreLastGood(dsDevice, deviceHostOrIp, key, creds);
                    Tracer.InfoMsg(
                        "EapSubmitAsync() credentials succeeded device={0}, CredentialsType={1}, response state={2}{3}",
                        null, deviceHostOrIp, key.ToString(), deviceResponse.State.Reason, CredentialsHelper.WriteMetric(metric));
                    return internalDeviceResponse;
                }

                Tracer.DebugMsg("EapSubmitAsync() credentials failed device={0}, CredentialsType={1}, response state={2}",
                    null, deviceHostOrIp, key.ToString(), deviceResponse.State.Reason);
            }

            CredentialsHelper.PostFailedResponseLogging(internalDeviceResponse, deviceHostOrIp, deviceId, attemptedCredsCode, StrategyName);
            return internalDeviceResponse;
        }

        /// <summary>
        /// Reasons that come back the same whatever credentials are sent end the search, unless fast search is disabled.
        /// </summary>
        private bool IsQuickFailure(DeviceResponse deviceResponse, string deviceHostOrIp)
        {
            if (this.cloudProxyData.DisableFastCredentialSearch)
            {
                return false;
            }

            var reason = deviceResponse.State.ReasonAsEnum();
            if (reason == DeviceResultReason.Cancel ||
                reason == DeviceResultReason.NotFound ||
                reason == DeviceResultReason.DeviceNotReady ||
                reason == DeviceResultReason.NotSupported ||
                reason == DeviceResultReason.ProtocolError ||
                reason == DeviceResultReason.ProtocolTimeout)
            {
                Tracer.InfoMsg("EapSubmitAsync not retrying. device=" + deviceHostOrIp + ", reason=" + deviceResponse.State.Reason + " suggests device communication will fail on retry.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the credentials that worked as last good and records their source on the device.
        /// </summary>
        private void StoreLastGood(DSDevice dsDevice, string deviceHostOrIp, DSCredentialsType key, DeviceCredentials credentials)
        {
            if (credentials != null)
            {
                this.credentialsHelper.StoreLastGoodCredentials(dsDevice, deviceHostOrIp, key, credentials);
            }

            if (dsDevice != null && dsDevice.LastGoodCredStore != key)
            {
                dsDevice.LastGoodCredStore = key;
                if (dsDevice.IntrinsicAttribute != null)
                {
                    this.deviceDS.UpsertLastGoodCredStore(dsDevice);
                }
            }
        }
    }
}
