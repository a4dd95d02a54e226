/*
 * Replaces the SNMPv3 user on a Zebra printer with one built from the pipeline parameters. A Zebra
 * SDK connection on the default ZPL port is used only to read settings over SGD. The changes go as
 * JSON over a separate plain TCP connection to port 9200, through SendSnmpV3JsonToDevice. When the
 * printer reports SNMPv3 on, the user named by ip.snmpv3.admin.name is deleted first and the
 * create request follows; both authenticate as admin with the protected-mode password. The SDK
 * connection is closed in finally whatever the outcome, and on success the step passes
 * Pipeline.LastResult on unchanged.
 */
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer;
using System;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Net.Sockets;
using System.Text;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepSnmpV3CredentialsZebra : PipelineStep
    {
        /// <summary>
        /// Each parameter is read with TryGetValue, so a missing one stays null. The ToString calls
        /// below then throw NullReferenceException, which the general catch logs, records and
        /// rethrows.
        /// </summary>
        protected override bool Execute(out Object stepResult)
        {
            Object userName;
            Pipeline.Parameters.TryGetValue("username", out userName);

            Object authPassword;
            Pipeline.Parameters.TryGetValue("authPassword", out authPassword);

            Object authProtocol;
            Pipeline.Parameters.TryGetValue("authProtocol", out authProtocol);

            Object privacyPassword;
            Pipeline.Parameters.TryGetValue("privacyPassword", out privacyPassword);

            Object privacyProtocol;
            Pipeline.Parameters.TryGetValue("privacyProtocol", out privacyProtocol);

            Object protectedModePassword;
            Pipeline.Parameters.TryGetValue("protectedModePassword", out protectedModePassword);

            TcpConnection printerConnection = null;

            // Used only by the JSON requests; the SGD reads go through printerConnection on the
            // SDK's ZPL port.
            int port = 9200; // Fixed Zebra JSON Port

            String ipAddress = Pipeline.Access.Address;

           try
            {
                // Create a printer connection object
                printerConnection = new TcpConnection(Pipeline.Access.Address, TcpConnection.DEFAULT_ZPL_TCP_PORT);
                printerConnection.Open();

                string snmpResult = SGD.GET("ip.snmpv3", printerConnection);

                // A substring test, not an exact match: any reply containing "on" counts as
                // enabled, while "off" does not contain it.
                if (snmpResult.Contains("on"))
                {
                    // The user's name comes from the printer, not from the parameters, so the
                    // delete removes whichever user is configured now before the new one is
                    // created.
                    string snmpResult1 = SGD.GET("ip.snmpv3.admin.name", printerConnection);
                    // Both this request and the create below authenticate as the fixed user admin
                    // with the protected-mode password.
                    var json1 = new SnmpV3RootObject
                    {
                        Protect = new SnmpV3Protect
                        {
                            authentication = new SnmpV3Authentication
                            {
                                username = "admin",
                                password = protectedModePassword.ToString(),
                                type = "basic"
                            },
                            operation = "setup-snmpv3-user",
                            setup_snmpv3_user = new SetupSnmpv3User
                            {
                                action = "delete",
                                username = snmpResult1,
                            }
                        }
                    };
                    // Convert C# object to JSON string
                    string jsonString1 = JsonConvert.SerializeObject(json1, Newtonsoft.Json.Formatting.Indented);

                    // Indented output starts with the opening brace and a line break. Substring(2)
                    // drops the brace and the first line-break character, and the "{}{" prefix
                    // puts an empty object first, so the device receives "{}" followed by the
                    // request object.
                    jsonString1 = "{}{" + jsonString1.Substring(2);

                    // Send errors are rethrown, so a failed delete stops the step before the create
                    // request.
                    SendSnmpV3JsonToDevice(ipAddress, port, jsonString1);
                }

                // Create JSON object with parameterized values
                var json = new SnmpV3RootObject
                {
                    Protect = new SnmpV3Protect
                    {
                        authentication = new SnmpV3Authentication
                        {
                            username = "admin",
                            password = protectedModePassword.ToString(),
                            type = "basic"
                        },
                        operation = "setup-snmpv3-user",
                        setup_snmpv3_user = new SetupSnmpv3User
                        {
                            action = "create",
                            username = userName.ToString(),
                            auth_passphrase = authPassword.ToString(),
                            auth_protocol = authProtocol.ToString(),
                            priv_passphrase = privacyPassword.ToString(),
                            priv_protocol = privacyProtocol.ToString()
                        }
                    }
                };

                // Convert C# object to JSON string
                string jsonString = JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.Indented);

                // Same framing as the delete request: the empty object "{}" goes ahead of the
                // create request.
                jsonString = "{}{" + jsonString.Substring(2);

                SendSnmpV3JsonToDevice(ipAddress, port, jsonString);
            }

            catch (ConnectionException e)
            {
                // Only Zebra SDK connection failures from printerConnection land here. Socket
                // errors from the port 9200 sends are not ConnectionException, so they take the
                // general catch and are rethrown rather than returning false.
                stepResult = String.Empty;
                string connectionFailureMessage = string.Format("An error occured while connecting to device in PipelineStepSGDCommandsForZebra: " + e.Message);
                Log.Error(connectionFailureMessage);
                AddResultDetails(connectionFailureMessage);
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.NetworkError;

                return false;
            }
            catch (Exception e)
            {
                // Any other failure, including a missing parameter or a send error, is logged and
                // added to the result details before being rethrown, so the pipeline sees the
                // exception instead of a false return.
                stepResult = String.Empty;
                string exceptionMsg = string.Format("An Exception occured at PipelineStepSGDCommandsForZebra : " + e.Message);
                Log.Error(exceptionMsg);
                AddResultDetails(exceptionMsg);
                throw e;
            }
            finally
            {
                // printerConnection is null only when the constructor threw, so Close runs
                // whenever the object was created, even if Open failed.
                if (printerConnection != null)
                {
                    printerConnection.Close();
                    Log.Info("Connection Closed");
                }
            }

            // Reached only when every send finished without throwing; the content of the printer's
            // reply has no effect here.
            stepResult = Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// One connection per command. The reply is read but not checked, so the step returns true
        /// even when the printer rejects the user. Exceptions are logged and rethrown.
        /// </summary>
        public static void SendSnmpV3JsonToDevice(string ipAddress, int port, string jsonPayload)
        {


            // The using blocks dispose the stream and the client, which closes the socket after
            // the single read.
            try
            {

                // Connect to the Zebra printer
                using (TcpClient client = new TcpClient(ipAddress, port))
                {
                    using (NetworkStream stream = client.GetStream())
                    {
                        // ✅ Append "\r\n" at the end of the JSON payload
                        string finalPayload = jsonPayload + "\r\n";

                        // Convert string to byte array
                        byte[] data = Encoding.UTF8.GetBytes(finalPayload);

                        // Send JSON data to the updating printer
                        stream.Write(data, 0, data.Length);
                        stream.Flush();

                        // Optionally read response
                        byte[] response = new byte[1024];
                        // Read waits until the printer sends data or closes the connection. A
                        // close yields 0 bytes and an empty string, and a reply longer than 1024
                        // bytes is cut to what this one read returns.
                        int bytesRead = stream.Read(response, 0, response.Length);
                        string responseString = Encoding.UTF8.GetString(response, 0, bytesRead);
                    }
                }
            }
            catch (Exception e)
            {
                string exceptionMsg = string.Format("An Exception occured at PipelineStepEnableProtectedModeForZebra : " + e.Message);
                Log.Error(exceptionMsg);
                throw;
            }
        }


    }

    /// <summary>
    /// Credentials written under "authentication". This class has no JsonProperty attributes, so
    /// its lower-case property names become the keys as they stand.
    /// </summary>
    public class SnmpV3Authentication
    {
        public string username { get; set; }
        public string password { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// The user change. The attributes map the underscore names to hyphenated keys. For the delete
    /// request only action and username are set, and the other properties serialize as null because
    /// no NullValueHandling is configured.
    /// </summary>
    public class SetupSnmpv3User
    {
        [JsonProperty("action")]
        public string action { get; set; }

        [JsonProperty("username")]
        public string username { get; set; }

        [JsonProperty("auth-passphrase")]
        public string auth_passphrase { get; set; }

        [JsonProperty("auth-protocol")]
        public string auth_protocol { get; set; }

        [JsonProperty("priv-passphrase")]
        public string priv_passphrase { get; set; }

        [JsonProperty("priv-protocol")]
        public string priv_protocol { get; set; }
    }

    /// <summary>
    /// Top-level object whose single "protect" key wraps the whole request.
    /// </summary>
    public class SnmpV3RootObject
    {
        [JsonProperty("protect")]
        public SnmpV3Protect Protect { get; set; }
    }

    /// <summary>
    /// Request body: the credentials, the operation name and the user change under
    /// "setup-snmpv3-user".
    /// </summary>
    public class SnmpV3Protect
    {
        [JsonProperty("authentication")]
        public SnmpV3Authentication authentication { get; set; }

        [JsonProperty("operation")]
        public string operation { get; set; }

        [JsonProperty("setup-snmpv3-user")]
        public SetupSnmpv3User setup_snmpv3_user { get; set; }
    }
}
