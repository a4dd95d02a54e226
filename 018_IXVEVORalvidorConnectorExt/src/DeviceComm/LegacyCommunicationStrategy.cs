using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using DeviceCredentials = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    ///   This class is responsible for communicating with a device, trying each set of credentials in turn
    /// </summary>
    public class LegacyCommunicationStrategy : ICommunicationStrategy
    {
        private readonly ICredentialsHelper credentialsHelper;
        private readonly ICommunicationHelper communicationHelper;
        private readonly IXVEVO.Ralvidor.Connector.Base.ICloudProxyData cloudProxyData;


        private static readonly Common.Diagnostic.ITracer Tracer = Common.Diagnostic.InstrumentationFactory
                .CreateTracer("LegacyCommunicationStrategy", typeof(LegacyCommunicationStrategy));

        private const string StrategyName = "Legacy";

        /// <summary>
        /// Initializes a new instance of the <see cref="LegacyCommunicationStrategy"/> class.
        /// </summary>
        /// <param name="credentialsHelper"></param>
        /// <param name="communicationHelper"></param>
        /// <param name="cloudProxyData"></param>
        public LegacyCommunicationStrategy(ICredentialsHelper credentialsHelper, ICommunicationHelper communicationHelper,
            Base.ICloudProxyData cloudProxyData)
        {
            this.credentialsHelper = credentialsHelper;
            this.communicationHelper = communicationHelper;
            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        ///     New Function  which will  change credentials based on LegacyStrategy
        /// </summary>
        /// <param name="request">The Request</param>
        /// <param name="dsDevice">DSDevice</param>
        /// <param name="ocvStatus">OCV Status</param>
        /// <param name="cancelToken">CancellationToken</param>
        /// <param name="performDeviceVerification">Preforming Device verification</param>
        public async Task<InternalDeviceResponse> Execute(DeviceRequest request, DSDevice dsDevice, OcvStatus ocvStatus,
            CancellationToken cancelToken, bool performDeviceVerification)
        {
            // A request counts as a verify request when any config item name is in the verify
            // list; this changes which credential sets are fetched and whether verify items are
            // processed per attempt.
            var hasVerifyRequests = request.ConfigItems.Any(
                c => CommunicationStrategyConstants.VerifyList.Contains(c.Name));

            var deviceHostOrIp = request.DeviceIdentifier.Addressing.Address;
            var deviceId = CommunicationHelper.GetDeviceId(request);

            InternalDeviceResponse internalDeviceResponse;
            var credsList = await
                this.credentialsHelper.GetCredentials(dsDevice, hasVerifyRequests, request.DeviceIdentifier);

            // if the null (or "default") credentials are to be tried, only try them once, skipping the try if the no passwords captured yet
            var triedNullCreds = false;
            var attemptedCredsCode = new List<string>();

            internalDeviceResponse = null;
            // Sets are tried in the order the credentials helper returns them; the loop stops at
            // the first attempt that WereCredentialsSuccessful accepts, so the order decides which
            // set is stored as last good.
            foreach (var creds in credsList)
            {
                // A set counts as "null" when it is missing or has none of admin, SNMP v1/v2 read,
                // SNMP v1/v2 read-write or SNMPv3 values. Every such set sends the same empty
                // credentials, so only the first one is sent.
                if (creds.Value == null ||
                    (creds.Value.Admin == null &&
                     creds.Value.SnmpV1V2Read == null &&
                     creds.Value.SnmpV1V2ReadWrite == null &&
                     creds.Value.SnmpV3 == null))
                {
                    if (triedNullCreds)
                    {
                        Tracer.DebugMsg(
                            "EapSubmitAsync() already tried null (default) credentials. Skipping credentials for device={0}, CredentialsType={1}",
                            null, deviceHostOrIp, creds.Key.ToString());
                        continue;
                    }
                    Tracer.DebugMsg(
                        "EapSubmitAsync() detected null (default) credentials to try for device={0}, CredentialsType={1}, deviceId={2}",
                        null, deviceHostOrIp, creds.Key.ToString(), deviceId);
                    triedNullCreds = true;
                }

                // update the request with the new device credentials
                request.DeviceIdentifier.DeviceCredentials = creds.Value;

                internalDeviceResponse = await this.communicationHelper.EapSubmitAsync(request, dsDevice, ocvStatus,
                    cancelToken, performDeviceVerification);
                var deviceResponse = internalDeviceResponse?.Response;
                // With no response or no state there is nothing to judge, so the loop stops at
                // once instead of trying further sets; the possibly null response goes back to the
                // caller.
                if (deviceResponse?.State == null)
                {
                    Tracer.ErrorMsg("EapSubmitAsync() response or State was null for device={0}.", null, deviceHostOrIp);
                    return internalDeviceResponse;
                }

                if (hasVerifyRequests)
                {
                    // Verify items are processed for every attempt, failed ones too, before
                    // success is decided.
                    this.credentialsHelper.ProcessVerifyItems(internalDeviceResponse, creds.Value, creds.Key);
                }

                var credentialsSuccessful = this.WereCredentialsSuccessful(internalDeviceResponse, creds.Key,
                    deviceHostOrIp, creds.Value, dsDevice, attemptedCredsCode);

                if (credentialsSuccessful)
                {
                    return internalDeviceResponse;
                }
            }
            // if the credentials loop completes without success, return the last credential response. 
            CredentialsHelper.PostFailedResponseLogging(internalDeviceResponse, deviceHostOrIp, deviceId, attemptedCredsCode, StrategyName);
            return internalDeviceResponse;
        }

        /// <summary>
        /// Decides whether the credential search should stop. True means either the credentials
        /// worked or another attempt is not worth making, such as on cancel or quick-fail reasons.
        /// False means the next set should be tried. Each judged attempt adds "code=reason" to
        /// attemptedCredentialsCode.
        /// </summary>
        public bool WereCredentialsSuccessful(InternalDeviceResponse internalDeviceResponse, DSCredentialsType key,
            string deviceHostOrIp, DeviceCredentials credentials, DSDevice dsDevice,
            List<string> attemptedCredentialsCode)
        {
            Guard.ArgumentNotNull(attemptedCredentialsCode, "attemptedCredentialsCode");

            var deviceResponse = internalDeviceResponse?.Response;
            // crash because of null device response in logging path.
            if (deviceResponse == null)
            {
                Tracer.WarningMsg(AddDeviceInformationToTrace(dsDevice) + "address=" + deviceHostOrIp + ", msg=Null DeviceReponse in InternalDeviceResponse");
                return false;
            }

            // A cancelled response returns true only to stop the loop; nothing is stored as good
            // credentials.
            if (deviceResponse.IsCanceled())
            {
                Tracer.InfoMsg("EapSubmitAsync exiting due to Cancel");
                return true;
            }

            // Unless fast search is disabled, these reasons end the search. Reasons that apply to
            // the device rather than the credentials would come back the same with every other
            // set.
            if (!this.cloudProxyData.DisableFastCredentialSearch)
            {
                // known failure reasons which cause EAP communication framework to return quickly.
                if (deviceResponse.State.ReasonAsEnum() == DeviceResultReason.Cancel ||
                    deviceResponse.State.ReasonAsEnum() == DeviceResultReason.NotFound ||
                    deviceResponse.State.ReasonAsEnum() == DeviceResultReason.DeviceNotReady ||
                    deviceResponse.State.ReasonAsEnum() == DeviceResultReason.NotSupported ||
                    deviceResponse.State.ReasonAsEnum() == DeviceResultReason.ProtocolError ||
                    deviceResponse.State.ReasonAsEnum() == DeviceResultReason.ProtocolTimeout) 
                {
                    Tracer.InfoMsg("EapSubmitAsync not retrying. device=" + deviceHostOrIp + ", reason=" + deviceResponse.State.Reason + " suggests device communication will fail on retry.");
                    return true;
                }
            }

            // The attempt is recorded only after the early exits, so cancelled and quick-fail
            // responses leave no entry in the code list.
            var encodedCreds = CredentialsHelper.EncodeAttemptedCredential(key.ToString());
            attemptedCredentialsCode.Add(encodedCreds + "=" + deviceResponse.State.Reason);

            // consider known errors for which the connector was able to communicate with the device.
            // e.g. 'Device was busy' or 'an unknown error happend' indicate credentials were wrong.
            if (deviceResponse.ConfigItems != null)
            {
                // Despite its name, this is true when no config item has a reason from the
                // failed-credentials list. An empty ConfigItems collection also gives true, so
                // that response counts as success.
                var isResponseContainsAllConfigItemsFailed = deviceResponse.ConfigItems.All(config => !CommunicationStrategyConstants.FailedCredsReasonList.Contains(config.State.ReasonAsEnum()));

                if (isResponseContainsAllConfigItemsFailed)
                {
                    var metric = CredentialsHelper.AddCredentialAndStrategyCodesToMetrics(internalDeviceResponse,
                                                        attemptedCredentialsCode, StrategyName);
                    // Null or default credentials can succeed, but they are never stored as last
                    // good.
                    if (credentials != null)
                    {
                        // this is a successful set of credentials; store it for later reference
                        this.credentialsHelper.StoreLastGoodCredentials(dsDevice, deviceHostOrIp, key, credentials);
                    }

                    // The entry added above keeps Count at 1 or more here, so this success message
                    // is always logged.
                    if (attemptedCredentialsCode.Count >= 1)
                    {
                        // report the successful credentials as a metric for analysis
                        Tracer.InfoMsg(
                            "EapSubmitAsync() credentials succeeded device={0}, CredentialsType={1}, response state={2}, configCount={3}, firstConfig={4}{5}",
                            null, deviceHostOrIp,
                            key.ToString(), deviceResponse.State.Reason, deviceResponse.ConfigItems?.Count(),
                            deviceResponse.ConfigItems?.FirstOrDefault()?.Name, CredentialsHelper.WriteMetric(metric));
                    }

                    return true;
                }
            }

            Tracer.DebugMsg(
                "EapSubmitAsync() credentials failed device={0}, CredentialsType={1}, response state={2}, acc={3}",
                null, deviceHostOrIp, key.ToString(), deviceResponse.State.Reason,
                string.Join(", ", attemptedCredentialsCode));
            return false;
        }

        /// <summary>
        /// Builds a "key=value,..., " prefix with a trailing separator so it can sit directly
        /// before "address=". Returns an empty string when there is no device identity or none of
        /// its fields are set.
        /// </summary>
        private static string AddDeviceInformationToTrace(DSDevice dsDevice)
        {
            if (dsDevice == null || dsDevice.DeviceIdentity == null)
            {
                return string.Empty;
            }
            var deviceInformation = new List<string>();
            if (dsDevice.DeviceIdentity.DeviceId.HasValue)
            {
                deviceInformation.Add(string.Format("dev_id={0}", dsDevice.DeviceIdentity.DeviceId));
            }
            if (!string.IsNullOrEmpty(dsDevice.DeviceIdentity.ModelName))
            {
                deviceInformation.Add("model=" + dsDevice.DeviceIdentity.ModelName);
            }
            if (!string.IsNullOrEmpty(dsDevice.DeviceIdentity.SerialNumber))
            {
                deviceInformation.Add("serial_num=" + dsDevice.DeviceIdentity.SerialNumber);
            }

            return deviceInformation.Any() ? string.Join(",", deviceInformation) + ", " : string.Empty;
        }
    }
}
