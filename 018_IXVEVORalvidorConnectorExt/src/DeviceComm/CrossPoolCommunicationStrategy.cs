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
    ///   Communicates with a device with credentials gathered across the pools: the last good cross-pool set
    ///   first; when that fails, each credential kind (one SNMP variant, then admin) is verified on its own against
    ///   the sources in precedence order, the working ones are stored as the new cross-pool set, and the request
    ///   runs once with them.
    /// </summary>
    public class CrossPoolCommunicationStrategy : ICommunicationStrategy
    {
        private static readonly Common.Diagnostic.ITracer Tracer = Common.Diagnostic.InstrumentationFactory
                .CreateTracer("CrossPoolCommunicationStrategy", typeof(CrossPoolCommunicationStrategy));

        private const string StrategyName = "CrossPool";

        private static readonly CredentialType[] SnmpCredentialTypes =
        {
            CredentialType.SnmpV3, CredentialType.SnmpV1V2ReadWrite, CredentialType.SnmpV1V2Read
        };

        private readonly ICommunicationHelper communicationHelper;
        private readonly ICredentialsHelper credentialsHelper;
        private readonly Base.ICloudProxyData cloudProxyData;
        private readonly IIsvCredManager isvCredManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="CrossPoolCommunicationStrategy"/> class.
        /// </summary>
        public CrossPoolCommunicationStrategy(ICommunicationHelper communicationHelper, ICredentialsHelper credentialsHelper,
            Base.ICloudProxyData cloudProxyData, IIsvCredManager isvCredManager)
        {
            this.communicationHelper = communicationHelper;
            this.credentialsHelper = credentialsHelper;
            this.cloudProxyData = cloudProxyData;
            this.isvCredManager = isvCredManager;
        }

        public async Task<InternalDeviceResponse> Execute(DeviceRequest request, DSDevice dsDevice, OcvStatus ocvStatus,
            CancellationToken cancelToken, bool performDeviceVerification)
        {
            var deviceHostOrIp = request.DeviceIdentifier.Addressing.Address;
            var deviceId = CommunicationHelper.GetDeviceId(request);
            var attemptedCredsCode = new List<string>();

            var lastGood = await this.credentialsHelper.GetCredentialsForRequest(request.DeviceIdentifier, dsDevice, DSCredentialsType.LastGoodCrossPool);
            InternalDeviceResponse internalDeviceResponse;
            if (lastGood != null)
            {
                internalDeviceResponse = await this.SubmitAsync(request, lastGood, dsDevice, ocvStatus, cancelToken, performDeviceVerification);
                attemptedCredsCode.Add(CredentialsHelper.EncodeAttemptedCredential(DSCredentialsType.LastGoodCrossPool.ToString()) + "=" + internalDeviceResponse?.Response?.State?.Reason);
                if (internalDeviceResponse?.Response?.State == null || internalDeviceResponse.Response.IsCanceled() || !HasFailedCredentials(internalDeviceResponse.Response))
                {
                    CredentialsHelper.AddCredentialAndStrategyCodesToMetrics(internalDeviceResponse, attemptedCredsCode, StrategyName);
                    return internalDeviceResponse;
                }
            }

            var requestCredentials = request.DeviceIdentifier.DeviceCredentials;
            var sources = this.credentialsHelper.SetupCredentialsPrecedence(dsDevice, false, request.DeviceIdentifier)
                .Where(t => t != DSCredentialsType.LastGood && t != DSCredentialsType.LastGoodCrossPool).ToList();
            var sourceCredentials = new List<KeyValuePair<DSCredentialsType, DeviceCredentials>>();
            foreach (var source in sources)
            {
                var creds = source == DSCredentialsType.Device
                    ? requestCredentials
                    : await this.credentialsHelper.GetCredentialsForRequest(request.DeviceIdentifier, dsDevice, source);
                if (creds != null)
                {
                    sourceCredentials.Add(new KeyValuePair<DSCredentialsType, DeviceCredentials>(source, creds));
                }
            }

            var combined = new DeviceCredentials();
            foreach (var credentialType in SnmpCredentialTypes)
            {
                if (await this.VerifyKindAsync(request, credentialType, sourceCredentials, combined, dsDevice, ocvStatus, cancelToken, attemptedCredsCode))
                {
                    break;
                }
            }

            await this.VerifyKindAsync(request, CredentialType.Admin, sourceCredentials, combined, dsDevice, ocvStatus, cancelToken, attemptedCredsCode);

            internalDeviceResponse = await this.SubmitAsync(request, combined, dsDevice, ocvStatus, cancelToken, performDeviceVerification);
            if (internalDeviceResponse?.Response?.State != null && !HasFailedCredentials(internalDeviceResponse.Response))
            {
                CredentialsHelper.AddCredentialAndStrategyCodesToMetrics(internalDeviceResponse, attemptedCredsCode, StrategyName);
                return internalDeviceResponse;
            }

            CredentialsHelper.PostFailedResponseLogging(internalDeviceResponse, deviceHostOrIp, deviceId, attemptedCredsCode, StrategyName);
            return internalDeviceResponse;
        }

        /// <summary>
        /// Verifies one credential kind with each source that holds it, in order. The first that the device accepts
        /// goes into the combined set and is stored as the device's cross-pool credentials for that kind.
        /// </summary>
        private async Task<bool> VerifyKindAsync(DeviceRequest request, CredentialType credentialType,
            IEnumerable<KeyValuePair<DSCredentialsType, DeviceCredentials>> sourceCredentials, DeviceCredentials combined,
            DSDevice dsDevice, OcvStatus ocvStatus, CancellationToken cancelToken, List<string> attemptedCredsCode)
        {
            foreach (var source in sourceCredentials.Where(s => HasKind(s.Value, credentialType)))
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return false;
                }

                var verifyRequest = CredentialsHelper.CreateVerifyDeviceRequest(request, credentialType);
                var response = await this.SubmitAsync(verifyRequest, source.Value, dsDevice, ocvStatus, cancelToken, false);
                var verifyItem = response?.ConfigItems?.FirstOrDefault();
                attemptedCredsCode.Add(CredentialsHelper.EncodeAttemptedCredential(source.Key.ToString()) + "=" + verifyItem?.State?.Reason);
                if (verifyItem?.State?.Result == "Success")
                {
                    CopyKind(source.Value, combined, credentialType);
                    this.credentialsHelper.StoreLastGoodCrossPoolCredentials(dsDevice, source.Key, source.Value, credentialType,
                        "address=" + request.DeviceIdentifier.Addressing.Address);
                    return true;
                }
            }

            return false;
        }

        private async Task<InternalDeviceResponse> SubmitAsync(DeviceRequest request, DeviceCredentials credentials, DSDevice dsDevice,
            OcvStatus ocvStatus, CancellationToken cancelToken, bool performDeviceVerification)
        {
            request.DeviceIdentifier.DeviceCredentials = credentials;
            return await this.communicationHelper.EapSubmitAsync(request, dsDevice, ocvStatus, cancelToken, performDeviceVerification);
        }

        /// <summary>
        /// Whether an item failed for a reason that points at the credentials.
        /// </summary>
        private static bool HasFailedCredentials(DeviceResponse response)
        {
            return response.ConfigItems == null ||
                   response.ConfigItems.Any(config => CommunicationStrategyConstants.FailedCredsReasonList.Contains(config.State.ReasonAsEnum()));
        }

        private static bool HasKind(DeviceCredentials credentials, CredentialType credentialType)
        {
            switch (credentialType)
            {
                case CredentialType.Admin:
                    return credentials.Admin != null;
                case CredentialType.SnmpV3:
                    return credentials.SnmpV3 != null;
                case CredentialType.SnmpV1V2ReadWrite:
                    return credentials.SnmpV1V2ReadWrite != null;
                case CredentialType.SnmpV1V2Read:
                    return credentials.SnmpV1V2Read != null;
                default:
                    return false;
            }
        }

        private static void CopyKind(DeviceCredentials from, DeviceCredentials to, CredentialType credentialType)
        {
            switch (credentialType)
            {
                case CredentialType.Admin:
                    to.Admin = from.Admin;
                    break;
                case CredentialType.SnmpV3:
                    to.SnmpV3 = from.SnmpV3;
                    break;
                case CredentialType.SnmpV1V2ReadWrite:
                    to.SnmpV1V2ReadWrite = from.SnmpV1V2ReadWrite;
                    break;
                case CredentialType.SnmpV1V2Read:
                    to.SnmpV1V2Read = from.SnmpV1V2Read;
                    break;
            }
        }
    }
}
