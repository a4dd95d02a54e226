/*
 * Drives a device's embedded VPN through a REST endpoint. Execute reads the step's pipeline
 * parameters, fetches the device's version from the same URL, builds one of three JSON bodies
 * (passcode, disconnect or connect) and writes it with SetRawData. It then checks the outcome by
 * reading the device state back through CheckVPNStatus. That method may read the profile's TLS
 * retry interval and pass control to RetryToCheckStatus for two delayed polls. Every read in the
 * file goes through GetResponseFromDevice, which returns one JSON-path value and also hands back
 * the parsed response so callers can read other fields. Failures set Pipeline.Result and
 * ResultReason, add result details and return false, while some exception types are rethrown.
 */
using EapXmlNode = System.Xml.XmlNode;
using EapXmlDocument = System.Xml.XmlDocument;
using EapNetworkLib;
using System;
using System.Net;
using Newtonsoft.Json;
using McoTranslation;
using McoTranslation.Message;
using MelteRo.Pipes;
using System.Threading;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Dynamic;

namespace MelteRo.Steps
{
    /// <summary>
    /// On success the step result is the JSON body that was sent. On failure it is an empty string
    /// or the pipeline's last result, depending on which path ended the step.
    /// </summary>
    class PipelineStepEmbeddedVPNConnectionStatus : PipelineStep
    {
        /// <summary>
        /// JSON path of the device's version value, read from the step URL and copied into every
        /// request body.
        /// </summary>
        const string VersionPath = "version";
        /// <summary>
        /// Relative resource holding the VPN profiles; CheckVPNStatus reads a profile's TLS retry
        /// interval from it.
        /// </summary>
        const string ProfileUrl = "/cdm/vpn/v1/profiles";
        /// <summary>
        /// JSON path of the VPN state value that the checks compare against "connected",
        /// "disconnected", "paused" and "error".
        /// </summary>
        const string VpnStatusPath = "state";
        MelteRo.Pipes.INetworkManagerXmlRest xmlRest = null;
        /// <summary>
        /// Reads use the base step's NetworkManager until another implementation is assigned
        /// through the internal setter; the getter is private, so only this class reads through it.
        /// </summary>
        internal MelteRo.Pipes.INetworkManagerXmlRest XmlRest { private get { return xmlRest ?? NetworkManager; } set { xmlRest = value; } }

        protected override bool Execute(out object stepResult)
        {

            // A missing key leaves its out value null; which parameters matter depends on the
            // branch chosen below.
            Pipeline.Parameters.TryGetValue("interfaceBinding", out object interfaceBind);
            Pipeline.Parameters.TryGetValue("profileID", out object profileId);
            Pipeline.Parameters.TryGetValue("state", out object state);
            Pipeline.Parameters.TryGetValue("gateway", out object gateway);
            Pipeline.Parameters.TryGetValue("vpnPort", out object port);
            Pipeline.Parameters.TryGetValue("loginId", out object loginId);
            Pipeline.Parameters.TryGetValue("password", out object password);
            Pipeline.Parameters.TryGetValue("url", out object url);
            Pipeline.Parameters.TryGetValue("passcode", out object passcode);

            string chssURL = url?.ToString();
            string passcodeValue = passcode?.ToString();
            string vpnStatus = state?.ToString();
            string vpnloginId = loginId?.ToString();
            string vpnGateway = gateway?.ToString();
            // Convert.ToInt32 turns a missing port into 0, which the gateway serialization later
            // omits. Because this line runs before the try block, a non-numeric port throws
            // straight out of Execute.
            int vpnPort = Convert.ToInt32(port);
            string vpnPassword = password?.ToString();
            string jsonRequest = string.Empty;
            // Both early validation returns below leave this as the result, so a rejected request
            // passes the previous step's value on.
            stepResult = Pipeline.LastResult;

            try
            {
                // The version is read from the same URL that is written below, so each body
                // carries the device's current version value.
                string deviceVersion = GetResponseFromDevice(chssURL, VersionPath, out _);
                // A passcode takes precedence over any state value, so a request carrying both
                // sends only the passcode body.
                if (passcodeValue != null)
                {
                    jsonRequest = Newtonsoft.Json.JsonConvert.SerializeObject(new VpnPasscode
                    {
                        Version = deviceVersion,
                        Passcode = passcodeValue
                    });
                }
                else if (vpnStatus == "disconnecting")
                {
                    jsonRequest = Newtonsoft.Json.JsonConvert.SerializeObject(new VpnDisconnect
                    {
                        Version = deviceVersion,
                        State = vpnStatus
                    });
                }
                else if (vpnStatus == "connecting")
                {
                    // Only the connect body needs these values; each missing one is reported
                    // separately before the step fails.
                    if (!CheckInvalidParameters(interfaceBind, profileId, state))
                    {
                        return false;
                    }
                    jsonRequest = Newtonsoft.Json.JsonConvert.SerializeObject(new VPNConnectionStatus
                    {
                        Version = deviceVersion,
                        InterfaceBinding = Convert.ToString(interfaceBind),
                        ProfileId = Convert.ToString(profileId),
                        Gateway = new Gateways
                        {
                            Gateway = vpnGateway,
                            Port = vpnPort,
                        },
                        LoginId = vpnloginId,
                        Password = vpnPassword,
                        VpnStatus = vpnStatus
                    });
                    // Example: with no gateway and no port, Gateways serializes as {} because its
                    // null gateway and its 0 port are both ignored, so the empty "gateway"
                    // property is removed from the body. If either value is set, the object is
                    // kept.
                    JObject json = JObject.Parse(jsonRequest);
                    // SelectToken("gateway") always finds the property here, since Gateway is
                    // never null; Count() counts the child properties of that object.
                    if (json.SelectToken("gateway").Count() == 0)
                    {
                        json.SelectToken("gateway").Parent.Remove();
                        jsonRequest = json?.ToString();
                    }
                }
                else
                {
                    // Covers a null state and any value other than "disconnecting" or
                    // "connecting"; both comparisons are case-sensitive.
                    ReturnInvalidInput("state");
                    return false;
                }
                Log.Debug("The payload going for set operation for PipelineStepEmbeddedVPNConnectionStatus is prepared");
                // Any other state value, including null, is reported as invalid input above, so
                // only a prepared body is sent here.
                var response = XmlRest.SetRawData(Pipeline, chssURL, jsonRequest);
                string str_response = response.Content;

                // Success is decided by reading the device's state back after the write. profileId
                // matters only for the TLS interval lookup when connecting.
                if (!CheckVPNStatus(chssURL, vpnStatus, profileId?.ToString(), passcodeValue))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                    stepResult = string.Empty;
                    AddResultDetails("Set Verification Failed, Requested Value and Device value doesn't match ");
                    Log.Error("Set Verify Error for PipelineStepEmbeddedVPNConnectionStatus");
                    return false;
                }
                // The step result is the exact JSON text that was sent, after any gateway removal.
                stepResult = jsonRequest;
                return true;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                string details = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                details = ex.InnerException != null ? details + " InnerException= " + ex.InnerException.Message : details;
                Log.Info("The details of the error occured for PipelineStepEmbeddedVPNConnectionStatus : " + details);
                // Only an inner EapWebProtocolException carries an HTTP status; any other inner
                // exception, or none, takes the else branch.
                EapWebProtocolException eWeb = ex.InnerException != null ? ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null : null;
                if (eWeb != null)
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails(string.Format("PipelineStepEmbeddedVPNConnectionStatus failed with exception type={0} and HttpStatusCode : {1}", ex.GetType().Name, eWeb.Status));
                }
                else
                {
                    AddResultDetails(details);
                    // A bare throw rethrows the same exception with its stack trace, and the
                    // details added just above stay on the step.
                    throw;
                }
                stepResult = string.Empty;
                return false;
            }

            catch (EapResourceNotFoundException ex)
            {
                string details = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                details = ex.InnerException != null ? details + " InnerException= " + ex.InnerException.Message : details;
                Log.Info("The details of the error occured for PipelineStepEmbeddedVPNConnectionStatus : " + details);
                EapWebProtocolException eWeb = ex.InnerException != null ? ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null : null;
                if (eWeb != null)
                {
                    AddResultDetails(string.Format("PipelineStepEmbeddedVPNConnectionStatus failed with exception type={0} and HttpStatusCode : {1}", ex.GetType().Name, eWeb.Status));
                }
                else
                {
                    // Uses the UserMessage of the inner EapWebException when the inner exception
                    // is one, otherwise the outer exception's message.
                    string message = ex.InnerException is EapWebException ? (EapWebException)ex?.InnerException != null ? ((EapWebException)ex?.InnerException).UserMessage : "An error occured" : ex.Message;
                    Log.Debug(message);
                    AddResultDetails(message);
                }
                // Whichever branch ran, a missing resource is reported as a device error.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                stepResult = string.Empty;
                return false;
            }

            catch (EapNetworkException ex)
            {
                string details = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                details = ex.InnerException != null ? details + " InnerException= " + ex.InnerException.Message : details;
                Log.Info("The details of the error occured for PipelineStepEmbeddedVPNConnectionStatus : " + details);
                EapWebProtocolException eWeb = ex.InnerException != null ? ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null : null;
                if (eWeb != null)
                {
                    // Only 400 and 500 set a result code here. Any other HTTP status leaves
                    // Pipeline.Result and ResultReason as they were, although the step still
                    // returns false.
                    if (eWeb.Status == HttpStatusCode.BadRequest)
                    {
                        Log.Error("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else if (eWeb.Status == HttpStatusCode.InternalServerError)
                    {
                        Log.Error("InternalServerError Occured");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }
                    // The device's response body, when it has one, is added as detail for every
                    // status.
                    if (!string.IsNullOrEmpty(eWeb.Content))
                    {
                        AddResultDetails(eWeb.Content);
                        Log.Error(eWeb.Content);
                    }
                }
                else
                {
                    string message = ex.InnerException is EapWebException ? (EapWebException)ex?.InnerException != null ? ((EapWebException)ex?.InnerException).UserMessage : "An error occured" : ex.Message;
                    AddResultDetails(message);
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

                stepResult = string.Empty;
                return false;
            }
            catch (JsonSerializationException ex)
            {
                // This handler and the next one must stay ahead of the JsonException handler,
                // because both exception types derive from JsonException.
                AddResultDetails("Invalid json obtained from the device");
                Log.Error(string.Format("Error in Json Serialization for PipelineStepEmbeddedVPNConnectionStatus: exception= {0}, ", ex) + string.Format("The value from device is  {0}", Pipeline.LastResult));
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidJsonFormat;
                // Returns the pipeline's last result instead of the empty string used by the
                // JsonException handler below.
                stepResult = Pipeline.LastResult;
                return false;
            }
            catch (JsonReaderException ex)
            {
                AddResultDetails("Invalid json format obtained from the device");
                Log.Error(string.Format("Exception occurs while parsing the json for PipelineStepEmbeddedVPNConnectionStatus: exception= {0}, ", ex) + string.Format("The value from device is  {0}", Pipeline.LastResult));
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidJsonFormat;
                stepResult = Pipeline.LastResult;
                return false;
            }
            catch (JsonException ex)
            {
                stepResult = "";
                // Unlike the handlers above, this one records the failure on
                // Pipeline.ConfigItemResponse rather than on Pipeline itself.
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Log.Error(string.Format("Invalid JsonFormat Input: exception {0}", ex));
                AddResultDetails(ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception is recorded as details and rethrown to the caller.
                string details = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                details = ex.InnerException != null ? details + " InnerException= " + ex.InnerException.Message : details;
                AddResultDetails(details);
                Log.Info("The details of the error occured for PipelineStepEmbeddedVPNConnectionStatus : " + details);
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when the device reports the state the request aimed for. Without a
        /// passcode, "connecting" must read "connected" and "disconnecting" must read
        /// "disconnected". In that case a paused device fails with its pause reason, and any other
        /// reading is polled again by RetryToCheckStatus. With a passcode only "connected" passes,
        /// whatever state was requested.
        /// </summary>
        public bool CheckVPNStatus(string url, string state, string profileId, string passcode)
        {

            bool vpnStatusCheck = true;
            int tlsRetryInterval = 0;
            if (state == "connecting")
            {
                // Filters the profiles array by id; for example, profileId "p1" gives
                // profiles[?(@.id=='p1')].config.tlsRetryIntervalInSec. A missing value converts
                // to 0. For a disconnect the interval stays 0.
                tlsRetryInterval = Convert.ToInt32(GetResponseFromDevice(ProfileUrl, "profiles[?(@.id=='" + profileId + "')].config.tlsRetryIntervalInSec", out _));
                Log.Debug("Max attempt period in seconds for which device will keep trying to connect to VPN gateway over TLS is" + tlsRetryInterval.ToString());
            }
            try
            {
                string status = GetResponseFromDevice(url, VpnStatusPath, out JObject jsonObject);

                if (passcode == null)
                {
                    if ((state == "connecting" && status == "connected") || (state == "disconnecting" && status == "disconnected"))
                    {
                        Log.Debug("VPN connection status is as expected");
                        return vpnStatusCheck;
                    }
                    else if (status == "paused")
                    {
                        // A paused state ends this check with false, and the device's pauseReason
                        // is added to the details.
                        string pauseReason = jsonObject.SelectToken("pauseReason").ToString();
                        Log.Debug("Please pass the required passcode in another request");
                        AddResultDetails(pauseReason);
                        vpnStatusCheck = false;
                    }
                    else
                    {
                        vpnStatusCheck = RetryToCheckStatus(state, tlsRetryInterval, url);
                    }
                }
                else
                {
                    if (status == "connected")
                    {
                        Log.Debug("VPN connection status is as expected");
                        return vpnStatusCheck;
                    }
                    Log.Debug("failed to connect to VPN when passcode is provided");
                    // Without "connected", the whole device response is added as detail, so the
                    // reported state and any reason fields reach the caller.
                    AddResultDetails(jsonObject?.ToString());
                    vpnStatusCheck = false;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return vpnStatusCheck;
        }

        /// <summary>
        /// Performs a GET on url, parses the body as a JSON object and returns the string form of
        /// the token at jsonPath, or null when the path matches nothing. The parsed object is
        /// handed out so callers can read other fields such as pauseReason or errorReason. Request
        /// and parse failures propagate to the caller.
        /// </summary>
        public string GetResponseFromDevice(string url, string jsonPath, out JObject deviceResponse)
        {
            try
            {
                var responseFromDevice = XmlRest.GetRawData(Pipeline, url);
                deviceResponse = JObject.Parse(responseFromDevice.Content);
                string deviceValue = deviceResponse.SelectToken(jsonPath)?.ToString();
                return deviceValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Polls the VPN state at most twice. It returns true on the expected state, returns false
        /// at once on "error" with its errorReason, and returns false if neither poll matches.
        /// Delays are in seconds: the first wait is 200 and the second is the TLS interval minus
        /// 200, floored at 0. Example: tlsRetryTime 300 gives waits of 200 s then 100 s; an
        /// interval of 0, as for a disconnect, gives 200 s then no wait.
        /// </summary>
        public bool RetryToCheckStatus(string state, int tlsRetryTime, string url)
        {
            int sleepTime = 200;
            int sleepMSeconds = Math.Max(0, tlsRetryTime - sleepTime);
            JObject jsonObject = null;
            int maxRetryCount = 2;

            for (int retryCount = 0; retryCount < maxRetryCount; retryCount++)
            {
                if (retryCount == maxRetryCount - 1)
                {
                    // This final wait brings the total wait up to the TLS interval when that
                    // interval exceeds 200 seconds.
                    Thread.Sleep(sleepMSeconds * 1000);
                }
                else
                {
                    Thread.Sleep(sleepTime * 1000);
                }
                Log.Debug("Slept for " + ((retryCount == maxRetryCount - 1) ? sleepMSeconds : sleepTime).ToString() + " seconds");
                string stateValue = GetResponseFromDevice(url, VpnStatusPath, out jsonObject);
                // Any state other than the expected one or "error" falls through to the next poll,
                // or to false after the last one.
                if ((state == "connecting" && stateValue == "connected") || (state == "disconnecting" && stateValue == "disconnected"))
                {
                    Log.Debug("VPN connection status is as expected");
                    return true;
                }
                else if (stateValue == "error")
                {
                    string errorReason = jsonObject.SelectToken("errorReason").ToString();
                    Log.DebugFormat("Connecting the VPN failed due to reason{0}", errorReason);
                    AddResultDetails(errorReason);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Each check is a separate statement, so every null parameter is reported, not just the
        /// first. A non-null value is valid; because || short-circuits, ReturnInvalidInput runs
        /// only for a null value, and its return value becomes that value's flag.
        /// </summary>
        public bool CheckInvalidParameters(object interfaceBind, object profileId, object state)
        {
            bool validInterfaceBind = true;
            bool validProfileId = true;
            bool validState = true;
            validInterfaceBind = interfaceBind != null || ReturnInvalidInput("interfaceBinding");
            validProfileId = profileId != null || ReturnInvalidInput("profileID");
            validState = state != null || ReturnInvalidInput("state");
            return validInterfaceBind && validProfileId && validState;
        }

        /// <summary>
        /// Connect request body. Version, state, interfaceBinding and profileId are always written,
        /// even when null, while loginId, password and gateway are left out when null.
        /// </summary>
        internal class VPNConnectionStatus
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { set; get; }
            [JsonProperty(PropertyName = "state")]
            public string VpnStatus { get; set; }

            [JsonProperty(PropertyName = "interfaceBinding")]
            public string InterfaceBinding { get; set; }

            [JsonProperty(PropertyName = "profileId")]
            public string ProfileId { get; set; }

            [JsonProperty(PropertyName = "loginId", NullValueHandling = NullValueHandling.Ignore)]
            public string LoginId { get; set; }
            [JsonProperty(PropertyName = "password", NullValueHandling = NullValueHandling.Ignore)]
            public string Password { get; set; }

            [JsonProperty(PropertyName = "gateway", NullValueHandling = NullValueHandling.Ignore)]
            public Gateways Gateway { get; set; }
        }
        /// <summary>
        /// Nested gateway object. A null address and a 0 port are both omitted, which is what lets
        /// Execute detect and drop an empty gateway.
        /// </summary>
        internal class Gateways
        {
            [JsonProperty(PropertyName = "gateway", NullValueHandling = NullValueHandling.Ignore)]
            public string Gateway { get; set; }
            [JsonProperty(PropertyName = "port", DefaultValueHandling = DefaultValueHandling.Ignore)]
            public int Port { get; set; }
        }
        /// <summary>
        /// Passcode request body, sent without any state field.
        /// </summary>
        internal class VpnPasscode
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { set; get; }
            [JsonProperty(PropertyName = "passcode")]
            public string Passcode { set; get; }
        }
        /// <summary>
        /// Disconnect request body, holding only the version and the requested state.
        /// </summary>
        internal class VpnDisconnect
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "state")]
            public string State { get; set; }
        }
    }
}
