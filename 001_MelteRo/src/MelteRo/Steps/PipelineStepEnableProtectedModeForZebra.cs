/*
 * Sets a printer's protected-mode options by sending a JSON command over a raw TCP socket. Execute
 * opens a TcpConnection to the access address on port 9100 and closes it at the end. It validates
 * the optional protectedmodeallowed and operationType parameters against their enums and builds
 * either a configure-one or a setup request. The serialized request is rewritten to start with
 * "{}{" and handed to SetJsonToDevice, which writes it to port 9200, reads one reply and maps
 * certain codes in that reply to failure reasons. Execute returns true only when that call finds
 * none of those codes and no exception occurs.
 */
using System;
using System.Net.Sockets;
using System.Text;
using EapNetworkLib;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zebra.Sdk.Comm;
using McoTranslation;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// On success the step result is the pipeline's last result, unchanged; on every failure it is
    /// an empty string.
    /// </summary>
    class PipelineStepEnableProtectedModeForZebra : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object jsonObject = null;
            // The command itself is sent to this port, separate from the 9100 connection opened
            // below.
            int printerPort = 9200;
            string ipAddress = Pipeline.Access.Address;

            TcpConnection tcpConnection = null;

            try
            {
                // A failure to open this connection raises ConnectionException, which is reported
                // below as a network error.
                tcpConnection = new TcpConnection(Pipeline.Access.Address, 9100);
                tcpConnection.Open();
                Pipeline.Parameters.TryGetValue("protectedModePassword", out object protectedModePassword);
                Pipeline.Parameters.TryGetValue("protectedmodeallowed", out object protectedmodeallowed);
                Pipeline.Parameters.TryGetValue("operationType", out object operationType);
                Pipeline.Parameters.TryGetValue("setupPassword", out object setupPassword);

                // A missing value skips validation; a present one must parse as a ProtectedMode
                // name, ignoring case.
                if (protectedmodeallowed != null)
                {
                    if (!Enum.TryParse<ProtectedMode>(protectedmodeallowed?.ToString(), true, out _))
                    {
                        string message = string.Format("Invalid input: {0} is not a valid value for Protected Mode. Allowed values are 'yes' and 'no'", protectedmodeallowed);
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        stepResult = string.Empty;
                        AddResultDetails(message);
                        Log.Error(message);
                        return false;
                    }
                }

                // The same rule applies to operationType, checked against the OperationType enum.
                if (operationType != null)
                {
                    if (!Enum.TryParse<OperationType>(operationType?.ToString(), true, out _))
                    {
                        string message = string.Format("Invalid input: {0} is not a valid value for operationType. Allowed values are 'configureone' and 'setup'", operationType);
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        stepResult = string.Empty;
                        AddResultDetails(message);
                        Log.Error(message);
                        return false;
                    }
                }
                // operationType is matched case-insensitively, in line with the validation above.
                if (!string.IsNullOrEmpty(operationType?.ToString()) && string.Equals(operationType.ToString(), "configureone", StringComparison.OrdinalIgnoreCase))
                {
                    // Both operations authenticate as "admin" with the protected-mode password and
                    // type "basic". protectedModePassword and protectedmodeallowed have ToString
                    // called directly, so a missing one throws and goes through the generic
                    // handler below.
                    jsonObject = new ProtectedModeRequest<ConfigureProtectPayload>(new ConfigureProtectPayload
                    {
                        Authentication = new Authentication
                        {
                            Username = "admin",
                            Password = protectedModePassword.ToString(),
                            Type = "basic"
                        },
                        Operation = "configure-one",
                        ConfigureOne = new ConfigureOne
                        {
                            ProtectedModeAllowed = protectedmodeallowed.ToString()
                        }
                    });

                }
                else if (!string.IsNullOrEmpty(operationType?.ToString()) && string.Equals(operationType.ToString(), "setup", StringComparison.OrdinalIgnoreCase))
                {
                    // The setup operation also carries an "admin" setup account with
                    // setupPassword, which must then be supplied.
                    jsonObject = new ProtectedModeRequest<SetupProtectPayload>(new SetupProtectPayload
                    {
                        Authentication = new Authentication
                        {
                            Username = "admin",
                            Password = protectedModePassword.ToString(),
                            Type = "basic"
                        },
                        Operation = "setup",
                        Setup = new Setup
                        {
                            SetupUsername = "admin",
                            SetupPassword = setupPassword.ToString()
                        }
                    });
                }
                string replaceString = JsonConvert.SerializeObject(jsonObject, Newtonsoft.Json.Formatting.Indented);
                // Replaces the opening brace and the character after it with "{}{", so the text
                // sent starts with an empty object followed by the request object. Example: "{\n
                // \"a\": 1\n}" becomes "{}{  \"a\": 1\n}".
                replaceString = "{}" + "{" + replaceString.Substring(2);

                // A false return fails this step, for example when the device rejects the password.
                if (!SetJsonToDevice(ipAddress, printerPort, replaceString))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    stepResult = string.Empty;
                    return false;
                }

                stepResult = Pipeline.LastResult; ;
                return true;
            }
            catch (ConnectionException ex)
            {
                stepResult = string.Empty;
                // Connection failures map to NetworkError; any other exception is logged, noted
                // and rethrown.
                string message = string.Format("An error occured while connecting to device in {0}: " + ex.Message, this.GetType().Name);
                Log.Error(message);
                AddResultDetails(message);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.NetworkError;
                return false;
            }

            catch (Exception ex)
            {
                stepResult = string.Empty;
                string message = string.Format($"An Exception occured at {GetType().Name} : " + ex.Message);
                Log.Error(message);
                AddResultDetails(message);
                throw ex;
            }
            finally
            {
                // Runs on every exit path, including the early validation returns, so the
                // connection is closed whenever it was created.
                if (tcpConnection != null)
                {
                    tcpConnection.Close();
                    Log.Info("Connection Closed");
                }
            }
        }

        /// <summary>
        /// Sends jsonPayload plus CRLF to ipAddress:port over a new TcpClient and reads a single
        /// reply of at most 1024 bytes. The reply is searched as text: "503" maps to a required
        /// password, "302" to a password that is too short and "303" to one that is too long, and
        /// each of these returns false. Any other reply, including an empty one, returns true.
        /// Socket errors are logged and return false without a result reason, leaving Execute to
        /// mark the step failed.
        /// </summary>
        public bool SetJsonToDevice(string ipAddress, int port, string jsonPayload)
        {
            try
            {
                using (TcpClient client = new TcpClient(ipAddress, port))
                using (NetworkStream stream = client.GetStream())
                {
                    string jsonRequest = jsonPayload + "\r\n";
                    byte[] data = Encoding.UTF8.GetBytes(jsonRequest);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();

                    byte[] responseData = new byte[1024];
                    int bytesRead = stream.Read(responseData, 0, responseData.Length);
                    string response = Encoding.UTF8.GetString(responseData, 0, bytesRead);
                    // The codes can appear anywhere in the reply text, and they are tested in this
                    // order, so a reply containing both "503" and "302" is treated as 503.
                    if (response.Contains("503"))
                    {
                        string message = "Password required for configure-one";
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        AddResultDetails(message);
                        Log.Error(message);
                        return false;
                    }
                    else if (response.Contains("302"))
                    {
                        string message = "Password used is too short";
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidPasswordLength;
                        AddResultDetails(message);
                        Log.Error(message);
                        AddResultDetails(message);
                        return false;
                    }
                    else if (response.Contains("303"))
                    {
                        string message = "Password used is too long";
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidPasswordLength;
                        AddResultDetails(message);
                        Log.Error(message);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                string errorMessage = "An Exception occurred at PipelineStepEnableProtectedModeForZebra: " + ex.Message;
                Log.Error(errorMessage);
                return false;
            }

        }
    }

    /// <summary>
    /// Body of a configure-one request, serialized under the keys given in JsonProperty, such as
    /// "configure-one".
    /// </summary>
    public class ConfigureProtectPayload
    {
        [JsonProperty("authentication")]
        public Authentication Authentication { get; set; }

        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("configure-one")]
        public ConfigureOne ConfigureOne { get; set; }
    }
    /// <summary>
    /// Body of a setup request, with the same authentication and operation fields and a "setup"
    /// object in place of "configure-one".
    /// </summary>
    public class SetupProtectPayload
    {
        [JsonProperty("authentication")]
        public Authentication Authentication { get; set; }

        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("setup")]
        public Setup Setup { get; set; }
    }
    /// <summary>
    /// Credentials sent with both request kinds; Execute fills in username "admin" and type
    /// "basic".
    /// </summary>
    public class Authentication
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    public class ConfigureOne
    {
        [JsonProperty("protected-mode-allowed")]
        public string ProtectedModeAllowed { get; set; }
    }

    /// <summary>
    /// Account settings for the setup operation, serialized as username and password inside
    /// "setup".
    /// </summary>
    public class Setup
    {
        [JsonProperty("username")]
        public string SetupUsername { get; set; }

        [JsonProperty("password")]
        public string SetupPassword { get; set; }
    }
}
